using dalnefen.Toolkit14;
using SimpleInjector;

namespace WhisperUI;

public partial class App : Application
{
    static bool _registered;

    public App()
    {
        InitializeComponent();
    }

    /// <summary>Registers the service interfaces with their implementations, once.</summary>
    public static void RegisterServices()
    {
        if (_registered) return;
        _registered = true;
        var c = IOC.Container;
        c.Register<ICustomEvent, CustomEvent>(Lifestyle.Singleton);
        c.Register<INavigation, Navigation>(Lifestyle.Singleton);
        c.Register<IAppSettings, AppSettings>(Lifestyle.Singleton);
        c.Register<ILLMChatClient, LLMChatClient>(Lifestyle.Singleton);
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        AppGlobalSettings.SetFlavour(Environment.GetCommandLineArgs().Skip(1).FirstOrDefault());
        RegisterServices();
        var window = new MainWindow();
        IOC.MainDispatcher = window.DispatcherQueue;
        GlobalApp.Window = window;
        window.Activate();
    }
}
