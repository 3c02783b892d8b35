using System.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using WhisperUI;
using WhisperUI.Apps.Downloader;

namespace TPlayer.Views;
public sealed partial class FRPUIPage : Page, INotifyPropertyChanged
{
    public FRPUIPageViewModel VM = IOC.Container.GetInstance<FRPUIPageViewModel>();

    public FRPUIPage()
    {
        InitializeComponent();

        // 设置控件背景:

        if (AppGlobalSettings.IsYtDlpMusicApp)
        {
            downloadNowBtn.Background = Application.Current.Resources["Brush3"] as Brush;
        }
        
        if (AppGlobalSettings.IsYtDlpApp)
        {
            downloadNowBtn.Background = Application.Current.Resources["Brush6"] as Brush;
        }
        
        if (AppGlobalSettings.IsPodcastDLApp)
        {
            downloadNowBtn.Background = Application.Current.Resources["Brush7"] as Brush;
        }

        VM.GetXamlRootCallback = () => this.XamlRoot;

        this.Loaded += FRPUIPage_Loaded;
    }

    private async void FRPUIPage_Loaded(object sender, RoutedEventArgs e)
    {
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
