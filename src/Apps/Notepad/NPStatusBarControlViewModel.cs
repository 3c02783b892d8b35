/*
 * Drives the notepad's status bar. A one-second timer samples the network counters and turns their
 * growth into download and upload rates. The notepad view model pushes language and message
 * changes in through StatusChanged, and the commands call back into it to switch the language,
 * toggle word wrap and load a newly picked workspace folder. The view must set LanguageButton
 * before the language menu opens, because the flyout is anchored to it.
 */
using System.Net.NetworkInformation;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml.Controls.Primitives;

namespace WhisperUI;

/// <summary>The notepad's status bar: network speed, the editor's position, language, word wrap, always on top,
/// and the workspace folder (settings).</summary>
[Singleton]
public class NPStatusBarControlViewModel : ViewModelBase
{
    /// <summary>Monaco's language ids the language menu offers, with their names.</summary>
    public static readonly Dictionary<string, string> Languages = new()
    {
        ["plaintext"] = "Plain Text", ["markdown"] = "Markdown", ["json"] = "JSON", ["xml"] = "XML", ["yaml"] = "YAML",
        ["html"] = "HTML", ["css"] = "CSS", ["javascript"] = "JavaScript", ["typescript"] = "TypeScript", ["csharp"] = "C#",
        ["python"] = "Python", ["java"] = "Java", ["cpp"] = "C++", ["sql"] = "SQL", ["powershell"] = "PowerShell", ["shell"] = "Shell",
    };

    readonly IAppSettings _settings;
    readonly NotepadPageViewModel _notepad;
    readonly Timer _timer;
    /// <summary>
    /// The value -1 means no sample has been taken yet, so the first timer tick only records a
    /// baseline.
    /// </summary>
    long _received = -1, _sent;
    string _connectionDownload, _connectionUpload, _message, _currentLanguage = "plaintext";
    bool _alwaysOnTop;

    public NPStatusBarControlViewModel(IAppSettings settings, NotepadPageViewModel notepad)
    {
        _settings = settings;
        _notepad = notepad;
        UseLocalDispather = true;
        // The notepad reports the language and the status text together, and both replace what the
        // bar shows.
        notepad.StatusChanged += (language, message) =>
        {
            CurrentLanguage = language;
            Message = message;
        };
        WordWrapCommand = new SimpleCommand(_ =>
        {
            // NotepadWordWrap only reads the setting, so its change is raised by hand before the
            // new value is passed to the editor.
            _settings.NotepadWordWrap = !_settings.NotepadWordWrap;
            RaisePropertyChanged(nameof(NotepadWordWrap));
            _notepad.SetWordWrap(NotepadWordWrap);
        });
        LanguageCommand = new SimpleCommand(_ =>
        {
            var menu = new MenuFlyout();
            // A new flyout is built each time the menu opens. Each item's handler captures its own
            // id from the loop.
            foreach (var (id, name) in Languages)
            {
                var item = new MenuFlyoutItem { Text = name };
                item.Click += (s, e) => SelectLanguage(id);
                menu.Items.Add(item);
            }
            menu.ShowAt(LanguageButton, new FlyoutShowOptions { Placement = FlyoutPlacementMode.Top });
        });
        StatusCommand = new SimpleCommand(_ => Message = _notepad.DocumentPath == null ? "No workspace folder" : $"Saved in {_notepad.DocumentPath}");
        SettingsCommand = new SimpleCommand(async _ =>
        {
            var folder = await GlobalApp.PickFolderPathAsync();
            // A null path means the picker was cancelled, and the setting stays unchanged.
            if (folder == null) return;
            _settings.NotepadWorkspaceFolder = folder;
            await LoadWorkspace(new SingleFolder { Path = folder, IsDefault = true });
        });
        // Fires at once and then every second. Each sample is handed to IOC.RunAtUI, so the bound
        // rate properties change from there.
        _timer = new Timer(_ => IOC.RunAtUI(UpdateConnection), null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
    }

    public Func<XamlRoot> GetXamlRootCallback { get; set; }

    public Button LanguageButton { get; set; }

    public SimpleCommand StatusCommand { get; }
    public SimpleCommand LanguageCommand { get; }
    public SimpleCommand WordWrapCommand { get; }
    public SimpleCommand SettingsCommand { get; }

    public string ConnectionDownload { get => _connectionDownload; set => Set(ref _connectionDownload, value); }
    public string ConnectionUpload { get => _connectionUpload; set => Set(ref _connectionUpload, value); }
    public string Message { get => _message; set => Set(ref _message, value); }
    public string CurrentLanguage { get => _currentLanguage; set => Set(ref _currentLanguage, value); }
    public bool NotepadWordWrap => _settings.NotepadWordWrap;

    public bool AlwaysOnTop
    {
        get => _alwaysOnTop;
        set
        {
            // Calls into the window only when Set returns true for the new value.
            if (Set(ref _alwaysOnTop, value)) GlobalApp.SetAlwaysOnTop(value);
        }
    }

    public void SelectLanguage(string id)
    {
        CurrentLanguage = id;
        _notepad.SetLanguage(id);
    }

    public async Task LoadWorkspace(SingleFolder folder)
    {
        await _notepad.LoadWorkspace(folder);
        Message = $"Workspace: {folder.Path}";
    }

    /// <summary>The bytes per second received and sent by the network adapters that are up, since the last call.</summary>
    public void UpdateConnection()
    {
        var stats = NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .Select(n => n.GetIPStatistics()).ToList();
        long received = stats.Sum(s => s.BytesReceived), sent = stats.Sum(s => s.BytesSent);
        // A rate is the growth since the previous tick. With ticks a second apart, totals of
        // 10,000,000 and then 10,500,000 bytes show 500,000 bytes per second, formatted. Math.Max
        // stops a drop in the totals, for example when an adapter goes down, from showing as a
        // negative rate.
        if (_received >= 0)
        {
            ConnectionDownload = $"{DiskFolderItem.FormatBytes(Math.Max(0, received - _received))}/s";
            ConnectionUpload = $"{DiskFolderItem.FormatBytes(Math.Max(0, sent - _sent))}/s";
        }
        (_received, _sent) = (received, sent);
    }
}
