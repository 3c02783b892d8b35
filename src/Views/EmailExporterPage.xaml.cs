using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage.Pickers;
using WinRT.Interop;
using Microsoft.UI;
using Windows.Storage;

namespace WhisperUI
{
    public sealed partial class EmailExporterPage : Page
    {
        public EmailExporterPageViewModel VM = IOC.Container.GetInstance<EmailExporterPageViewModel>();
        public EmailExporterPage()
        {
            this.InitializeComponent();
        }


        private async void OpenConnectionSettingsDialog_Click(object sender, RoutedEventArgs e)
        {
            EmailConnectionSettingsDialog SettingsDialog = new EmailConnectionSettingsDialog();
            SettingsDialog.XamlRoot = this.XamlRoot;
            await SettingsDialog.ShowAsync();
        }
    }
}
