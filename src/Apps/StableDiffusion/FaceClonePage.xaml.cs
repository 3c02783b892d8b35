using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI {
    
    public sealed partial class FaceClonePage : Page
    {
        public StableDiffusionPageViewModel VM = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
        public FaceClonePage()
        {
            this.InitializeComponent();
            this.Loaded += FaceClonePage_Loaded;

            VM.VideoPlayer = new Windows.Media.Playback.MediaPlayer();
            VM.VideoPlayer.IsLoopingEnabled = true;
            VM.VideoPlayer.IsMuted = true;
            mediaPlayer.SetMediaPlayer(VM.VideoPlayer);
            VM.DisplayVideoTransportCallback = () =>
            {
                mediaPlayer.AreTransportControlsEnabled = true;
            };
            VM.HideVideoTransportCallback = () =>
            {
                mediaPlayer.AreTransportControlsEnabled = false;
            };

            VM.OutputVideoPlayer = new Windows.Media.Playback.MediaPlayer();
            VM.OutputVideoPlayer.IsLoopingEnabled = true;
            VM.OutputVideoPlayer.IsMuted = true;
            mediaPlayerOutput.SetMediaPlayer(VM.OutputVideoPlayer);
            VM.DisplayOutputVideoTransportCallback = () =>
            {
                mediaPlayerOutput.AreTransportControlsEnabled = true;
            };
            VM.HideOutputVideoTransportCallback = () =>
            {
                mediaPlayerOutput.AreTransportControlsEnabled = false;
            };


            if (!AppGlobalSettings.IsIOSApp)
            {
                usePromptBtn.PointerEntered += (s, e) =>
                {
                    usePromptNewTopicText.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
                };
                usePromptBtn.PointerExited += (s, e) =>
                {
                    usePromptNewTopicText.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
                };
            }

            if (!AppGlobalSettings.IsIOSApp)
            {
                resetBtn.PointerEntered += (s, e) =>
                {
                    resetNewTopicText.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
                };
                resetBtn.PointerExited += (s, e) =>
                {
                    resetNewTopicText.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
                };
            }

            VM.GetXamlRootCallback = () =>
            {
                return this.XamlRoot;
            };
            VM.RelativeProgress = rbar;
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
                        }
                        if (sender == dragDropSectionVideo)
                        {
                            await VM.TryAddStorageItem(item);
                        }
                    }
                }
            }
        }

        private async void FaceClonePage_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Delay(500);
            IOC.RunAtUI(async () =>
            {
                await VM.LoadAsync();
            });
        }

        private async Task DelayedLoadAsync()
        {
            await Task.Delay(500);
            IOC.RunAtUI(async () =>
            {
                await VM.LoadAsync();
            });
        }
    }
}
