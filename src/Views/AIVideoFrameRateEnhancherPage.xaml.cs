using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Media.Playback;

namespace WhisperUI;

public sealed partial class AIVideoFrameRateEnhancherPage : Page
{
    public AIVideoFrameRateEnhancherPageViewModel VM = IOC.Container.GetInstance<AIVideoFrameRateEnhancherPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public AIVideoFrameRateEnhancherPage()
    {
        InitializeComponent();
        base.Loaded += AIVideoFrameRateEnhancherPage_Loaded;
        base.Unloaded += AIVideoFrameRateEnhancherPage_Unloaded;
        VM.GetXamlRootCallback = () => base.XamlRoot;
        VM.RelativeProgress = rbar;
        VM.SetMediaPlayerCallback = delegate(MediaPlayer mediaPlayer, bool isOriginal)
        {
            if (isOriginal)
            {
                originalVideoPlayer.SetMediaPlayer(mediaPlayer);
            }
            else
            {
                enhancedVideoPlayer.SetMediaPlayer(mediaPlayer);
            }
        };
        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => base.XamlRoot;
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = delegate(Microsoft.UI.Xaml.Media.Brush c)
            {
                base.Background = c;
            };
            ThemeColorVM.ReloadThemeColor();
        }
    }

    private async void AIVideoFrameRateEnhancherPage_Loaded(object sender, RoutedEventArgs e)
    {
        await Task.Delay(500);
        IOC.RunAtUI(async delegate
        {
            await VM.LoadAsync();
        });
    }

    private void AIVideoFrameRateEnhancherPage_Unloaded(object sender, RoutedEventArgs e)
    {
        base.Unloaded -= AIVideoFrameRateEnhancherPage_Unloaded;
        this.Loaded -= AIVideoFrameRateEnhancherPage_Loaded;
        VM.CancelCommand?.Execute(null);
        VM.RelativeProgress = null;
        VM.GetXamlRootCallback = null;
    }
}
