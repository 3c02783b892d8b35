using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ParallaxGalleryControl;
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
namespace WhisperUI
{
    // To learn more about WinUI, the WinUI project structure,
    // and more about our project templates, see: http://aka.ms/winui-project-info.
    public sealed partial class BatchPhotoFacePage : Page
    {
        public StableDiffusionPageViewModel VM = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
       
        public BatchPhotoFacePage()
        {
            InitializeComponent();

            Loaded += BatchPhotoFacePage_Loaded;

            if (!AppGlobalSettings.IsIOSApp)
            {
                usePromptBtn.PointerEntered += (s, e) =>
                {
                    usePromptNewTopicText.Visibility = Visibility.Visible;
                    return;
                };

                usePromptBtn.PointerExited += (s, e) =>
                {
                    usePromptNewTopicText.Visibility = Visibility.Collapsed;
                    return;
                };
            }

            VM.GetXamlRootCallback = () => { return this.XamlRoot; };
            VM.RelativeProgress = rbar;

        }

        private async void BatchPhotoFacePage_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Delay(500);

            IOC.RunAtUI(async () =>
            {
                await VM.LoadAsync();
            });
        }

        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            e.AcceptedOperation = DataPackageOperation.Link;
        }


        private async void Grid_Drop(object sender, DragEventArgs e)
        {
            if (e.DataView.Contains(StandardDataFormats.StorageItems))
            {
                var items = await e.DataView.GetStorageItemsAsync();
                if (items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        if (sender == dragDropSectionPhotos)
                        {
                            await VM.TryAddPhotoStorageItem(item);
                            continue;
                        }

                        if (sender == dragDropSectionVideo)
                        {
                            await VM.TryAddStorageItem(item);
                            continue;
                        }
                    }
                }
            }
        }
    }
}
