using dalnefen.Toolkit14;

namespace WhisperUI.Apps.WhisperUI;

/// <summary>Installs the app's local server (the streaming-Whisper server at AppHost) as a Windows service with nssm,
/// or removes it. nssm is a Windows program, found at IAppSettings.NssmPath (or on PATH).</summary>
public class NssmControlViewModel : ViewModelBase
{
    public const string ServiceName = "WhisperUIServer";
    readonly ICustomEvent customEvent;

    public Func<XamlRoot> GetXamlRootCallback;

    public SimpleCommand ToggleInstallCommand { get; }

    public NssmControlViewModel(ICustomEvent customEvent, IAppSettings appSettings)
    {
        this.customEvent = customEvent;
        NssmExecutable = appSettings.NssmPath.IfEmptyUse("nssm");
        ToggleInstallCommand = new SimpleCommand(async _ => await ToggleInstallAsync());
    }

    /// <summary>The nssm program.</summary>
    public string NssmExecutable { get; set; }

    public string AppHost => global::WhisperUI.HttpStartServers.StreamWhisperHttpStartServerMini.Instance?.Url;

    bool _installed;
    public bool Installed { get => _installed; set => Set(ref _installed, value); }

    /// <summary>Asks nssm whether the service exists.</summary>
    public override async Task LoadAsync()
    {
        using var _ = MakeBusy();
        Installed = await NssmAsync("status", ServiceName) == 0;
        RaisePropertyChanged(nameof(AppHost));
    }

    /// <summary>Removes the service when installed, else installs and starts it (this program, in this flavour).</summary>
    public async Task ToggleInstallAsync()
    {
        using var _ = MakeBusy();
        using var op = customEvent.StartOp(nameof(NssmControlViewModel) + "_" + nameof(ToggleInstallAsync));
        if (Installed)
        {
            await NssmAsync("stop", ServiceName);
            await NssmAsync("remove", ServiceName, "confirm");
        }
        else
        {
            var flavour = Environment.GetCommandLineArgs().Skip(1).FirstOrDefault() ?? "";
            if (await NssmAsync("install", ServiceName, Environment.ProcessPath, flavour) == 0)
                await NssmAsync("start", ServiceName);
        }
        Installed = await NssmAsync("status", ServiceName) == 0;
    }

    async Task<int> NssmAsync(params string[] args) => (await CLIToolBox.RunAsync(NssmExecutable, args, line => SxDebugLog.Log("nssm", line))).ExitCode;
}
