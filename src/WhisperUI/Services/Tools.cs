using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using SimpleInjector;

namespace WhisperUI;

/// <summary>The suite's folders on disk.</summary>
public static partial class FileSystemService
{
    /// <summary>Where SoftDeck keeps one folder per profile, one JSON file per button.</summary>
    public static string SoftDeckRootFolder { get; set; } = Path.Combine(SettingsStore.DataFolder, "SoftDeck");
}

/// <summary>One lock per key (e.g. a file's id): an AutoResetEvent that starts signalled.</summary>
public static class StringLockerContainer
{
    static readonly ConcurrentDictionary<string, AutoResetEvent> Lockers = new();

    public static AutoResetEvent GetLocker(string key) => Lockers.GetOrAdd(key ?? string.Empty, _ => new AutoResetEvent(true));
}

/// <summary>The main window's look, for the view models that follow it.</summary>


/// <summary>The app's shared media player.</summary>


public static partial class GlobalApp
{
    /// <summary>Keeps the main window above the others, or lets it go.</summary>
    public static void SetAlwaysOnTop(bool onTop)
    {
        if (Window?.AppWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter presenter)
            presenter.IsAlwaysOnTop = onTop;
    }
}

public partial interface IAppSettings
{
    /// <summary>The address and port the debug server listens on (port 0: any free port, see DebugTcpServer.Port).</summary>
    string DebugServerAddress { get; set; }

    int DebugServerPort { get; set; }
}

public partial class AppSettings
{
    public string DebugServerAddress { get => _store.Get(nameof(DebugServerAddress), "127.0.0.1"); set => _store.Set(nameof(DebugServerAddress), value); }

    public int DebugServerPort { get => _store.Get(nameof(DebugServerPort), 0); set => _store.Set(nameof(DebugServerPort), value); }
}

/// <summary>The app's debug server: each line a client sends is raised as a message, and events are sent to
/// every client as lines. It listens on the address the settings name (loopback by default).</summary>
public partial class DebugTcpServer
{
    readonly TcpListener _listener;
    readonly ConcurrentDictionary<TcpClient, StreamWriter> _clients = new();

    public static DebugTcpServer Instance { get; private set; }

    static Action<string> _onMessageReceived;

    /// <summary>A line from a client. The same handler added twice is called once.</summary>
    public static event Action<string> OnMessageReceived
    {
        add { if (_onMessageReceived?.GetInvocationList().Contains(value) != true) _onMessageReceived += value; }
        remove { _onMessageReceived -= value; }
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    DebugTcpServer(IPAddress address, int port)
    {
        _listener = new TcpListener(address, port);
    }

    static readonly object StartLock = new();

    /// <summary>Starts the one server, once.</summary>
    public static void StartGlobal()
    {
        lock (StartLock)
        {
            if (Instance != null) return;
            var settings = IOC.Container.GetInstance<IAppSettings>();
            var server = new DebugTcpServer(IPAddress.Parse(settings.DebugServerAddress), settings.DebugServerPort);
            server._listener.Start();
            Instance = server;
            XamarinExtension.WriteMessage($"Debug server on {server._listener.LocalEndpoint}");
            _ = server.AcceptAsync();
        }
    }

    /// <summary>Stops the server, lets its clients go and forgets its handlers.</summary>
    public static void StopGlobal()
    {
        lock (StartLock)
        {
            Instance?._listener.Stop();
            foreach (var client in Instance?._clients.Keys ?? Enumerable.Empty<TcpClient>()) client.Close();
            Instance = null;
            _onMessageReceived = null;
        }
    }

    async Task AcceptAsync()
    {
        try
        {
            while (true)
                _ = ReadAsync(await _listener.AcceptTcpClientAsync());
        }
        catch (Exception e) when (e is SocketException or ObjectDisposedException) { }
    }

    async Task ReadAsync(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            _clients[client] = new StreamWriter(stream) { AutoFlush = true };
            using var reader = new StreamReader(stream);
            try
            {
                while (await reader.ReadLineAsync() is { } line)
                    _onMessageReceived?.Invoke(line);
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException) { }
            finally { _clients.TryRemove(client, out _); }
        }
    }

    /// <summary>Sends the event, one line, to every connected client.</summary>
    public void BroadcastEvent(string message)
    {
        foreach (var (client, writer) in _clients)
        {
            try
            {
                lock (writer) writer.WriteLine(message);
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException) { _clients.TryRemove(client, out _); }
        }
    }
}

/// <summary>The app's package identity (an unpackaged start has none).</summary>
public static partial class AppInfo
{
    public static string PackageFamilyName
    {
        get
        {
            try { return Windows.ApplicationModel.Package.Current.Id.FamilyName; }
            catch (Exception e) when (e is InvalidOperationException or System.Runtime.InteropServices.COMException) { return "(unpackaged)"; }
        }
    }
}

