using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Net.Http;
using dalnefen.Toolkit14;
using Newtonsoft.Json.Linq;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace WhisperUI.Apps.Downloader;

/// <summary>Finds subtitles for a media file (or a title typed in) in the chosen language at the subtitle service
/// (AppGlobalSettings.SubtitleSearchUrl, SubDL's API shape) and saves them beside the media file.</summary>
public class SubhubPageViewModel : ViewModelBase
{
    internal static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(30) };

    public SubhubPageViewModel()
    {
        DownloadNowCommand = new(async _ => await SearchAsync());
        CloseCommand = new(_ => { Messages.Clear(); QueryText = string.Empty; SelectedMediaFilePath = null; });
        PickLocalFileCommand = new(async _ =>
        {
            var picker = new FileOpenPicker { SuggestedStartLocation = PickerLocationId.VideosLibrary, FileTypeFilter = { "*" } };
            GlobalApp.Initialize(picker);
            var file = await picker.PickSingleFileAsync();
            if (file != null) SelectStorageFile(file);
        });
        PlaybackCommand = new(async _ =>
        {
            if (File.Exists(SelectedMediaFilePath)) await GlobalApp.OpenFileAsync(SelectedMediaFilePath);
        });
    }

    public Func<XamlRoot> GetXamlRootCallback;

    public ObservableCollection<SubhubPageItemViewModel> Messages { get; } = new();

    SubhubPageItemViewModel _selectedItem;
    public SubhubPageItemViewModel SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

    string _queryText;
    public string QueryText { get => _queryText; set => Set(ref _queryText, value); }

    string _selectedMediaFilePath;
    /// <summary>The media file, picked, dropped or pasted in (an existing file also gives the query).</summary>
    public string SelectedMediaFilePath
    {
        get => _selectedMediaFilePath;
        set { if (Set(ref _selectedMediaFilePath, value) && File.Exists(value)) SelectMediaFile(value); }
    }

    public SimpleCommand DownloadNowCommand { get; }
    public SimpleCommand CloseCommand { get; }
    public SimpleCommand PickLocalFileCommand { get; }
    public SimpleCommand PlaybackCommand { get; }

    public void SelectStorageFile(StorageFile file) => SelectMediaFile(file.Path);

    /// <summary>The media file the subtitles are for; its name (dots and underscores as spaces) is the query.</summary>
    public void SelectMediaFile(string path)
    {
        SelectedMediaFilePath = path;
        QueryText = Path.GetFileNameWithoutExtension(path).Replace('.', ' ').Replace('_', ' ');
    }

    public async Task SearchAsync()
    {
        var query = QueryText?.Trim();
        if (query.IsEmptyItems()) return;
        using var _ = MakeBusy();
        Messages.Clear();
        var language = Subtle.Model.OSDbConfig.Languages.FirstOrDefault(l => l.Iso6392 == AppGlobalSettings.LanguageIso6392);
        var url = $"{AppGlobalSettings.SubtitleSearchUrl}?api_key={Uri.EscapeDataString(AppGlobalSettings.SubtitleApiKey ?? "")}" +
                  $"&film_name={Uri.EscapeDataString(query)}&languages={(language?.Iso6391 ?? "en").ToUpperInvariant()}";
        try
        {
            var answer = JObject.Parse(await Http.GetStringAsync(url));
            if (answer["status"]?.Value<bool>() == false) throw new HttpRequestException((string)answer["error"] ?? query);
            foreach (var s in answer["subtitles"] ?? new JArray())
                Messages.Add(new SubhubPageItemViewModel(this)
                {
                    DisplayName = (string)s["release_name"] ?? (string)s["name"],
                    Url = (string)s["url"],
                    PageUrl = (string)s["subtitlePage"],
                    ToFormat = Path.GetExtension((string)s["url"] ?? "").TrimStart('.'),
                    DownloadCount = (string)s["download_count"] ?? "",
                    Uploader = (string)s["author"] ?? "",
                    TagValues = new[] { (string)s["lang"], s["hi"]?.Value<bool>() == true ? "HI" : null }.Where(t => t.IsNotEmptyItems()).ToList(),
                });
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or Newtonsoft.Json.JsonException)
        {
            var root = GetXamlRootCallback?.Invoke();
            if (root != null) await WinUI3Helper.DisplayDialogAsync(root, query, e.Message);
        }
    }
}

