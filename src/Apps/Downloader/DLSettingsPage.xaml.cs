/*
 * Shows and edits the downloader's settings. The page gets its view model from the IOC container,
 * and each view-model property reads and writes the matching AppGlobalSettings value directly,
 * with no copy kept here.
 */
namespace WhisperUI;

/// <summary>The downloader's settings: outside programs' paths, service addresses, the save folder.</summary>
public sealed partial class DLSettingsPage : Page
{
    /// <summary>
    /// Resolved by the field initializer, which runs before the constructor body calls
    /// InitializeComponent, so bindings to VM find it already set.
    /// </summary>
    public DLSettingsPageViewModel VM = IOC.Container.GetInstance<DLSettingsPageViewModel>();

    public DLSettingsPage()
    {
        InitializeComponent();
    }
}

public class DLSettingsPageViewModel : dalnefen.Toolkit14.ViewModelBase
{
    /// <summary>
    /// Every property here passes straight through, with no backing field and no change
    /// notification. An edit lands in AppGlobalSettings at once, and the view shows only the values
    /// it read when it bound.
    /// </summary>
    public string YtDlpPath { get => AppGlobalSettings.YtDlpPath; set => AppGlobalSettings.YtDlpPath = value; }
    public string FFmpegPath { get => AppGlobalSettings.FFmpegPath; set => AppGlobalSettings.FFmpegPath = value; }
    public string Aria2Path { get => AppGlobalSettings.Aria2Path; set => AppGlobalSettings.Aria2Path = value; }
    public string Aria2RpcUrl { get => AppGlobalSettings.Aria2RpcUrl; set => AppGlobalSettings.Aria2RpcUrl = value; }
    public string FrpcPath { get => AppGlobalSettings.FrpcPath; set => AppGlobalSettings.FrpcPath = value; }
    public string PodcastSearchUrl { get => AppGlobalSettings.PodcastSearchUrl; set => AppGlobalSettings.PodcastSearchUrl = value; }
    public string SubtitleSearchUrl { get => AppGlobalSettings.SubtitleSearchUrl; set => AppGlobalSettings.SubtitleSearchUrl = value; }
    public string SubtitleDownloadUrl { get => AppGlobalSettings.SubtitleDownloadUrl; set => AppGlobalSettings.SubtitleDownloadUrl = value; }
    public string SubtitleApiKey { get => AppGlobalSettings.SubtitleApiKey; set => AppGlobalSettings.SubtitleApiKey = value; }
    public string SaveLocationPath { get => AppGlobalSettings.SaveLocationPath; set => AppGlobalSettings.SaveLocationPath = value; }
    public bool UseFloatWindow { get => AppGlobalSettings.UseFloatWindow; set => AppGlobalSettings.UseFloatWindow = value; }
}
