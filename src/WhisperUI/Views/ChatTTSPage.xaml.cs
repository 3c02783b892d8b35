using System;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

namespace WhisperUI
{
    public sealed partial class ChatTTSPage : Page
    {
        public ChatTTSPageViewModel VM = IOC.Container.GetInstance<ChatTTSPageViewModel>();

        public ChatTTSPage()
        {
            this.InitializeComponent();
            Loaded += ChatTTSPage_Loaded;
            VM.UpdateRootList = () => IOC.RunAtUI(() =>
            {
                var msgs = VM.Messages.Select(c => new TTSBlockControl
                {
                    TTSItem = c
                });
                this.rootList.Children.Clear();
                this.rootList.Children.AddRangeEX(msgs);
            });
            VM.WindowAccessor.ColorChanged += WindowAccessor_ColorChanged;
            VM.GetXamlRootCallback = () => XamlRoot;

            if(!AppGlobalSettings.IsIOSApp)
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
        }

        public static TTSProjectViewModel OneOffPayload
        {
            get; set;
        }



        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            VM.MediaPlayerInstance.Stop();
            VM.MediaPlayerInstance.Pause();
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if(e.Parameter is TTSProjectViewModel p)
            {
                VM.SelectedItem = p;
            }
        }

        private void WindowAccessor_ColorChanged(object sender, EventArgs e)
        {
            if(Application.Current.Resources["ToggleButtonBackgroundChecked"] is Brush br)
            {
                resetBtn.Background = br;
                sendBtn.Foreground = br;
                stopBtn.Foreground = br;
                stopBtn.BorderBrush = br;

                if(this.Resources["BoolToBrushConverter"] is BoolToBrushConverter converter)
                {
                    converter.FalseBrush = br;
                }
            }
        }

        private async void ChatTTSPage_Loaded(object sender, RoutedEventArgs e)
        {
            await VM.LoadAsync();

        }
    }
}
