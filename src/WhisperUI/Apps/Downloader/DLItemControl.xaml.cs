using System;
using System.ComponentModel;
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using WhisperUI;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace TPlayer.Controls;

public sealed partial class DLItemControl :UserControl, INotifyPropertyChanged
{
    public DLItemControl()
    {
        this.InitializeComponent();

        RegisterPropertyChangedCallback(ItemProperty, async (a, b) =>
        {
            if(Item is not null)
            {
                VM.SelectedItem = Item;
                await VM.LoadAsync();
            }
        });

        Loaded += DLItemControl_Loaded;
        Unloaded += DLItemControl_Unloaded;
    }

    private void DLItemControl_Unloaded(object sender, RoutedEventArgs e)
    {
        VM.StopListen();
    }

    private void DLItemControl_Loaded(object sender, RoutedEventArgs e)
    {
        VM.StartListen();
    }

    private IDLItem _item;
    public IDLItem Item
    {
        get => (IDLItem)GetValue(ItemProperty);
        set
        {
            _item = value;
            SetValue(ItemProperty, value);
        }
    }

    private DLItemControlViewModel VM = WhisperUI.IOC.Container.GetInstance<DLItemControlViewModel>();

    public event PropertyChangedEventHandler PropertyChanged;

    public static readonly DependencyProperty ItemProperty
        = DependencyProperty.Register(nameof(Item), propertyType: typeof(IDLItem),
                                    ownerType: typeof(DLItemControl),
                                    typeMetadata: new PropertyMetadata(default));

}
