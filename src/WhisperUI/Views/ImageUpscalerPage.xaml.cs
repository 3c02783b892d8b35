using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System.Linq;
using dalnefen.Toolkit14;
using Windows.ApplicationModel.DataTransfer;
using System.Threading.Tasks;
using Windows.Storage;
using System.Security.Cryptography;

namespace WhisperUI
{
    public sealed partial class ImageUpscalerPage : Page
    {
        public ImageUpscalerPage()
        {
            this.InitializeComponent();

            this.Loaded += ImageUpscalerPage_Loaded;
            VM.GetXamlRootCallback = () => this.XamlRoot;
            VM.RelativeProgress = rbar;

            if (AppGlobalSettings.IsIOSApp == false)
            {
                resetBtn.PointerEntered += (s, e) => { resetNewTopicText.Visibility = Visibility.Visible; };
                resetBtn.PointerExited += (s, e) => { resetNewTopicText.Visibility = Visibility.Collapsed; };
                usePromptBtn.PointerEntered += (s, e) => { usePromptNewTopicText.Visibility = Visibility.Visible; };
                usePromptBtn.PointerExited += (s, e) => { usePromptNewTopicText.Visibility = Visibility.Collapsed; };
            }

            if (AppGlobalSettings.IsUno5App)
            {
                ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
                ThemeColorVM.DarkThemeColor = (41, 43, 48);
                ThemeColorVM.LightThemeColor = (219, 219, 219);
                ThemeColorVM.BrushCallback = (c) => { this.Background = c; };
                ThemeColorVM.ReloadThemeColor();
            }

            rootGrid.AllowDrop = true;
            rootGrid.DragOver += Grid_DragOver;
            rootGrid.Drop += Grid_Drop;
            dragDropSection.AllowDrop = true;
            dragDropSection.DragOver += Grid_DragOver;
            dragDropSection.Drop += Grid_Drop;
        }

        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            e.AcceptedOperation = DataPackageOperation.Copy;
        }

        private async void Grid_Drop(object sender, DragEventArgs e)
        {
            if (e.DataView.Contains(StandardDataFormats.StorageItems))
            {
                var storageItems = await e.DataView.GetStorageItemsAsync();
                if (storageItems.Count > 0)
                {
                    foreach (var item in storageItems)
                    {
                        await VM.TryAddStorageItem(item);
                    }
                }
            }
        }

        private async void ImageUpscalerPage_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Delay(500);
            IOC.RunAtUI(async () => await VM.LoadAsync());
        }

        public StableDiffusionPageViewModel VM = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
        public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

        async Task LoadAfterDelayAsync()
        {
            await Task.Delay(500);
            IOC.RunAtUI(async () => await VM.LoadAsync());
        }
    }
}
