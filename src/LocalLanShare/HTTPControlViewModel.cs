using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using dalnefen.Toolkit14;
using Windows.Storage.Pickers;

namespace WhisperUI;

/// <summary>The extra folders the LAN share serves beside its base folder, by name; kept in the settings.</summary>
public static class IPersistSettings
{
    static SettingsStore Store => IOC.Container.GetInstance<SettingsStore>();

    public static Dictionary<string, string> Paths => Store.Get<Dictionary<string, string>>("HTTPPaths") ?? new();

    public static void AddPath(string name, string path)
    {
        var paths = Paths;
        var key = name;
        for (int n = 2; paths.ContainsKey(key) && paths[key] != path; n++) key = $"{name} ({n})";
        paths[key] = path;
        Store.Set("HTTPPaths", paths);
    }

    public static void RemovePath(string path)
    {
        var paths = Paths;
        foreach (var key in paths.Where(p => p.Value == path).Select(p => p.Key).ToList()) paths.Remove(key);
        Store.Set("HTTPPaths", paths);
    }
}

/// <summary>Shares a folder (and the extra folders) on the LAN over HTTP: browse and download from any browser.
/// It listens on the address and port its settings name.</summary>
[Singleton]
public class HTTPControlViewModel : ViewModelBase
{
    readonly ICustomEvent _customEvent;
    readonly SettingsStore _store;
    readonly IMessageHub _messageHub;
    MiniHttpServer _server;

    public HTTPControlViewModel(ICustomEvent customEvent, SettingsStore store, IMessageHub messageHub)
    {
        _customEvent = customEvent;
        _store = store;
        _messageHub = messageHub;
        UseLocalDispather = true;
        PickFolderCommand = new SimpleCommand(async _ =>
        {
            var folder = await PickFolderAsync();
            if (folder != null) BasePath = folder;
        });
        MorePathsCommand = new SimpleCommand(async _ =>
        {
            await new ContentDialog { Content = new PathsControl(), CloseButtonText = "OK", XamlRoot = GetXamlRootCallback?.Invoke() }.ShowAsync();
        });
        StartCommand = new SimpleCommand(_ => Start());
        StopCommand = new SimpleCommand(_ => Stop());
        ChangeIPCommand = new SimpleCommand(async _ =>
        {
            var box = new ComboBox { ItemsSource = LocalAddresses().ToList(), SelectedItem = ListenIP, HorizontalAlignment = HorizontalAlignment.Stretch };
            if (await AskAsync("Code_HomePage_ListenAt".Translate(), box)) ListenIP = box.SelectedItem as string ?? ListenIP;
        });
        ChangePortCommand = new SimpleCommand(async _ =>
        {
            var box = new NumberBox { Value = Port, Minimum = 0, Maximum = 65535, SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Compact };
            if (await AskAsync("Code_HomePage_Port".Translate(), box) && !double.IsNaN(box.Value)) Port = (int)box.Value;
        });
    }

    /// <summary>Names the settings of this share (the TCP/IP page keeps its own).</summary>
    protected virtual string SettingsPrefix => "HTTPShare";

    protected virtual int DefaultPort => 8090;

    public Func<XamlRoot> GetXamlRootCallback { get; set; }

    public SimpleCommand PickFolderCommand { get; }
    public SimpleCommand MorePathsCommand { get; }
    public SimpleCommand StartCommand { get; }
    public SimpleCommand StopCommand { get; }
    public SimpleCommand ChangeIPCommand { get; }
    public SimpleCommand ChangePortCommand { get; }

    public bool IsRunnning => _server != null;

