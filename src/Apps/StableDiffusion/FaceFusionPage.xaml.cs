using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.VisualBasic;
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.ApplicationModel.VoiceCommands;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.System;
using Windows.UI;
using WinRT.Interop;

namespace WhisperUI
{
    public sealed partial class FaceFusionPage : Page
    {
        public StableDiffusionPageViewModel VM = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
        public FaceFusionPage()
        {
            this.InitializeComponent();
            this.Loaded += FaceFusionPage_Loaded;
            VM.VideoPlayer = new Windows.Media.Playback.MediaPlayer();
            VM.VideoPlayer.IsLoopingEnabled = true;
            VM.VideoPlayer.IsMuted = true;
            mediaPlayer.SetMediaPlayer(VM.VideoPlayer);
            VM.DisplayVideoTransportCallback = () => {
                mediaPlayer.AreTransportControlsEnabled = true;
            };
            VM.HideVideoTransportCallback = () => {
                mediaPlayer.AreTransportControlsEnabled = false;
            };

            VM.OutputVideoPlayer = new Windows.Media.Playback.MediaPlayer();
            VM.OutputVideoPlayer.IsLoopingEnabled = true;
            VM.OutputVideoPlayer.IsMuted = true;
            mediaPlayerOutput.SetMediaPlayer(VM.OutputVideoPlayer);
            VM.DisplayOutputVideoTransportCallback = () => {
                mediaPlayerOutput.AreTransportControlsEnabled = true;
            };
            VM.HideOutputVideoTransportCallback = () => {
                mediaPlayerOutput.AreTransportControlsEnabled = false;
            };
            if (!AppGlobalSettings.IsIOSApp)
            {
                usePromptBtn.PointerEntered += (s, e) => { usePromptNewTopicText.Visibility = Visibility.Visible; };
                usePromptBtn.PointerExited += (s, e) => { usePromptNewTopicText.Visibility = Visibility.Collapsed; };
            }
            VM.GetXamlRootCallback = () =>
            {
                return this.XamlRoot;
            };
            VM.RelativeProgress = rbar;
            var rs = WinUIControlsExtension.GetRangeSelector(VM,this.Resources);
            rangeSelectorGrid.Children.Add(rs);
            if (AppGlobalSettings.IsPhotoVideoColorizerApp)
            {
                pickphotostb.Text = Extension.Translate("PhotoColorizer_DragDropPhotosHere");
                dragDropSectionPhotosGrid.Visibility = Visibility.Collapsed;
            }
            if (AppGlobalSettings.IsAIPhotoVideoEnhancerApp)
            {
                dragDropSectionPhotosGrid.Visibility = Visibility.Collapsed;
            }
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
                    foreach (var file in items)
                    {
                        if (sender == dragDropSectionPhotos)
                        {
                            await VM.TryAddPhotoStorageItem(file);
                        }
                        else if (sender == dragDropSectionVideo)
                        {
                            await VM.TryAddStorageItem(file);
                        }
                    }
                }
            }
        }
        async private void FaceFusionPage_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Delay(500);
            IOC.RunAtUI(async () => { await VM.LoadAsync(); });
        }
    }
}
