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
        // The upscaler app's way back from the photo or the video app to its choice (hidden on the choice itself).
        if (AppGlobalSettings.IsAIPhotoVideoUpscalerAppForced) logo.Visibility = Visibility.Visible;
        NavigateRootCallback = NavigateRoot;
        NavigateRoot(AppGlobalSettings.RootPageType);
    }

    void NavigateRoot(Type page)
    {
        rootFrame.Navigate(page);
        NavigateRootChanged?.Invoke(rootFrame.Content, EventArgs.Empty);
    }
}
