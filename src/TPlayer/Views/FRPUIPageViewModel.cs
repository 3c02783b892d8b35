using System.Diagnostics;
using dalnefen.Toolkit14;

namespace WhisperUI.Apps.Downloader;

/// <summary>The FRPC UI: runs the frp client (frpc, path in AppGlobalSettings.FrpcPath) with the config file typed in;
/// Close stops it. frpc's output goes to the status bar's message.</summary>
public class FRPUIPageViewModel : ViewModelBase
{
    readonly IDownloadManager _messages;
    Process _frpc;

    public FRPUIPageViewModel(IDownloadManager messages)
    {
        _messages = messages;
        DownloadNowCommand = new(async _ => await RunAsync());
        CloseCommand = new(_ =>
        {
            try { if (_frpc is { HasExited: false }) _frpc.Kill(true); } catch (InvalidOperationException) { }
        });
    }

    public Func<XamlRoot> GetXamlRootCallback;

    string _queryText;
    public string QueryText { get => _queryText; set => Set(ref _queryText, value); }

    /// <summary>frpc's output, line by line.</summary>
    public List<string> Output { get; } = new();

    public SimpleCommand DownloadNowCommand { get; }
    public SimpleCommand CloseCommand { get; }

    /// <summary>Runs frpc -c config until it exits or Close stops it; returns its exit code.</summary>
    public async Task<int> RunAsync()
    {
        var config = QueryText?.Trim();
        if (config.IsEmptyItems() || IsBusy) return -1;
        using var _ = MakeBusy();
        var start = new ProcessStartInfo(AppGlobalSettings.FrpcPath) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, CreateNoWindow = true };
        start.ArgumentList.Add("-c");
        start.ArgumentList.Add(config);
        try
        {
            _frpc = Process.Start(start);
            _frpc.ErrorDataReceived += (s, e) => Write(e.Data);
            _frpc.BeginErrorReadLine();
            string line;
            while ((line = await _frpc.StandardOutput.ReadLineAsync()) != null) Write(line);
            await _frpc.WaitForExitAsync();
            return _frpc.ExitCode;
        }
        catch (System.ComponentModel.Win32Exception e)
        {
            Write($"{AppGlobalSettings.FrpcPath}: {e.Message}");
            var root = GetXamlRootCallback?.Invoke();
            if (root != null) await WinUI3Helper.DisplayDialogAsync(root, "frpc", e.Message);
            return -1;
        }
    }

    void Write(string line)
    {
        if (line == null) return;
        lock (Output) Output.Add(line);
        (_messages as DownloadManager)?.Report(line);
    }
}
