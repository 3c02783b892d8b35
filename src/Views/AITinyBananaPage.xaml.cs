using System;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using OpenAI;
using Windows.Storage.Pickers;
using Windows.UI.Popups;
using WinRT.Interop;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using BitmapImage = Microsoft.UI.Xaml.Media.Imaging.BitmapImage;
using Page = Microsoft.UI.Xaml.Controls.Page;
using Image = Microsoft.UI.Xaml.Controls.Image;
using Convert = System.Convert;

namespace WhisperUI;

public sealed partial class AITinyBananaPage : Page
{
    public AITinyBananaPageViewModel VM = IOC.Container.GetInstance<AITinyBananaPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public AITinyBananaPage()
    {
        InitializeComponent();
        Loaded += AITinyBananaPage_Loaded;
        Unloaded += AITinyBananaPage_Unloaded;

        VM.GetXamlRootCallback = () => this.XamlRoot;
        VM.RelativeProgress = rbar;

        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = (c) =>
            {
                Background = c;
            };
            ThemeColorVM.ReloadThemeColor();
        }
    }

    private async void AITinyBananaPage_Loaded(object sender, RoutedEventArgs e)
    {
        await Task.Delay(500);
        IOC.RunAtUI(async () =>
        {
            await VM.LoadAsync();
        });
    }

    private void AITinyBananaPage_Unloaded(object sender, RoutedEventArgs e)
    {
        Unloaded -= AITinyBananaPage_Unloaded;
        Loaded -= AITinyBananaPage_Loaded;

        VM.CancelCommand?.Execute(null);
        VM.RelativeProgress = null;
        VM.GetXamlRootCallback = null;
    }
}
