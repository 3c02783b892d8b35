using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using Windows.ApplicationModel.VoiceCommands;
using Windows.Foundation;
using Windows.Foundation.Collections;
namespace WhisperUI
{
    public sealed partial class TTSCreateVoiceControl : UserControl
    {
        public TTSCreateVoiceControlViewModel VM = IOC.Container.GetInstance<TTSCreateVoiceControlViewModel>();

        public TTSCreateVoiceControl()
        {
            
            this.InitializeComponent();
            Loaded += TTSCreateVoiceControl_Loaded;
            VM.GetXamlRootCallback = () =>
            {
                return this.XamlRoot;
            };
        }

        private async void TTSCreateVoiceControl_Loaded(object sender, RoutedEventArgs e)
        {
            await this.VM.LoadAsync();
        }
    }
}
