using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using WhisperUI.Apps.WhisperUI;

namespace WhisperUI
{
    public sealed partial class NssmControl : Microsoft.UI.Xaml.Controls.UserControl
    {
        public NssmControl()
        {
            this.InitializeComponent();
            this.Loaded += this.NssmControl_Loaded;

            VM.GetXamlRootCallback = () => this.XamlRoot;
        }
 
        public NssmControlViewModel VM = IOC.Container.GetInstance<NssmControlViewModel>();
 
        private async void NssmControl_Loaded(object sender, RoutedEventArgs e)
        {
            await VM.LoadAsync();

        }
    }
}
