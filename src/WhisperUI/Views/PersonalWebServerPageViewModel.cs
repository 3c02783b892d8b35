using System.Net;
using System.Web;
using dalnefen.Toolkit14;
using Jint;
using Microsoft.UI;

namespace WhisperUI;

/// <summary>Serves a folder over HTTP: static files, and server scripts (*.server.js, run with Jint) whose last
/// value is the answer, a string as HTML or any other value as JSON. "/api/time" runs api/time.server.js.</summary>
[Singleton]
public class PersonalWebServerPageViewModel : ViewModelBase
{
    public const string ScriptSuffix = ".server.js";

    readonly IAppSettings _settings;
    readonly ICustomEvent _customEvent;
    MiniHttpServer _server;
    string _statusMessage;

    public PersonalWebServerPageViewModel(IAppSettings settings, ICustomEvent customEvent)
    {
        _settings = settings;
        _customEvent = customEvent;
        UseLocalDispather = true;
        StartServerCommand = new SimpleCommand(_ => Start());
        StopServerCommand = new SimpleCommand(_ => Stop());
        CreateSampleCommand = new SimpleCommand(_ => CreateSample());
        OpenFolderCommand = new SimpleCommand(async _ =>
        {
            Directory.CreateDirectory(RootFolder);
            await GlobalApp.OpenFileAsync(RootFolder);
        });
        OpenBrowserCommand = new SimpleCommand(async _ =>
        {
            if (_server != null) await GlobalApp.OpenFileAsync(ServerUrl);
        });
    }

    public SimpleCommand StartServerCommand { get; }
    public SimpleCommand StopServerCommand { get; }
    public SimpleCommand CreateSampleCommand { get; }
    public SimpleCommand OpenFolderCommand { get; }
    public SimpleCommand OpenBrowserCommand { get; }

    public string StatusMessage
    {
        get => _statusMessage;
        set
        {
            if (Set(ref _statusMessage, value)) RaisePropertyChanged(nameof(UrlCardVisible));
        }
    }

    public bool UrlCardVisible => StatusMessage.IsNotEmptyItems();

    public string RootFolder
    {
        get => _settings.PersonalWebServerRoot.IfEmptyUse(Path.Combine(SettingsStore.DataFolder, "www"));
        set
        {
            _settings.PersonalWebServerRoot = value;
            RaisePropertyChanged(nameof(RootFolderDisplay));
            RaisePropertyChanged(nameof(ScriptCount));
        }
    }

    public string RootFolderDisplay => $"Root: {RootFolder}";

    public string ScriptCount => $"{(Directory.Exists(RootFolder) ? Directory.GetFiles(RootFolder, "*" + ScriptSuffix, SearchOption.AllDirectories).Length : 0)} server scripts";

    /// <summary>The port from the settings (0: any free port).</summary>
    public string ListenPort
    {
        get => _settings.PersonalWebServerPort.IfEmptyUse("8080");
        set
        {
            _settings.PersonalWebServerPort = value;
            RaisePropertyChanged();
        }
    }

    public string EngineVersion => $"Jint {typeof(Engine).Assembly.GetName().Version}";

    public bool IsRunning => _server != null;
    public bool StartButtonVisible => !IsRunning;
    public bool StopButtonVisible => IsRunning;
    public string ServerUrl => IsRunning ? $"http://{(_settings.PersonalWebServerAddress is "0.0.0.0" ? "localhost" : _settings.PersonalWebServerAddress)}:{_server.Port}/" : string.Empty;
    public string ServerStatusText => IsRunning ? "Running" : "Stopped";
    public Brush ServerStatusColor => new SolidColorBrush(IsRunning ? Colors.SeaGreen : Colors.Gray);

    void RaiseServerState()
    {
        foreach (var name in new[] { nameof(IsRunning), nameof(StartButtonVisible), nameof(StopButtonVisible), nameof(ServerUrl), nameof(ServerStatusText), nameof(ServerStatusColor) })
            RaisePropertyChanged(name);
    }