public partial interface IAppSettings
{
    /// <summary>The personal web server's folder, address and port.</summary>
    string PersonalWebServerRoot { get; set; }

    string PersonalWebServerAddress { get; set; }

    string PersonalWebServerPort { get; set; }
}

public partial class AppSettings
{
    public string PersonalWebServerRoot { get => _store.Get<string>(nameof(PersonalWebServerRoot)); set => _store.Set(nameof(PersonalWebServerRoot), value); }

    public string PersonalWebServerAddress { get => _store.Get(nameof(PersonalWebServerAddress), "127.0.0.1"); set => _store.Set(nameof(PersonalWebServerAddress), value); }

    public string PersonalWebServerPort { get => _store.Get(nameof(PersonalWebServerPort), "8080"); set => _store.Set(nameof(PersonalWebServerPort), value); }
}

public partial interface IAppSettings
{
    /// <summary>The DNS server's address and port, and its upstream servers (empty: the system's).</summary>
    string PersonalDNSServerAddress { get; set; }

    string PersonalDNSServerPort { get; set; }

    string PersonalDNSServerUpstream { get; set; }
}

public partial class AppSettings
{
    public string PersonalDNSServerAddress { get => _store.Get(nameof(PersonalDNSServerAddress), "0.0.0.0"); set => _store.Set(nameof(PersonalDNSServerAddress), value); }

    public string PersonalDNSServerPort { get => _store.Get(nameof(PersonalDNSServerPort), "5353"); set => _store.Set(nameof(PersonalDNSServerPort), value); }

    public string PersonalDNSServerUpstream { get => _store.Get<string>(nameof(PersonalDNSServerUpstream)); set => _store.Set(nameof(PersonalDNSServerUpstream), value); }
}

/// <summary>The agent's debug log: tagged lines to the trace log.</summary>
public static partial class SxDebugLog
{
    public static void Log(string tag, string message) => XamarinExtension.WriteMessage($"[{tag}] {message}");
}

/// <summary>A saved agent session, as ResumeSessionDialog lists it.</summary>
public class SessionPreviewItem
{
    public string Id { get; set; }
    public string DisplayName { get; set; }
    public string FirstMessage { get; set; }
    public string TimestampText { get; set; }
    public string MessageCountText { get; set; }
    public string Model { get; set; }
    public long Timestamp { get; set; }
}

public partial class App
{
    /// <summary>The main window (pickers need its handle).</summary>
    public static Window MainWindow => GlobalApp.Window;
}

/// <summary>The app-wide channel to the WebView2 page on show: PostMessageCallback sends it a message.</summary>
public partial interface IWebView2Hub
{
    Action<string> PostMessageCallback { get; set; }
}

public partial class WebView2Hub : IWebView2Hub
{
    public Action<string> PostMessageCallback { get; set; }
}

/// <summary>A folder of the user's workspace group; the default one is opened first.</summary>
public class SingleFolder
{
    public string Path { get; set; }

    public bool IsDefault { get; set; }
}

/// <summary>The user's folder groups, kept in the settings.</summary>
public class FoldGroup
{
    public List<object> Folders { get; } = new();
}

/// <summary>The settings that live on this machine.</summary>
public static class SettingsService
{
    public static LocalSettingsStore LocalSettings { get; } = new();

    public class LocalSettingsStore
    {
        /// <summary>The workspace folders: the notepad's folder (the setting, else Documents\Notepad) is the default.</summary>
        public Task<FoldGroup> GetFoldGroupAsync()
        {
            var path = IOC.Container.GetInstance<IAppSettings>().NotepadWorkspaceFolder
                .IfEmptyUse(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Notepad"));
            var group = new FoldGroup();
            group.Folders.Add(new SingleFolder { Path = path, IsDefault = true });
            return Task.FromResult(group);
        }
    }
}

public partial interface IAppSettings
{
    /// <summary>The notepad's workspace folder and word wrap.</summary>
    string NotepadWorkspaceFolder { get; set; }

    bool NotepadWordWrap { get; set; }
}

public partial class AppSettings
{
    public string NotepadWorkspaceFolder { get => _store.Get<string>(nameof(NotepadWorkspaceFolder)); set => _store.Set(nameof(NotepadWorkspaceFolder), value); }

    public bool NotepadWordWrap { get => _store.Get(nameof(NotepadWordWrap), true); set => _store.Set(nameof(NotepadWordWrap), value); }
}

public partial interface IAppSettings
{
    /// <summary>The PowerShell that SoftDeck's Powershell buttons run (Windows PowerShell on Windows, else pwsh).</summary>
    string PowerShellPath { get; set; }
}

public partial class AppSettings
{
    public string PowerShellPath { get => _store.Get(nameof(PowerShellPath), OperatingSystem.IsWindows() ? "powershell" : "pwsh"); set => _store.Set(nameof(PowerShellPath), value); }
}
