using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.UI.ViewManagement;

namespace WhisperUI;

public sealed partial class SubtitleGeneratorPage : Page
{
    public Apps.WhisperUI.SubtitleGeneratorViewModel VM = IOC.Container.GetInstance<Apps.WhisperUI.SubtitleGeneratorViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public SubtitleGeneratorPage()
    {
        InitializeComponent();

        Loaded += SubtitleGeneratorPage_Loaded;
        VM.GetXamlRootCallback = () => XamlRoot;

        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => XamlRoot;
            ThemeColorVM.DarkThemeColor = (byte.Parse("41"), byte.Parse("43"), byte.Parse("48"));
            ThemeColorVM.LightThemeColor = (byte.Parse("219"), byte.Parse("219"), byte.Parse("219"));
            ThemeColorVM.BrushCallback = c => Background = c;
            ThemeColorVM.ReloadThemeColor();

            if (AppGlobalSettings.IsSkiaMacOSApp)
            {
                try
                {
                    ApplicationView.GetForCurrentView().TryResizeView(AppGlobalSettings.PreferWindowSize);
                    ApplicationView.GetForCurrentView().VisibleBoundsChanged += (s, e) =>
                    {
                        AppGlobalSettings.WindowWidth = (uint)s.VisibleBounds.Width;
                        AppGlobalSettings.WindowHeight = (uint)s.VisibleBounds.Height;
                    };
                }
                catch (Exception)
                {
                }
            }
        }
    }

    private async void SubtitleGeneratorPage_Loaded(object sender, RoutedEventArgs e)
    {
        await Task.Delay(TimeSpan.FromMilliseconds(500));
        IOC.RunAtUI(async () =>
        {
            await VM.LoadAsync();
        });
    }
}
