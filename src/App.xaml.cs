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
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        AppGlobalSettings.SetFlavour(Environment.GetCommandLineArgs().Skip(1).FirstOrDefault());
        RegisterServices();
        var window = new MainWindow();
        IOC.MainDispatcher = window.DispatcherQueue;
        window.Activate();
    }
}
