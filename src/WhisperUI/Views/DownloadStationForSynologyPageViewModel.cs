using System.Collections.ObjectModel;
using System.Net.Http;
using dalnefen.Toolkit14;
using Newtonsoft.Json.Linq;

namespace WhisperUI;

/// <summary>A Download Station task as the list shows it.</summary>
public class DownloadTaskItem
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string Status { get; set; }
    public double Progress { get; set; }
    public string SizeInfo { get; set; }
    public string DownloadSpeed { get; set; }
    public double BytesPerSecond { get; set; }
}

/// <summary>Download Station on a Synology NAS through its Web API (SYNO.API.Auth, SYNO.DownloadStation.Task):
/// connect, list (refreshed every few seconds), add a URL or magnet, pause/resume, delete.</summary>
public class DownloadStationForSynologyPageViewModel : ViewModelBase
{
    static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(15) };
    readonly SettingsStore _settings;
    System.Threading.Timer _timer;
    string _sid;

    public DownloadStationForSynologyPageViewModel(SettingsStore settings)
    {
        _settings = settings;
        UseLocalDispather = true;
        _protocol = settings.Get("Synology.Protocol", "http");
        _nasAddress = settings.Get<string>("Synology.NasAddress");
        _port = settings.Get("Synology.Port", "5000");
        _username = settings.Get<string>("Synology.Username");
        ConnectCommand = new(async _ => { if (IsConnected) await DisconnectAsync(); else await ConnectAsync(); });
        AddDownloadCommand = new(async _ => await AddAsync());
        RefreshCommand = new(async _ => await RefreshAsync());
        PauseResumeCommand = new(async p => { if (p is DownloadTaskItem t) await CallTaskAsync(t.Status == "paused" ? "resume" : "pause", t.Id); });
        DeleteDownloadCommand = new(async p => { if (p is DownloadTaskItem t) await CallTaskAsync("delete", t.Id); });
    }

    string _protocol, _nasAddress, _port, _username, _password, _downloadUrl, _statusMessage, _connectionStatus = "Not connected";
    public string Protocol { get => _protocol; set => Set(ref _protocol, value); }
    public string NasAddress { get => _nasAddress; set => Set(ref _nasAddress, value); }
    public string Port { get => _port; set => Set(ref _port, value); }
    public string Username { get => _username; set => Set(ref _username, value); }
    public string Password { get => _password; set => Set(ref _password, value); }
    public string DownloadUrl { get => _downloadUrl; set => Set(ref _downloadUrl, value); }
    public string StatusMessage { get => _statusMessage; set => Set(ref _statusMessage, value); }
    public string ConnectionStatus { get => _connectionStatus; set => Set(ref _connectionStatus, value); }

    public bool IsConnected => _sid != null;
    public string ConnectButtonText => IsConnected ? "Disconnect" : "Connect";
    public string ConnectButtonIcon => IsConnected ? "\uE8CD" : "\uE8CE";

    public ObservableCollection<DownloadTaskItem> Downloads { get; } = new();
    public bool HasNoDownloads => Downloads.Count == 0;
    public int ActiveDownloadsCount => Downloads.Count(d => d.Status == "downloading");
    public string TotalDownloadSpeed => Downloads.Sum(d => d.BytesPerSecond).PerSec() ?? "0 B/s";

    public SimpleCommand ConnectCommand { get; }
    public SimpleCommand AddDownloadCommand { get; }
    public SimpleCommand RefreshCommand { get; }
    public SimpleCommand PauseResumeCommand { get; }
    public SimpleCommand DeleteDownloadCommand { get; }

    string BaseUrl => $"{Protocol}://{NasAddress}:{Port}/webapi";

    /// <summary>Calls the Web API; an answer with success false throws with its error code.</summary>
    async Task<JToken> CallAsync(string path, Dictionary<string, string> query)
    {
        if (_sid != null) query["_sid"] = _sid;
        using var response = await Http.PostAsync($"{BaseUrl}/{path}", new FormUrlEncodedContent(query));
        var answer = JObject.Parse(await response.Content.ReadAsStringAsync());
        if (answer["success"]?.Value<bool>() != true)
            throw new HttpRequestException($"Synology error {answer["error"]?["code"]}");
        return answer["data"];
    }

    public override async Task LoadAsync()
    {
        if (IsConnected) StartRefreshTimer();
    }

    public async Task<bool> ConnectAsync()
    {
        if (NasAddress.IsEmptyItems() || Username.IsEmptyItems()) return false;
        using var _ = MakeBusy();
        try
        {
            var data = await CallAsync("auth.cgi", new()
            {
                ["api"] = "SYNO.API.Auth", ["version"] = "3", ["method"] = "login",
                ["account"] = Username, ["passwd"] = Password ?? "", ["session"] = "DownloadStation", ["format"] = "sid",
            });
            _sid = (string)data["sid"];
            _settings.Set("Synology.Protocol", Protocol);
            _settings.Set("Synology.NasAddress", NasAddress);
            _settings.Set("Synology.Port", Port);
            _settings.Set("Synology.Username", Username);
            ConnectionStatus = $"Connected to {NasAddress}";
            StatusMessage = null;
            RaiseConnection();
            await RefreshAsync();
            StartRefreshTimer();
            return true;
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or Newtonsoft.Json.JsonException)
        {
            StatusMessage = e.Message;
            return false;
        }
    }

    public async Task DisconnectAsync()
    {
        StopRefreshTimer();
        try { await CallAsync("auth.cgi", new() { ["api"] = "SYNO.API.Auth", ["version"] = "1", ["method"] = "logout", ["session"] = "DownloadStation" }); }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException) { }
        _sid = null;
        Downloads.Clear();
        ConnectionStatus = "Not connected";
        RaiseConnection();
        RaiseList();
    }

    void RaiseConnection()
    {
        RaisePropertyChanged(nameof(IsConnected));
        RaisePropertyChanged(nameof(ConnectButtonText));
        RaisePropertyChanged(nameof(ConnectButtonIcon));
    }

    void RaiseList()
    {
        RaisePropertyChanged(nameof(HasNoDownloads));
        RaisePropertyChanged(nameof(ActiveDownloadsCount));
        RaisePropertyChanged(nameof(TotalDownloadSpeed));
    }

    Task<JToken> TaskApiAsync(string method, Dictionary<string, string> args)
    {
        args["api"] = "SYNO.DownloadStation.Task";
        args["version"] = "1";
        args["method"] = method;
        return CallAsync("DownloadStation/task.cgi", args);
    }

    public async Task RefreshAsync()
    {
        if (!IsConnected) return;
        try
        {
            var data = await TaskApiAsync("list", new() { ["additional"] = "transfer" });
            await IOC.RunAtUI(() =>
            {
                Downloads.Clear();
                foreach (var t in data["tasks"] ?? new JArray()) Downloads.Add(ToItem(t));
                RaiseList();
            });
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or Newtonsoft.Json.JsonException)
        {
            StatusMessage = e.Message;
        }
    }

    /// <summary>A task of the list answer: progress from the bytes downloaded of its size.</summary>
    public static DownloadTaskItem ToItem(JToken t)
    {
        var size = (double?)t["size"] ?? 0;
        var done = (double?)t["additional"]?["transfer"]?["size_downloaded"] ?? 0;
        var speed = (double?)t["additional"]?["transfer"]?["speed_download"] ?? 0;
        return new DownloadTaskItem
        {
            Id = (string)t["id"],
            Title = (string)t["title"],
            Status = (string)t["status"],
            Progress = size > 0 ? done * 100 / size : 0,
            SizeInfo = $"{TPlayer.Controls.DLItemSizes.Text(done)} / {TPlayer.Controls.DLItemSizes.Text(size)}",
            BytesPerSecond = speed,
            DownloadSpeed = speed.PerSec() ?? "",
        };
    }

    public async Task AddAsync()
    {
        var url = DownloadUrl?.Trim();
        if (url.IsEmptyItems() || !IsConnected) return;
        using var _ = MakeBusy();
        try
        {
            await TaskApiAsync("create", new() { ["uri"] = url });
            DownloadUrl = string.Empty;
            await RefreshAsync();
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or Newtonsoft.Json.JsonException)
        {
            StatusMessage = e.Message;
        }
    }

    async Task CallTaskAsync(string method, string id)
    {
        try
        {
            await TaskApiAsync(method, new() { ["id"] = id });
            await RefreshAsync();
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or Newtonsoft.Json.JsonException)
        {
            StatusMessage = e.Message;
        }
    }

    void StartRefreshTimer()
    {
        StopRefreshTimer();
        _timer = new(async _ => await RefreshAsync(), null, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));
    }

    public void StopRefreshTimer()
    {
        _timer?.Dispose();
        _timer = null;
    }
}
