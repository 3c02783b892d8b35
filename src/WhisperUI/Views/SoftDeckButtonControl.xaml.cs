using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Foundation;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Pickers;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace WhisperUI;

public sealed partial class SoftDeckButtonControl : UserControl
{
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(SoftDeckButtonControl), new PropertyMetadata(null));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public static readonly DependencyProperty SourceProperty =
        DependencyProperty.Register("Source", typeof(object), typeof(SoftDeckButtonControl), new PropertyMetadata(null));

    public object? Source
    {
        get => GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public SoftDeckButtonControl()
    {
        this.InitializeComponent();

        this.ClickedButtonCommand = new SimpleCommand(async parameter =>
        {
            PropertyChanged?.Invoke(this, new(Clicked));
        });

        RegisterPropertyChangedCallback(TitleProperty, (a, b) =>
        {
            PropertyChanged?.Invoke(this, new(nameof(Title)));
        });
    }

    public SimpleCommand ClickedButtonCommand;

    /// <summary>The names PropertyChanged is raised with when the button is clicked or deleted.</summary>
    public const string Clicked = "Clicked", Deleted = "Deleted";

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnDeleteClick(object sender, RoutedEventArgs e)
    {
        PropertyChanged?.Invoke(this, new(Deleted));
    }
}
