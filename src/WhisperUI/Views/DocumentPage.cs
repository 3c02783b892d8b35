namespace WhisperUI;

/// <summary>Shows a document that ships with the app (Assets/Docs/&lt;name&gt;, the navigation parameter).</summary>
public sealed partial class DocumentPage : Page
{
    public static string PathOf(string name) => Path.Combine(AppContext.BaseDirectory, "Assets", "Docs", Path.GetFileName(name));

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        Content = new WebView2 { Source = new Uri(PathOf(e.Parameter as string)) };
    }
}
