namespace WhisperUI;

public sealed partial class MainWindow : Window
{
    /// <summary>Replaces the root page of the window.</summary>
    public static Action<Type> NavigateRootCallback { get; private set; }

    /// <summary>Raised with the new root page as sender.</summary>
    public static event EventHandler NavigateRootChanged;

    public MainWindow()
    {
        InitializeComponent();
        NavigateRootCallback = NavigateRoot;
        NavigateRoot(AppGlobalSettings.RootPageType);
    }

    void NavigateRoot(Type page)
    {
        rootFrame.Navigate(page);
        NavigateRootChanged?.Invoke(rootFrame.Content, EventArgs.Empty);
    }
}
