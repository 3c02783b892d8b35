using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.UI;

namespace WhisperUI;

public sealed partial class AIVideoCreatorPage : Page
{
    public AIVideoCreatorPageViewModel VM = IOC.Container.GetInstance<AIVideoCreatorPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public AIVideoCreatorPage()
    {
        this.InitializeComponent();
        this.Loaded += AIVideoCreatorPage_Loaded;
        this.Unloaded += AIVideoCreatorPage_Unloaded;
        VM.GetXamlRootCallback = () => this.XamlRoot;
        VM.RelativeProgress = rbar;
        VM.SetMediaPlayerCallback = mp => videoPlayer.SetMediaPlayer(mp);

        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = c => this.Background = c;
            ThemeColorVM.ReloadThemeColor();
        }
    }

    private async void AIVideoCreatorPage_Loaded(object sender, RoutedEventArgs e)
    {
        await LoadViewModelDelayedAsync();
    }

    private async Task LoadViewModelDelayedAsync()
    {
        await Task.Delay(500);
        IOC.RunAtUI(async () => await VM.LoadAsync());
    }

    private void AIVideoCreatorPage_Unloaded(object sender, RoutedEventArgs e)
    {
        this.Unloaded -= AIVideoCreatorPage_Unloaded;
        this.Loaded -= AIVideoCreatorPage_Loaded;
        VM.CancelCommand?.Execute(null);
        VM.RelativeProgress = null;
        VM.GetXamlRootCallback = null;
    }
}
