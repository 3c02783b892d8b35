using System;
using System.ComponentModel;
using Microsoft.UI.Xaml; // Necessario per RoutedEventArgs
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI
{
    public sealed partial class DownloadStationForSynologyPage : Page
    {
        public DownloadStationForSynologyPageViewModel VM = IOC.Container.GetInstance<DownloadStationForSynologyPageViewModel>();

        public DownloadStationForSynologyPage()
        {
            this.InitializeComponent();
            DataContext = VM; // the list's buttons bind DataContext.PauseResumeCommand / DeleteDownloadCommand
            
            // Cleanup timer when page is unloaded
            this.Loaded += DownloadStationForSynologyPage_Loaded;
            this.Unloaded += DownloadStationForSynologyPage_Unloaded;
        }
        
        private async void DownloadStationForSynologyPage_Loaded(object sender, RoutedEventArgs e)
        {
            await VM.LoadAsync();
        }
        
        private void DownloadStationForSynologyPage_Unloaded(object sender, RoutedEventArgs e)
        {
            VM.StopRefreshTimer();
        }
    }
}
