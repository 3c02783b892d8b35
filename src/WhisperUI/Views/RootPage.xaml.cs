namespace WhisperUI;
public sealed partial class RootPage : Page
{
    public static RootPage Instance;
    public UIElementCollection TheParent => rootPageGrid.Children;
    public RootPage()
    {
        Instance = this;
        InitializeComponent();
        Loaded += RootPage_Loaded;
    }
    public Action HideSelf { get; set; }
    private void RootPage_Loaded(object sender, RoutedEventArgs e)
    {
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        RaiseOnNavigatedTo(e.Parameter);
    }

    public void RaiseOnNavigatedTo(object e)
    {
        if (e is string t)
        {
            switch (t)
            {
                case "LOADSUBS":
                    break;
            }
        }
    }
}
