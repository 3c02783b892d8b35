using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;

namespace WhisperUI;

public sealed partial class AIVoiceTypingPage : Page
{
    public AIVoiceTypingPageViewModel VM { get; }
    public ThemeColorViewModel ThemeColorVM { get; }

    public AIVoiceTypingPage()
    {
        VM = IOC.Container.GetInstance<AIVoiceTypingPageViewModel>();
        ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

        InitializeComponent();

        VM.GetXamlRootCallback = () => this.XamlRoot;
        this.Loaded += AIVoiceTypingPage_Loaded;

        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = (c) => this.Background = c;
            ThemeColorVM.ReloadThemeColor();
        }
    }

    private async void AIVoiceTypingPage_Loaded(object sender, RoutedEventArgs e)
    {
        await ThemeColorVM.LoadAsync();
        await this.VM.LoadAsync();
    }
}
