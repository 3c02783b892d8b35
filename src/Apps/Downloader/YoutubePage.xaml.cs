namespace WhisperUI.Apps.Downloader;

/// <summary>The YouTube Next app's explore page: search YouTube; choosing a video downloads it.</summary>
public sealed partial class YoutubePage : Page
{
    public YoutubePageViewModel VM = IOC.Container.GetInstance<YoutubePageViewModel>();

    public YoutubePage()
    {
        InitializeComponent();
    }

    private async void AutoSuggestBox_QuerySubmitted(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
    {
        await VM.SearchAsync();
    }
}
