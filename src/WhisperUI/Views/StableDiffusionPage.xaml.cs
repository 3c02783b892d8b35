using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using WinRT.Interop;
using System.Numerics;
using Windows.Storage;

namespace WhisperUI;

public sealed partial class StableDiffusionPage : Page
{
    public StableDiffusionPageViewModel VM = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public StableDiffusionPage()
    {
       
        InitializeComponent();
        Loaded += StableDiffusionPage_Loaded;

        VM.GetXamlRootCallback = () => this.XamlRoot;
        VM.RelativeProgress = rbar;

        if (!AppGlobalSettings.IsIOSApp)
        {
            usePromptBtn.PointerEntered += (s, e) =>
            {
                usePromptNewTopicText.Visibility = Visibility.Visible;
            };
            usePromptBtn.PointerExited += (s, e) =>
            {
                usePromptNewTopicText.Visibility = Visibility.Collapsed;
            };
        }

        if (!AppGlobalSettings.IsIOSApp)
        {
            resetBtn.PointerEntered += (s, e) =>
            {
                resetNewTopicText.Visibility = Visibility.Visible;
            };
            resetBtn.PointerExited += (s, e) =>
            {
                resetNewTopicText.Visibility = Visibility.Collapsed;
            };
        }
        dragDropSection.AllowDrop = true;
        dragDropSection.DragOver += Grid_DragOver;
        dragDropSection.Drop += Grid_Drop;
        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = (c) =>
            {
                this.Background = c;
            };
            ThemeColorVM.ReloadThemeColor();
        }
    }

    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
    }

    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();
            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    await VM.TryAddStorageItem(item);
                }
            }
        }
    }

    private async void StableDiffusionPage_Loaded(object sender, RoutedEventArgs e)
    {
        await Task.Delay(500);
        IOC.RunAtUI(async () =>
        {
            await VM.LoadAsync();
        });
    }
}
