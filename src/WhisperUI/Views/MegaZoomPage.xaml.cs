using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI
{
    public sealed partial class MegaZoomPage : Page
    {
        public MegaZoomPageViewModel VM = IOC.Container.GetInstance<MegaZoomPageViewModel>();

        public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

        public MegaZoomPage()
        {
            this.InitializeComponent();
            this.Loaded += this.MegaZoomPage_Loaded;
            // Init VM

            VM.GetXamlRootCallback = () =>
            {
                return this.XamlRoot;
            };

            VM.RelativeProgress = this.rbar;
            
            
            if (AppGlobalSettings.IsUno5App)
            {
                // Init Theme
                ThemeColorVM.GetXamlRootCallback = () =>
                {
                    return this.XamlRoot;
                };
                ThemeColorVM.DarkThemeColor = (41, 43, 48);
                ThemeColorVM.LightThemeColor = (219, 219, 219);
                ThemeColorVM.BrushCallback = (c) =>
                {
                    Background = c;
                };
                ThemeColorVM.ReloadThemeColor();
            }


            // Init Drag And Drop events
            this.dragDropSection.AllowDrop = true;
            this.dragDropSection.DragOver += Grid_DragOver;
            this.dragDropSection.Drop += Grid_Drop;

        }
        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            #region Thêm File Drag

            e.AcceptedOperation = DataPackageOperation.Link;

            #endregion
        }
        private async void Grid_Drop(object sender, DragEventArgs e)
        {
            #region Thêm File Drag

            if (e.DataView.Contains(StandardDataFormats.StorageItems))
            {
                var items = await e.DataView.GetStorageItemsAsync();
                if (items.Count > 0)
                {
                    if (VM.OutputFolderPath.IsEmptyItems())
                    {
                        await WinUI3Helper.DisplayDialogAsync(
                            VM.GetXamlRootCallback(),
                            new LogoControl(),
                            Extension.Translate("MegaZoom_OutputFolderPathNotSet"),
                            null, null, null);
                        return;
                    }
                    foreach (var storageItem in items)
                    {
                        await VM.TryAddStorageItem(storageItem);
                    }
                }
            }

            #endregion

        }
        private async void MegaZoomPage_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Delay(500);
            IOC.RunAtUI(async () =>
            {
                await VM.LoadAsync();
            });
        }
    }
}
