using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.ComponentModel;
using TPlayer.Apps.Downloader;
using WhisperUI;

namespace TPlayer.Controls;

public sealed partial class DLItemFileControl : UserControl, INotifyPropertyChanged
{
    public DLItemFileControl()
    {
        this.InitializeComponent();

        this.RegisterPropertyChangedCallback(ItemProperty, async (a, b) => {
            if (Item != null)
            {
                VM.SelectedItem = Item;
                await VM.LoadAsync();
            }
        });
        this.Loaded += DLItemControl_Loaded;
        this.Unloaded += DLItemControl_Unloaded;
    }

    private void DLItemControl_Unloaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        VM.StopListen();
    }

    private void DLItemControl_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        VM.StartListen();
    }

    public static readonly DependencyProperty ItemProperty = DependencyProperty.Register(
      "Item",
      typeof(IDLItemFile),
      typeof(DLItemFileControl),
      new PropertyMetadata(default(IDLItemFile))
    );

    private DLItemFileControlViewModel VM = IOC.Container.GetInstance<DLItemFileControlViewModel>();

    public IDLItemFile Item
    {
        get => (IDLItemFile)this.GetValue(ItemProperty);
        set
        {
            _item = value;
            this.SetValue(ItemProperty, value);
        }
    }

    private IDLItemFile _item;

    public event PropertyChangedEventHandler? PropertyChanged;
}