/// <summary>A subtitle found: Download saves its files beside the media file (or in the save folder).</summary>
public partial class SubhubPageItemViewModel : ViewModelBase
{
    readonly SubhubPageViewModel _owner;

    public SubhubPageItemViewModel(SubhubPageViewModel owner)
    {
        _owner = owner;
        DownloadCommand = new(async _ => await DownloadAsync());
        OpenCommand = new(async _ => await GlobalApp.OpenFileAsync(AppGlobalSettings.SubtitleSiteUrl + PageUrl));
        DeleteCommand = new(_ => _owner.Messages.Remove(this));
    }

    public string DisplayName { get; set; }
    public string Url { get; set; }
    public string PageUrl { get; set; }
    public string ToFormat { get; set; }
    public string DownloadCount { get; set; }
    public string Uploader { get; set; }
    public List<string> TagValues { get; set; } = new();
    public bool IsSkia => AppGlobalSettings.IsSkiaMacOSApp;
    public bool IsNotSkia => !IsSkia;

    string _status;
    public string Status { get => _status; set => Set(ref _status, value); }

    public SimpleCommand DownloadCommand { get; }
    public SimpleCommand OpenCommand { get; }
    public SimpleCommand DeleteCommand { get; }

    /// <summary>Downloads the subtitle (a zip or a single file) and writes its subtitle files; returns their paths.</summary>
    public async Task<List<string>> DownloadAsync()
    {
        using var _ = MakeBusy();
        var media = _owner.SelectedMediaFilePath;
        var folder = File.Exists(media) ? Path.GetDirectoryName(media) : AppGlobalSettings.SaveLocationPath.IfEmptyUse(AppGlobalSettings.DefaultDownloadFolder);
        var baseName = File.Exists(media) ? Path.GetFileNameWithoutExtension(media) : null;
        var saved = new List<string>();
        try
        {
            var bytes = await SubhubPageViewModel.Http.GetByteArrayAsync(AppGlobalSettings.SubtitleDownloadUrl + Url);
            Directory.CreateDirectory(folder);
            if (bytes.Length > 1 && bytes[0] == 'P' && bytes[1] == 'K')
            {
                using var zip = new ZipArchive(new MemoryStream(bytes));
                var entries = zip.Entries.Where(e => e.Name.Length > 0 && SubtitleExtensions.Contains(Path.GetExtension(e.Name).ToLowerInvariant())).ToList();
                foreach (var entry in entries)
                {
                    var name = baseName == null ? entry.Name
                        : entries.Count == 1 ? baseName + Path.GetExtension(entry.Name) : $"{baseName}.{Path.GetFileNameWithoutExtension(entry.Name)}{Path.GetExtension(entry.Name)}";
                    var path = Path.Combine(folder, name);
                    entry.ExtractToFile(path, true);
                    saved.Add(path);
                }
            }
            else
            {
                var path = Path.Combine(folder, (baseName ?? Path.GetFileNameWithoutExtension(Url)) + Path.GetExtension(Url));
                await File.WriteAllBytesAsync(path, bytes);
                saved.Add(path);
            }
            Status = saved.Count > 0 ? string.Join(", ", saved.Select(Path.GetFileName)) : "No subtitle file".Translate();
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or InvalidDataException or IOException or UnauthorizedAccessException)
        {
            Status = e.Message;
        }
        return saved;
    }

    static readonly string[] SubtitleExtensions = [".srt", ".ass", ".ssa", ".sub", ".vtt", ".idx", ".smi"];
}
