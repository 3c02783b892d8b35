/*
 * Shows aria2 state through the DownloadManager's RPC calls. LoadAsync queries the list that Route
 * names and rebuilds Items as Aria2Task records; on the status route it fills Status with global
 * counts and empties the list. The commands add a URI, pause or resume, or remove the selected
 * task, and each reloads afterwards. The selection is kept across reloads by gid. HTTP failures,
 * and on loads cancelled tasks too, are shown in Status rather than thrown.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using dalnefen.Toolkit14;
using Newtonsoft.Json.Linq;

namespace WhisperUI;

/// <summary>One aria2 download as aria2.tellStatus reports it.</summary>
public record Aria2Task(string Gid, string Name, double Progress, string Speed, string State);

public class Aria2NgPageViewModel : ViewModelBase
{
    readonly DownloadManager _aria2;

    public Aria2NgPageViewModel(IDownloadManager downloadManager)
    {
        // Requires the registered IDownloadManager to be a DownloadManager; App registers exactly
        // that type, and any other type would throw InvalidCastException here.
        _aria2 = (DownloadManager)downloadManager;
        AddCommand = new(async _ => await AddAsync());
        // A paused task is unpaused; a task in any other state, or no selection, picks
        // aria2.pause.
        PauseResumeCommand = new(async _ => await CallOnSelectedAsync(SelectedItem?.State == "paused" ? "aria2.unpause" : "aria2.pause"));
        // Finished, failed or removed tasks are cleared with removeDownloadResult; active or
        // waiting ones use aria2.remove.
        RemoveCommand = new(async _ => await CallOnSelectedAsync(SelectedItem?.State is "complete" or "error" or "removed" ? "aria2.removeDownloadResult" : "aria2.remove"));
    }

    /// <summary>The AriaNg route the menu entry names.</summary>
    public string Route { get; set; } = "#!/downloading";

    public ObservableCollection<Aria2Task> Items { get; } = new();

    Aria2Task _selectedItem;
    public Aria2Task SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

    string _queryText;
    public string QueryText { get => _queryText; set => Set(ref _queryText, value); }

    string _status;
    public string Status { get => _status; set => Set(ref _status, value); }

    public SimpleCommand AddCommand { get; }
    public SimpleCommand PauseResumeCommand { get; }
    public SimpleCommand RemoveCommand { get; }

    /// <summary>
    /// Limits the fields each tell call returns to what ToTask reads.
    /// </summary>
    static readonly string[] Keys = ["gid", "status", "totalLength", "completedLength", "downloadSpeed", "files", "bittorrent"];

    public override async Task LoadAsync()
    {
        try
        {
            await _aria2.StartAsync();
            if (Route == "#!/status")
            {
                var stat = await _aria2.CallAsync("aria2.getGlobalStat");
                var version = await _aria2.CallAsync("aria2.getVersion");
                // The speed is formatted with PerSec, and "0 B/s" stands in when that gives null.
                Status = $"aria2 {version["version"]} · {stat["numActive"]} active, {stat["numWaiting"]} waiting, {stat["numStopped"]} stopped · {((double)stat["downloadSpeed"]).PerSec() ?? "0 B/s"}";
                Items.Clear();
                return;
            }
            // Waiting and stopped ask for offset 0 and at most 1000 entries; any other route,
            // including downloading, uses tellActive, where the object cast keeps the array a
            // single argument.
            var tasks = Route switch
            {
                "#!/waiting" => await _aria2.CallAsync("aria2.tellWaiting", 0, 1000, Keys),
                "#!/stopped" => await _aria2.CallAsync("aria2.tellStopped", 0, 1000, Keys),
                _ => await _aria2.CallAsync("aria2.tellActive", (object)Keys),
            };
            // The gid is saved before Clear; the item with the same gid is selected again, or the
            // selection becomes null when that gid is gone.
            var selected = SelectedItem?.Gid;
            Items.Clear();
            foreach (var t in tasks) Items.Add(ToTask(t));
            SelectedItem = Items.FirstOrDefault(i => i.Gid == selected);
            Status = null;
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
        {
            Status = e.Message;
        }
    }

    /// <summary>A task's name (torrent name, else its first file's name, else its first URI), progress and speed.</summary>
    public static Aria2Task ToTask(JToken t)
    {
        // Name fallback order: the torrent's name, then the first file's name, then that file's
        // first URI, then the gid.
        var file = t["files"]?.FirstOrDefault();
        var name = (string)t["bittorrent"]?["info"]?["name"];
        if (name.IsEmptyItems()) name = Path.GetFileName((string)file?["path"] ?? "");
        if (name.IsEmptyItems()) name = (string)file?["uris"]?.FirstOrDefault()?["uri"] ?? (string)t["gid"];
        // A missing length reads as 0; with total 200 and done 50 progress is 25, and a total of 0
        // gives 0 rather than a division by zero.
        var total = (double?)t["totalLength"] ?? 0;
        var done = (double?)t["completedLength"] ?? 0;
        return new Aria2Task((string)t["gid"], name, total > 0 ? done * 100 / total : 0, ((double?)t["downloadSpeed"] ?? 0).PerSec() ?? "", (string)t["status"]);
    }

    public async Task<string> AddAsync()
    {
        var uri = QueryText?.Trim();
        // Blank input adds nothing and returns null.
        if (uri.IsEmptyItems()) return null;
        try
        {
            await _aria2.StartAsync();
            var gid = (string)await _aria2.CallAsync("aria2.addUri", (object)new[] { uri });
            // Cleared only after aria2 accepts the URI, so failed input stays editable.
            QueryText = string.Empty;
            await LoadAsync();
            return gid;
        }
        catch (HttpRequestException e)
        {
            Status = e.Message;
            return null;
        }
    }

    async Task CallOnSelectedAsync(string method)
    {
        // Does nothing while no task is selected.
        if (SelectedItem == null) return;
        try { await _aria2.CallAsync(method, SelectedItem.Gid); }
        catch (HttpRequestException e) { Status = e.Message; }
        // Reloads whether or not the call failed.
        await LoadAsync();
    }
}