    public string BasePath
    {
        get => _store.Get<string>(SettingsPrefix + "BasePath");
        set
        {
            _store.Set(SettingsPrefix + "BasePath", value);
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(HasBasePath));
        }
    }

    public bool HasBasePath => Directory.Exists(BasePath);

    /// <summary>The address to listen on: the setting, else this machine's first LAN address.</summary>
    public string ListenIP
    {
        get => _store.Get<string>(SettingsPrefix + "ListenIP").IfEmptyUse(LocalAddresses().FirstOrDefault(a => a != "127.0.0.1") ?? "127.0.0.1");
        set { _store.Set(SettingsPrefix + "ListenIP", value); RaisePropertyChanged(); }
    }

    /// <summary>The port to listen on (0: any free port; the running server's own port is shown).</summary>
    public int Port
    {
        get => _server?.Port ?? _store.Get(SettingsPrefix + "Port", DefaultPort);
        set { _store.Set(SettingsPrefix + "Port", value); RaisePropertyChanged(); }
    }

    public string Url => $"http://{ListenIP}:{Port}/";

    public static IEnumerable<string> LocalAddresses() =>
        NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
            .Where(a => a.AddressFamily == AddressFamily.InterNetwork).Select(a => a.ToString()).Distinct();

    public override Task LoadAsync()
    {
        RaiseState();
        return Task.CompletedTask;
    }

    void RaiseState()
    {
        foreach (var name in new[] { nameof(BasePath), nameof(HasBasePath), nameof(ListenIP), nameof(Port), nameof(IsRunnning) })
            RaisePropertyChanged(name);
    }

    async Task<string> PickFolderAsync()
    {
        var picker = new FolderPicker { SuggestedStartLocation = PickerLocationId.ComputerFolder, CommitButtonText = "UseAsSharingLocation".Translate() };
        picker.FileTypeFilter.Add("*");
        GlobalApp.Initialize(picker);
        return (await picker.PickSingleFolderAsync())?.Path;
    }

    async Task<bool> AskAsync(string title, UIElement content) =>
        await new ContentDialog { Title = title, Content = content, PrimaryButtonText = "OK", CloseButtonText = "Cancel", XamlRoot = GetXamlRootCallback?.Invoke() }.ShowAsync() == ContentDialogResult.Primary;

    public void Start()
    {
        if (_server != null || !HasBasePath) return;
        try
        {
            var server = new MiniHttpServer(IPAddress.Parse(ListenIP), Port, request => Task.FromResult(Handle(request)));
            server.Start();
            _server = server;
            _customEvent.TrackEvent(SettingsPrefix + "_Start");
            _messageHub.Publish($"{BasePath} -> {Url}");
        }
        catch (Exception e) when (e is FormatException or SocketException)
        {
            XamarinExtension.WriteMessage(e.Message);
        }
        RaiseState();
    }

    public void Stop()
    {
        if (_server != null) _messageHub.Publish($"{Url} stopped");
        _server?.Dispose();
        _server = null;
        RaiseState();
    }

    /// <summary>The folders served at the top: the base folder's content, and each extra folder by its name.</summary>
    protected virtual Dictionary<string, string> Roots => IPersistSettings.Paths.Where(p => Directory.Exists(p.Value)).ToDictionary(p => p.Key, p => p.Value);

    MiniHttpResponse Handle(MiniHttpRequest request)
    {
        _messageHub.Publish($"{request.Method} {request.Path}");
        if (request.Method is not ("GET" or "HEAD")) return MiniHttpResponse.Text("Method Not Allowed", status: 405);
        var parts = request.Path.Trim('/').Split('/', 2, StringSplitOptions.RemoveEmptyEntries);
        var (root, rest) = parts.Length > 0 && Roots.TryGetValue(parts[0], out var extra) ? (extra, parts.ElementAtOrDefault(1) ?? "") : (BasePath, request.Path.Trim('/'));
        var rootFull = Path.TrimEndingDirectorySeparator(Path.GetFullPath(root)) + Path.DirectorySeparatorChar;
        var full = Path.GetFullPath(Path.Combine(rootFull, rest));
        if (!(full + Path.DirectorySeparatorChar).StartsWith(rootFull, StringComparison.OrdinalIgnoreCase)) return MiniHttpResponse.Text("Forbidden", status: 403);
        if (File.Exists(full)) return MiniHttpResponse.File(full);
        if (!Directory.Exists(full)) return MiniHttpResponse.NotFound();
        return MiniHttpResponse.Text(Listing(request.Path, new DirectoryInfo(full), request.Path.Trim('/').Length == 0));
    }

    string Listing(string path, DirectoryInfo folder, bool top)
    {
        var prefix = path.EndsWith('/') ? path : path + "/";
        var html = new StringBuilder($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(path)}</title></head><body><h1>{WebUtility.HtmlEncode(path)}</h1><ul>");
        void Link(string href, string text, string note = "") =>
            html.Append($"<li><a href=\"{WebUtility.HtmlEncode(prefix + href)}\">{WebUtility.HtmlEncode(text)}</a>{note}</li>");
        if (!top) Link("..", "..");
        if (top) foreach (var name in Roots.Keys.Order()) Link(Uri.EscapeDataString(name) + "/", name + "/");
        foreach (var dir in folder.EnumerateDirectories().Where(d => !d.Attributes.HasFlag(FileAttributes.Hidden)).OrderBy(d => d.Name))
            Link(Uri.EscapeDataString(dir.Name) + "/", dir.Name + "/");
        foreach (var file in folder.EnumerateFiles().Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden)).OrderBy(f => f.Name))
            Link(Uri.EscapeDataString(file.Name), file.Name, $" ({DiskFolderItem.FormatBytes(file.Length)})");
        return html.Append("</ul></body></html>").ToString();
    }
}

/// <summary>The TCP/IP page's share: the same server as the HTTP page's, with settings of its own.</summary>
[Singleton]
public class TCPIPControlViewModel : HTTPControlViewModel
{
    public TCPIPControlViewModel(ICustomEvent customEvent, SettingsStore store, IMessageHub messageHub) : base(customEvent, store, messageHub) { }

    protected override string SettingsPrefix => "TCPIPShare";

    protected override int DefaultPort => 8091;

    /// <summary>The TCP/IP page has no "more paths" control: it serves its own folder only.</summary>
    protected override Dictionary<string, string> Roots => new();
}
