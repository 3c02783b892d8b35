/*
 * Shows the aria2 list that the navigation parameter names, defaulting to the downloading route.
 * It loads once on arrival, then a one-second timer reloads until the page unloads.
 */
namespace WhisperUI;

/// <summary>aria2's lists (the AriaNg routes "#!/downloading", "#!/waiting", "#!/stopped", "#!/status") over its RPC.</summary>
public sealed partial class Aria2NgPage : Page
{
    public Aria2NgPageViewModel VM = IOC.Container.GetInstance<Aria2NgPageViewModel>();
    readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromSeconds(1) };

    public Aria2NgPage()
    {
        InitializeComponent();
        _timer.Tick += async (s, e) => await VM.LoadAsync();
        Unloaded += (s, e) => _timer.Stop();
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // A missing or non-string parameter falls back to the downloading list.
        VM.Route = e.Parameter as string ?? "#!/downloading";
        await VM.LoadAsync();
        _timer.Start();
    }
}
