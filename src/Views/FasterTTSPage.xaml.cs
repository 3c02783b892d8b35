using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices.WindowsRuntime;



namespace WhisperUI;

public sealed partial class FasterTTSPage : Page
{
    public FasterTTSPageViewModel VM = IOC.Container.GetInstance<FasterTTSPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public FasterTTSPage()
    {
        this.InitializeComponent();

        this.Loaded += FasterTTSPage_Loaded;

        VM.GetXamlRootCallback = () => this.XamlRoot;
        VM.RelativeProgress = rbar;


        if(AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = (c) => this.Background = c;
            ThemeColorVM.ReloadThemeColor();

            if (AppGlobalSettings.IsSkiaMacOSApp || System.Diagnostics.Debugger.IsAttached)
            {
                try
                {
                    Windows.UI.ViewManagement.ApplicationView.GetForCurrentView().TryResizeView(AppGlobalSettings.PreferWindowSize);
                    Windows.UI.ViewManagement.ApplicationView.GetForCurrentView().VisibleBoundsChanged += (s, e) =>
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

    async private void FasterTTSPage_Loaded(object sender, RoutedEventArgs e)
    {
    }
}
