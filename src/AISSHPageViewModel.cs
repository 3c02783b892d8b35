/*
 * Connects to a host over SSH with SSH.NET and runs shell commands there for the assistant base
 * class. ConnectCommand toggles on IsConnected: it calls Disconnect when connected and
 * ConnectAsync otherwise. ConnectAsync builds a client from the bound host, port, user name and
 * password, and keeps it in _client only after the connect succeeds; either outcome is reported
 * through Say. RaiseConnection refreshes the derived connection properties after each attempt and
 * each disconnect. RunAsync executes one command on the held client and returns its output
 * followed by its error text.
 */
using dalnefen.Toolkit14;
using Renci.SshNet;

namespace WhisperUI;

/// <summary>Connects to a host over SSH (SSH.NET, user name and password), turns tasks into shell commands with the
/// LLM and runs them there.</summary>
public class AISSHPageViewModel : CommandAssistantViewModel<SSHChatMessage>
{
    /// <summary>
    /// Null before the first successful connect and after Disconnect; a client whose connect failed
    /// is never stored here.
    /// </summary>
    SshClient _client;
    string _sshHost, _sshUsername, _sshPassword, _connectionStatus;
    /// <summary>
    /// Starts at the standard SSH port 22; ConnectAsync truncates it to int, so 22.9 would connect
    /// to 22.
    /// </summary>
    double _sshPort = 22;

    public SimpleCommand ConnectCommand { get; }

    public AISSHPageViewModel(ILLMChatClient chatClient, ICustomEvent customEvent) : base(chatClient, customEvent)
    {
        ConnectCommand = new SimpleCommand(async _ => { if (IsConnected) Disconnect(); else await ConnectAsync(); });
    }

    public string SSHHost { get => _sshHost; set => Set(ref _sshHost, value); }
    public double SSHPort { get => _sshPort; set => Set(ref _sshPort, value); }
    public string SSHUsername { get => _sshUsername; set => Set(ref _sshUsername, value); }
    public string SSHPassword { get => _sshPassword; set => Set(ref _sshPassword, value); }
    public string ConnectionStatus { get => _connectionStatus; set => Set(ref _connectionStatus, value); }

    /// <summary>
    /// The null-conditional plus "== true" makes a missing client read as not connected rather than
    /// throwing.
    /// </summary>
    public bool IsConnected => _client?.IsConnected == true;
    public bool IsNotConnected => !IsConnected;
    public string ConnectButtonText => Extension.Translate(IsConnected ? "SSH_Disconnect" : "SSH_Connect");
    public string ConnectButtonIcon => IsConnected ? "\uE8CD" : "\uE8CE";

    protected override string ShellDescription => "POSIX shell (bash) on a Linux server reached over SSH";

    /// <summary>
    /// Null means ready; otherwise the translated text asks the user to connect first.
    /// </summary>
    protected override string NotReadyReason => IsConnected ? null : Extension.Translate("SSH_ConnectFirst");

    void RaiseConnection()
    {
        // These four are computed from _client, so no setter raises them; without this loop the
        // button text, icon and enabled states would go stale.
        foreach (var name in new[] { nameof(IsConnected), nameof(IsNotConnected), nameof(ConnectButtonText), nameof(ConnectButtonIcon) })
            RaisePropertyChanged(name);
    }

    public async Task ConnectAsync()
    {
        // Returns silently, with no message, when the host or user name counts as empty, so no
        // client is built.
        if (SSHHost.IsEmptyItems() || SSHUsername.IsEmptyItems()) return;
        using var busy = MakeBusy();
        // Host and user name are trimmed, and a null password becomes an empty string.
        var client = new SshClient(SSHHost.Trim(), (int)SSHPort, SSHUsername.Trim(), SSHPassword ?? "");
        try
        {
            // Uses CancellationToken.None, so nothing in this view model can cancel a connect that
            // hangs.
            await client.ConnectAsync(CancellationToken.None);
            _client = client;
            // Built from the untrimmed values, e.g. "admin@server:22".
            ConnectionStatus = $"{SSHUsername}@{SSHHost}:{SSHPort}";
            Say("tool", string.Format(Extension.Translate("SSH_Connected"), ConnectionStatus));
        }
        catch (Exception e)
        {
            // Disposes the client that failed to connect; _client is left as it was.
            client.Dispose();
            Say("tool", e.Message);
        }
        // Runs after both success and failure, so the button follows the real state.
        RaiseConnection();
    }

    public void Disconnect()
    {
        // Disposes before clearing the reference, which ends the session before the client is
        // dropped.
        _client?.Dispose();
        _client = null;
        ConnectionStatus = string.Empty;
        RaiseConnection();
    }

    protected override async Task<string> RunAsync(string command, CancellationToken cancellation)
    {
        using var run = _client.CreateCommand(command);
        await run.ExecuteAsync(cancellation);
        // Standard output comes first and the error text is appended with no separator, e.g.
        // "ok\n" plus "warn\n" gives "ok\nwarn\n".
        return run.Result + run.Error;
    }
}
