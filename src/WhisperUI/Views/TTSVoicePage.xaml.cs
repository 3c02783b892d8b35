using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Dispatching;
using System.Text.Json;


namespace WhisperUI
{
    public sealed partial class TTSVoicePage : Page
    {
        public TTSVoicePageViewModel VM = IOC.Container.GetInstance<TTSVoicePageViewModel>();
        public TTSVoicePage()
        {
            this.InitializeComponent();
            this.Loaded += TTSVoicePage_Loaded;
            this.VM.GetXamlRootCallback = () => this.XamlRoot;
        }
        private async void TTSVoicePage_Loaded(object sender, RoutedEventArgs e)
        {
            await VM.LoadAsync();

        }
    }
}
