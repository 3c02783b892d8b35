using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace WhisperUI;

/// <summary>Media info (MediaInfoPagePage, MediaInfoSrtPage): ffprobe's sections, tracks and raw report of a file or URL; play, save.</summary>
[Singleton]
public class MediaInfoPageViewModel : ViewModelBase
{
    readonly ICustomEvent customEvent;
    readonly IMediaPlayerInstance mediaPlayerInstance;

    public Func<XamlRoot> GetXamlRootCallback;

    /// <summary>Set by MediaInfoSrtPage in the ChatVideo app: the chosen caption URL and internal track.</summary>
    public Func<string> SelectedSubtitle;
    public Func<MediaInfoInternalTrack> SelectedMediaInfoTrack;

    public SimpleCommand OpenFileCommand { get; }
    public SimpleCommand PickFileCommand { get; }
    public SimpleCommand PlaybackCommand { get; }
    public SimpleCommand CloseCommand { get; }
    public SimpleCommand InfoCommand { get; }
    public SimpleCommand SaveCommand { get; }

    public MediaInfoPageViewModel(ICustomEvent customEvent, IMediaPlayerInstance mediaPlayerInstance, IAppSettings appSettings)
    {
        this.customEvent = customEvent;
        this.mediaPlayerInstance = mediaPlayerInstance;
        YtDlpExecutable = appSettings.YtDlpPath.IfEmptyUse("yt-dlp");
        OpenFileCommand = new SimpleCommand(async f => { if (f is StorageFile file) await OpenAsync(file.Path); });
        PickFileCommand = new SimpleCommand(async _ => await PickFileAsync());
        PlaybackCommand = new SimpleCommand(async _ => await PlayAsync());
        CloseCommand = new SimpleCommand(_ => Close());
        InfoCommand = new SimpleCommand(_ => DisplayInfo = !DisplayInfo);
        SaveCommand = new SimpleCommand(async _ => await SaveAsync());
    }

    /// <summary>yt-dlp, which reads a web page's title, thumbnail, streams and captions.</summary>
    public string YtDlpExecutable { get; set; }

    string _referenceAudioPath;
    public string ReferenceAudioPath { get => _referenceAudioPath; set => Set(ref _referenceAudioPath, value); }

    MediaInfoFile _selectedItem;
    public MediaInfoFile SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

    bool _displayInfo;
    public bool DisplayInfo { get => _displayInfo; set => Set(ref _displayInfo, value); }

    bool _alwaysOnTop;
    public bool AlwaysOnTop
    {
        get => _alwaysOnTop;
        set
        {
            if (Set(ref _alwaysOnTop, value)) GlobalApp.SetAlwaysOnTop(value);
        }
    }

    string _title;
    public string Title { get => _title; set => Set(ref _title, value); }

    string _thumbnailUrl;
    public string ThumbnailUrl { get => _thumbnailUrl; set => Set(ref _thumbnailUrl, value); }

    ObservableCollection<MediaInfoInternalTrack> _mediaInfoTracks = new();
    public ObservableCollection<MediaInfoInternalTrack> MediaInfoTracks { get => _mediaInfoTracks; set => Set(ref _mediaInfoTracks, value); }

    ObservableCollection<MediaInfoStreamTrack> _mediaStreams = new();
    public ObservableCollection<MediaInfoStreamTrack> MediaStreams { get => _mediaStreams; set => Set(ref _mediaStreams, value); }

    ObservableCollection<MediaInfoCaptionTrack> _subtitles = new();
    public ObservableCollection<MediaInfoCaptionTrack> Subtitles { get => _subtitles; set => Set(ref _subtitles, value); }

    /// <summary>Reads a web page with yt-dlp, or the file or media URL with ffprobe, and shows it; a source neither can read leaves nothing shown.</summary>
    public async Task OpenAsync(string path)
    {
        using var _ = MakeBusy();
        using var op = customEvent.StartOp(nameof(MediaInfoPageViewModel) + "_" + nameof(OpenAsync));
        ReferenceAudioPath = path;
        if (Uri.TryCreate(path, UriKind.Absolute, out var uri) && uri.Scheme is "http" or "https" && await OpenWebPageAsync(path)) return;
        MediaStreams = new();
        Subtitles = new();
        ThumbnailUrl = null;
        var info = await CLIToolBox.OpenMediaInfoFileAsync(path);
        SelectedItem = info;
        Title = info?.Title ?? (info == null ? null : Path.GetFileName(path));
        MediaInfoTracks = new(info?.Tracks ?? new());
    }

    /// <summary>Reads a web page with yt-dlp: its title, thumbnail, the streams it offers and its caption tracks. False when yt-dlp cannot.</summary>
    async Task<bool> OpenWebPageAsync(string url)
    {
        var (code, json) = await CLIToolBox.RunAsync(YtDlpExecutable, new[] { "-J", "--no-warnings", "--skip-download", url });
        if (code != 0) return false;
        var page = Newtonsoft.Json.Linq.JObject.Parse(json);
        SelectedItem = null;
        MediaInfoTracks = new();
        Title = page.Value<string>("title");
        ThumbnailUrl = page.Value<string>("thumbnail");
        MediaStreams = new((page["formats"] ?? new Newtonsoft.Json.Linq.JArray()).Where(f => f.Value<string>("url") != null)
            .Select(f => new MediaInfoStreamTrack { Name = string.Join(" ", new[] { f.Value<string>("format_id"), f.Value<string>("ext"), f.Value<string>("resolution"), f.Value<string>("format_note") }.Where(p => p.IsNotEmptyItems())), Source = f.Value<string>("url") }));
        Subtitles = new(new[] { "subtitles", "automatic_captions" }
            .SelectMany(kind => (page[kind] as Newtonsoft.Json.Linq.JObject)?.Properties() ?? Enumerable.Empty<Newtonsoft.Json.Linq.JProperty>())
            .Select(lang => lang.Value.FirstOrDefault(t => t.Value<string>("ext") is "srt" or "vtt") ?? lang.Value.FirstOrDefault())
            .Where(t => t?.Value<string>("url") != null)
            .Select(t => new MediaInfoCaptionTrack { Url = t.Value<string>("url") }));
        return true;
    }

    async Task PickFileAsync()
    {
        if (await GlobalApp.PickFilePathAsync(PickerLocationId.VideosLibrary, "*") is { } path) await OpenAsync(path);
    }

    /// <summary>Plays ReferenceAudioPath, reading its info first when it is not the one shown.</summary>
    async Task PlayAsync()
    {
        if (ReferenceAudioPath.IsEmptyItems()) return;
        if (SelectedItem?.Path != ReferenceAudioPath) await OpenAsync(ReferenceAudioPath);
        mediaPlayerInstance.Play(ReferenceAudioPath);
    }

    public void Close()
    {
        mediaPlayerInstance.Stop();
        SelectedItem = null;
        ReferenceAudioPath = null;
        Title = null;
        ThumbnailUrl = null;
        DisplayInfo = false;
        MediaInfoTracks = new();
        MediaStreams = new();
        Subtitles = new();
    }

    async Task SaveAsync()
    {
        if (SelectedItem == null) return;
        if (await GlobalApp.PickSavePathAsync(Path.GetFileNameWithoutExtension(SelectedItem.Path) + ".json", "JSON", ".json") is { } path)
            await File.WriteAllTextAsync(path, SelectedItem.Info);
    }
}
