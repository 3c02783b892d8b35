using System.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace TPlayer.Views;

/// <summary>
/// The podcast explore page
/// </summary>
public sealed partial class PodcastExplorePage : Page, INotifyPropertyChanged
{
    public WhisperUI.Apps.Downloader.PodcastExplorePageViewModel VM
        = WhisperUI.IOC.Container.GetInstance<WhisperUI.Apps.Downloader.PodcastExplorePageViewModel>();

    public PodcastExplorePage()
    {
        InitializeComponent();


        if (WhisperUI.AppGlobalSettings.IsYtDlpMusicApp)
        {
            this.downloadNowBtn.Background = Application.Current.Resources["Brush3"] as Brush;
        }

        if (WhisperUI.AppGlobalSettings.IsYtDlpApp)
        {
            this.downloadNowBtn.Background = Application.Current.Resources["Brush6"] as Brush;
        }

		if (WhisperUI.AppGlobalSettings.IsPodcastDLApp)
		{
			this.downloadNowBtn.Background = Application.Current.Resources["Brush7"] as Brush;
		}


        this.VM.GetXamlRootCallback = () => this.XamlRoot;
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
