using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;
using Newtonsoft.Json.Linq;
using Windows.Media.Core;
using Windows.Storage;
using WhisperUI.Apps.WhisperUI;

namespace WhisperUI;

public sealed partial class TranslatePage : Page
{
    public WhisperUI.Apps.WhisperUI.TranslatePageViewModel VM = IOC.Container.GetInstance<WhisperUI.Apps.WhisperUI.TranslatePageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();
    public TranslatePage()
    {
        InitializeComponent();

        VM.GetXamlRootCallback = () => { return this.XamlRoot; };
        this.Loaded += TranslatePage_Loaded;

        VM.ResetMessageCallback = (c) =>
        {
            IOC.RunAtUI(() =>
            {
               
                msgSource.ItemsSource = null;
                msgSource.ItemsSource = c;
            });
            
        };

        if (AppGlobalSettings.IsSubtitleTranslatorApp)
        {
            topLogo.Visibility = Visibility.Visible;
            rootContent.Margin = new Thickness(0, 72, 0, 0);
            columDef1.Width = new GridLength(2, GridUnitType.Star);
            columDef2.Width = new GridLength(1, GridUnitType.Star);
            columDef3.Width = GridLength.Auto;
            actionSection.SetValue(Grid.ColumnProperty, 2);
            dragDropSection.SetValue(Grid.ColumnProperty, 0);
            settingsGrid.SetValue(Grid.ColumnProperty, 1);
            itemsSection.SetValue(Grid.ColumnProperty, 0);
            actionSection.VerticalAlignment = VerticalAlignment.Bottom;
        }

        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => { return this.XamlRoot; };
            // custom colors
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = (c) =>
            {
                this.Background = c;
            };
            ThemeColorVM.ReloadThemeColor();
        }
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        var para = e.Parameter;
        if (para is TranscribeResult tr && tr.JSON.IsNotEmptyItems())
        {
            VM.SuggestFile = tr.DisplayName;
            VM.TextContent = tr.JSON;
        }
    }

    private async void TranslatePage_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadAsync();
    }

    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Link;
    }

    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();
            if (items.Count > 0)
            {
                foreach (var storageItem in items)
                {
                    VM.TryAddStorageItem(storageItem);
                }
            }
        }
    }
}
