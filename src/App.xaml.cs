/*
 * Starts the app: OnLaunched applies the flavour named by the first command-line argument,
 * registers the services, sets the gallery's default option, then creates the main window, stores
 * its dispatcher queue and the window in static holders, and activates it. RegisterServices maps
 * each interface to its implementation in the shared SimpleInjector container as a singleton. A
 * lock plus a flag make it do that work only once, however often or from whatever thread it is
 * called.
 */
using dalnefen.Toolkit14;
using SimpleInjector;

namespace WhisperUI;

public partial class App : Application
{
    /// <summary>
    /// Guards _registered and the container's registrations against two threads registering at
    /// once.
    /// </summary>
    static readonly object RegistrationLock = new();
    static bool _registered;

    public App()
    {
        InitializeComponent();
    }

    /// <summary>Registers the service interfaces with their implementations, once.</summary>
    public static void RegisterServices()
    {
        lock (RegistrationLock)
        {
            // Later calls stop here; SimpleInjector by default rejects a second registration of
            // the same service type.
            if (_registered) return;
            var c = IOC.Container;
            // Lifestyle.Singleton means the container hands out one shared instance of each
            // implementation.
            c.Register<ICustomEvent, CustomEvent>(Lifestyle.Singleton);
            c.Register<INavigation, Navigation>(Lifestyle.Singleton);
            c.Register<IAppSettings, AppSettings>(Lifestyle.Singleton);
            c.Register<IHostNavigator, HostNavigator>(Lifestyle.Singleton);
            c.Register<ISMSAppSettings, SMSAppSettings>(Lifestyle.Singleton);
            c.Register<IMessageHub, MessageHub>(Lifestyle.Singleton);
            c.Register<ISysTray, SysTray>(Lifestyle.Singleton);
            c.Register<IPageAccessor, PageAccessor>(Lifestyle.Singleton);
            c.Register<IUserNotificationCenter, UserNotificationCenter>(Lifestyle.Singleton);
            c.Register<IMembershipService, MembershipService>(Lifestyle.Singleton);
            c.Register<dalnefen.Toolkit14.IIMDbIItemStore<dalnefen.Toolkit14.IMovieBasic>, IMDbStore>(Lifestyle.Singleton);
            c.Register<dalnefen.Toolkit14.IMovieLocalizer, MovieLocalizer>(Lifestyle.Singleton);
            c.Register<ISPIMDbService, SPIMDbService>(Lifestyle.Singleton);
            c.Register<ITheFileItemService, TheFileItemService>(Lifestyle.Singleton);
            c.Register<IMemCacheIDGroup, MemCacheIDGroup>(Lifestyle.Singleton);
            c.Register<IDeviceTunnel, DeviceTunnel>(Lifestyle.Singleton);
            c.Register<IUserManagement, UserManagement>(Lifestyle.Singleton);
            c.Register<IWebView2Hub, WebView2Hub>(Lifestyle.Singleton);
            c.Register<IDownloadManager, DownloadManager>(Lifestyle.Singleton);
            c.Register<IHttpStartServer, HttpStartServer>(Lifestyle.Singleton);
            c.Register<IMediaPlayerInstance, MediaPlayerInstance>(Lifestyle.Singleton);
            c.Register<IWindowAccessor, WindowAccessor>(Lifestyle.Singleton);
            c.Register<ILLMChatClient, LLMChatClient>(Lifestyle.Singleton);
            // Set last, only after every registration above has run.
            _registered = true;
        }
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        // Skip(1) drops the executable path that GetCommandLineArgs puts first; with no arguments
        // FirstOrDefault passes null.
        AppGlobalSettings.SetFlavour(Environment.GetCommandLineArgs().Skip(1).FirstOrDefault());
        RegisterServices();
        ParallaxGalleryControl.Initializer.CurrentOption = ParallaxGalleryControl.Initializer.CreateDefault();
        var window = new MainWindow();
        // Stored before Activate, so code that needs the main dispatcher can use it as soon as the
        // window is shown.
        IOC.MainDispatcher = window.DispatcherQueue;
        GlobalApp.Window = window;
        window.Activate();
    }
}
