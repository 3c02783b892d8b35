/*
 * Adds a download from a chosen file or typed text. Source prefers a picked file: a small file
 * holding a magnet link yields that link, and any other file yields its path; without a file it
 * uses the trimmed text. AddAsync sends sources that start with "http" to aria2 through
 * DownloadManager, paused unless started now, and sends everything else to TorrentService with the
 * start flag. On success it clears the inputs and navigates back; on the listed failures it shows
 * the message and stays. TypeFileLabel describes what Source currently resolves to.
 */
using dalnefen.Toolkit14;
using TPlayer.Apps.Downloader;
using WhisperUI;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace TPlayer.Views;

/// <summary>Adds a download: a magnet link or .torrent file goes to the torrent engine, a web address to aria2.
/// Download now starts it, Download later only lists it.</summary>
public class DLAddNewPageViewModel : ViewModelBase
{
    readonly TorrentService _torrents;
    readonly IDownloadManager _aria2;
    readonly INavigation _navigation;

    public DLAddNewPageViewModel(TorrentService torrents, IDownloadManager aria2, INavigation navigation)
    {
        _torrents = torrents;
        _aria2 = aria2;
        _navigation = navigation;
        DownloadNowCommand = new(async _ => await AddAsync(true));
        DownloadLaterCommand = new(async _ => await AddAsync(false));
        CloseCommand = new(_ => _navigation.TryGoBack());
        BrowseTorrentCommand = new(async _ => await BrowseAsync(".torrent"));
        BrowseMagnetCommand = new(async _ => await BrowseAsync(".magnet", ".txt"));
        BrowseAnyCommand = new(async _ => await BrowseAsync("*"));
    }

    StorageFile _storageFile;
    /// <summary>
    /// Setting the file also sets FilePath from its path, or null when cleared.
    /// </summary>
    public StorageFile StorageFile { get => _storageFile; set { Set(ref _storageFile, value); FilePath = value?.Path; } }

    string _filePath;
    /// <summary>The file chosen (a .torrent, or a text file holding a magnet link).</summary>
    public string FilePath
    {
        get => _filePath;
        // Raises the two derived properties, since both depend on FilePath.
        set { Set(ref _filePath, value); RaisePropertyChanged(nameof(HasFile)); RaisePropertyChanged(nameof(TypeFileLabel)); }
    }

    public bool HasFile => FilePath != null;

    string _queryText;
    public string QueryText { get => _queryText; set { Set(ref _queryText, value); RaisePropertyChanged(nameof(TypeFileLabel)); } }

    string _status;
    public string Status { get => _status; set => Set(ref _status, value); }

    /// <summary>
    /// Source is called on each read, so with a file chosen every read of the label reads the file
    /// again. Magnet is checked before http; "http" also matches https, and anything else is
    /// labelled a torrent file.
    /// </summary>
    public string TypeFileLabel => Source() switch
    {
        null => "Paste a magnet link or a web address, or browse for a file",
        var s when s.StartsWith("magnet:", StringComparison.OrdinalIgnoreCase) => "Magnet link",
        var s when s.StartsWith("http", StringComparison.OrdinalIgnoreCase) => "Web address (aria2)",
        _ => "Torrent file",
    };

    public SimpleCommand DownloadNowCommand { get; }
    public SimpleCommand DownloadLaterCommand { get; }
    public SimpleCommand CloseCommand { get; }
    public SimpleCommand BrowseTorrentCommand { get; }
    public SimpleCommand BrowseMagnetCommand { get; }
    public SimpleCommand BrowseAnyCommand { get; }

    /// <summary>The file's magnet link (a text file holding one) or path, else the text typed in.</summary>
    string Source()
    {
        if (FilePath != null)
        {
            // Only files under 65536 bytes are read; a larger file is taken as a torrent path
            // without looking inside.
            var text = new FileInfo(FilePath).Length < 65536 ? File.ReadAllText(FilePath).Trim() : "";
            return text.StartsWith("magnet:", StringComparison.OrdinalIgnoreCase) ? text : FilePath;
        }
        return QueryText?.Trim().IfEmptyUse(null);
    }

    async Task BrowseAsync(params string[] types)
    {
        var picker = new FileOpenPicker { SuggestedStartLocation = PickerLocationId.Downloads };
        // "*" lets the picker show every file type.
        foreach (var t in types) picker.FileTypeFilter.Add(t);
        GlobalApp.Initialize(picker);
        var file = await picker.PickSingleFileAsync();
        if (file != null) StorageFile = file;
    }

    /// <summary>Adds the source; returns whether it was taken, and goes back when it was.</summary>
    public async Task<bool> AddAsync(bool start)
    {
        try
        {
            var source = Source();
            // Null means neither a file nor usable text, so nothing is added and the page stays.
            if (source == null) return false;
            // A web address goes to aria2 only when the manager is a DownloadManager; otherwise it
            // falls through to the torrent engine.
            if (source.StartsWith("http", StringComparison.OrdinalIgnoreCase) && _aria2 is DownloadManager aria2)
            {
                await aria2.StartAsync();
                // aria2's pause option is given as the string "true" for Download later and
                // "false" for Download now.
                await aria2.CallAsync("aria2.addUri", new[] { source }, new Dictionary<string, string> { ["pause"] = start ? "false" : "true" });
            }
            else await _torrents.AddAsync(source, start);
        }
        catch (Exception e) when (e is FormatException or InvalidOperationException or IOException or System.Net.Http.HttpRequestException)
        {
            Status = e.Message;
            return false;
        }
        // Reached only on success; any exception outside the filter's list propagates without
        // clearing.
        QueryText = null;
        FilePath = null;
        Status = null;
        _navigation.TryGoBack();
        return true;
    }
}
