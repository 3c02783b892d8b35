using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.ComponentModel;

namespace WhisperUI;

public sealed partial class NewProfileControl : UserControl, INotifyPropertyChanged
{
    private bool isBusy = false;

    private MoviesFinder.ProfileItem item;

    public bool IsBusy
    {
        get => isBusy;
        private set => Set(nameof(IsBusy), ref isBusy, value);
    }

    public MoviesFinder.ProfileItem Item
    {
        get => item;
        set => Set(nameof(Item), ref item, value);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void Set<T>(string propertyName, ref T storage, T value)
    {
        if ((storage == null && value != null) || (storage != null && !storage.Equals(value)))
        {
            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public bool SuppressClick { get; set; }

    public int ImageMargin { get; set; } = 0;

    public NewProfileControl(MoviesFinder.ProfileItem item, double margin, bool hideTitle = false, bool forceSize = false, double cwidth = 0, double cheight = 0)
    {
        this.item = item;

        this.InitializeComponent();

        this.SourceImage.Margin = new Thickness(margin);

        if (forceSize)
        {
            this.SourceImage.Width = cwidth;
            this.SourceImage.Height = cheight;
        }

        if (hideTitle)
        {
            this.title.Visibility = Visibility.Collapsed;
        }
    }

    public static double Sec = 1.0;

}
