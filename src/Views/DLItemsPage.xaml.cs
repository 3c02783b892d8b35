using CommunityToolkit.WinUI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Linq;

namespace TPlayer.Views;

public sealed partial class DLItemsPage : Page
{
    private DLItemsPageViewModel VM = WhisperUI.IOC.Container.GetInstance<DLItemsPageViewModel>();

    public DLItemsPage()
    {
        InitializeComponent();


        VM.DispatcherQueue = this.DispatcherQueue;
        Loaded += DLItemsPage_Loaded;
    }

    private async void DLItemsPage_Loaded(object sender, RoutedEventArgs e)
    {
        
        
    }
    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);

        var parameter = e.Parameter as string;
        if(parameter == null)
        {
            return;
        }

        var n = parameter.AsDouble();
        if(n.HasValue)
        {
            VM.Number = (int)n.Value;
            await VM.LoadAsync();
        }
    }


    private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        VM.SelectedItems = (sender as ListView)?.SelectedItems?.OfType<WhisperUI.IDLItem>()?.ToArray();
    }
}