    public void Start()
    {
        if (_server != null) return;
        try
        {
            Directory.CreateDirectory(RootFolder);
            var server = new MiniHttpServer(IPAddress.Parse(_settings.PersonalWebServerAddress), int.Parse(ListenPort), HandleAsync);
            server.Start();
            _server = server;
            StatusMessage = $"Serving {RootFolder} at {ServerUrl}";
            _customEvent.TrackEvent("PersonalWebServer_Start");
        }
        catch (Exception e) when (e is FormatException or OverflowException or ArgumentException or System.Net.Sockets.SocketException)
        {
            StatusMessage = e.Message;
        }
        RaiseServerState();
    }

    public void Stop()
    {
        _server?.Dispose();
        _server = null;
        StatusMessage = "Stopped";
        RaiseServerState();
    }

    Task<MiniHttpResponse> HandleAsync(MiniHttpRequest request)
    {
        var root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(RootFolder)) + Path.DirectorySeparatorChar;
        var path = Path.GetFullPath(Path.Combine(root, request.Path.TrimStart('/')));
        if (!(path + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.OrdinalIgnoreCase)) return Task.FromResult(MiniHttpResponse.Text("Forbidden", status: 403));
        if (Directory.Exists(path)) path = Path.Combine(path, "index.html");
        var script = path.EndsWith(ScriptSuffix, StringComparison.OrdinalIgnoreCase) ? path : path + ScriptSuffix;
        if (File.Exists(script)) return Task.FromResult(RunScript(script, request));
        return Task.FromResult(File.Exists(path) ? MiniHttpResponse.File(path) : MiniHttpResponse.NotFound());
    }

    static MiniHttpResponse RunScript(string script, MiniHttpRequest request)
    {
        var query = HttpUtility.ParseQueryString(request.Query);
        var engine = new Engine(options => options.TimeoutInterval(TimeSpan.FromSeconds(5)));
        engine.SetValue("request", new
        {
            method = request.Method,
            path = request.Path,
            query = query.AllKeys.Where(k => k != null).ToDictionary(k => k, k => query[k]),
            headers = request.Headers,
            body = request.Body,
        });
        var result = engine.Evaluate(File.ReadAllText(script));
        if (result.IsString()) return MiniHttpResponse.Text(result.AsString());
        var json = engine.Evaluate("JSON.stringify").Call(result);
        return MiniHttpResponse.Text(json.IsUndefined() ? "" : json.AsString(), "application/json");
    }

    /// <summary>Writes a small site (a page, a style sheet and a server script) into the root folder.</summary>
    public void CreateSample()
    {
        Directory.CreateDirectory(Path.Combine(RootFolder, "api"));
        File.WriteAllText(Path.Combine(RootFolder, "index.html"), """
            <!DOCTYPE html>
            <html>
            <head><meta charset="utf-8"><title>Personal Web Server</title><link rel="stylesheet" href="style.css"></head>
            <body>
              <h1>It works</h1>
              <p>Server time: <span id="time">...</span></p>
              <script>
                fetch('api/time?name=visitor').then(r => r.json()).then(j => document.getElementById('time').textContent = j.now + ' (hello ' + j.name + ')');
              </script>
            </body>
            </html>
            """);
        File.WriteAllText(Path.Combine(RootFolder, "style.css"), "body { font-family: 'Segoe UI', sans-serif; margin: 3em; }\n");
        File.WriteAllText(Path.Combine(RootFolder, "api", "time" + ScriptSuffix), """
            // Runs on the server for /api/time: the last value is the answer (an object is sent as JSON).
            ({ now: new Date().toISOString(), name: request.query.name || 'nobody', method: request.method })
            """);
        StatusMessage = $"Sample site written to {RootFolder}";
        RaisePropertyChanged(nameof(ScriptCount));
    }
}
