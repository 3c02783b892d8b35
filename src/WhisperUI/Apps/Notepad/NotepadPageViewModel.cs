using dalnefen.Toolkit14;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;

namespace WhisperUI;

/// <summary>The notepad: Monaco (Assets/Notepad, shipped with the app) in a WebView2 that the view model keeps
/// across navigations; the text is kept in the workspace folder's notepad.txt, saved as it changes.</summary>
[Singleton]
public class NotepadPageViewModel : ViewModelBase
{
    public const string HostName = "notepad.whisperui";
    public const string DocumentName = "notepad.txt";

    readonly ICustomEvent _customEvent;
    readonly IAppSettings _settings;

    public NotepadPageViewModel(ICustomEvent customEvent, IWebView2Hub webView2Hub, IAppSettings settings)
    {
        _customEvent = customEvent;
        _settings = settings;
        WebView2Hub = webView2Hub;
        UseLocalDispather = true;
        WebView2Hub.PostMessageCallback = text =>
        {
            PostToEditor(new { type = "setText", text });
            Save(text);
        };
    }

    public IWebView2Hub WebView2Hub { get; }

    public WebView2 WebView2 { get; private set; }

    /// <summary>Set by the page that shows the WebView2: takes it out of that page before another shows it.</summary>
    public Action Callback { get; set; }

    /// <summary>Sends a message (serialized to JSON) to the editor page.</summary>
    public Action<string> PostJson { get; set; }

    public string WorkspaceFolder { get; private set; }

    public string DocumentPath => WorkspaceFolder == null ? null : Path.Combine(WorkspaceFolder, DocumentName);

    /// <summary>The editor's language, cursor and size, for the status bar.</summary>
    public event Action<string, string> StatusChanged;

    public override async Task LoadAsync()
    {
        if (WebView2 != null) return;
        using var busy = MakeBusy();
        using var op = _customEvent.StartOp("NotepadPageViewModel_LoadAsync");
        WebView2 = new WebView2();
        await WebView2.EnsureCoreWebView2Async();
        var core = WebView2.CoreWebView2;
        core.SetVirtualHostNameToFolderMapping(HostName, Path.Combine(AppContext.BaseDirectory, "Assets", "Notepad"), CoreWebView2HostResourceAccessKind.Allow);
        core.WebMessageReceived += (s, e) => OnEditorMessage(e.WebMessageAsJson);
        PostJson = json => IOC.RunAtUI(() => WebView2?.CoreWebView2?.PostWebMessageAsJson(json));
        core.Navigate($"https://{HostName}/index.html");
    }

    void PostToEditor(object message) => PostJson?.Invoke(message.ToJSONString());

    /// <summary>Opens a workspace folder: its notepad.txt goes into the editor.</summary>
    public Task LoadWorkspace(SingleFolder folder)
    {
        WorkspaceFolder = folder.Path;
        Directory.CreateDirectory(WorkspaceFolder);
        PostToEditor(new { type = "setText", text = File.Exists(DocumentPath) ? File.ReadAllText(DocumentPath) : "" });
        return Task.CompletedTask;
    }

    public void SetLanguage(string language) => PostToEditor(new { type = "language", language });

    public void SetWordWrap(bool on) => PostToEditor(new { type = "wordWrap", on });

    void Save(string text)
    {
        if (DocumentPath != null) File.WriteAllText(DocumentPath, text ?? "");
    }

    /// <summary>A message of the editor page (JSON): ready, status or changed.</summary>
    public void OnEditorMessage(string json)
    {
        var message = json.TryFromJObject();
        switch (message?.GetStringValue("type"))
        {
            case "ready":
                PostToEditor(new { type = "wordWrap", on = _settings.NotepadWordWrap });
                if (DocumentPath != null && File.Exists(DocumentPath)) PostToEditor(new { type = "setText", text = File.ReadAllText(DocumentPath) });
                break;
            case "status":
                StatusChanged?.Invoke(message.GetStringValue("language"),
                    $"Ln {message.GetStringValue("line")}, Col {message.GetStringValue("column")}   {message.GetStringValue("length")} characters");
                break;
            case "changed":
                Save(message.GetStringValue("text"));
                break;
        }
    }
}
