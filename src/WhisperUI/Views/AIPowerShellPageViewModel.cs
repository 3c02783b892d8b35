/*
 * Runs a generated command in a PowerShell process started from the configured path with
 * -NoProfile -NonInteractive -Command, and returns what it printed. With RunAsAdmin on Windows,
 * the process is shell-executed with the runas verb, which allows no stream redirection. The
 * command therefore sends its own output to a temporary file, which is read and deleted after
 * exit. Otherwise stdout and stderr are redirected and read. Cancelling kills the process tree and
 * rethrows.
 */
using System.Diagnostics;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>Describe a task, get a PowerShell command, run it (as administrator when asked, on Windows).</summary>
public class AIPowerShellPageViewModel(ILLMChatClient chatClient, ICustomEvent customEvent, IAppSettings appSettings)
    : CommandAssistantViewModel<PowerShellChatMessage>(chatClient, customEvent)
{
    bool _runAsAdmin;

    public bool RunAsAdmin { get => _runAsAdmin; set => Set(ref _runAsAdmin, value); }

    protected override string ShellDescription => $"PowerShell 7 on {(OperatingSystem.IsWindows() ? "Windows" : "Linux")}";

    protected override async Task<string> RunAsync(string command, CancellationToken cancellation)
    {
        var start = new ProcessStartInfo(appSettings.PowerShellPath) { ArgumentList = { "-NoProfile", "-NonInteractive", "-Command" } };
        string outputFile = null;
        if (RunAsAdmin && OperatingSystem.IsWindows())
        {
            // An elevated process cannot hand its output back: it writes it to a file.
            outputFile = Path.GetTempFileName();
            // The command sits inside a script block so that *> catches every PowerShell stream of
            // all of it, errors included.
            start.ArgumentList.Add($"& {{ {command} }} *> '{outputFile}'");
            start.UseShellExecute = true;
            start.Verb = "runas";
        }
        else
        {
            start.ArgumentList.Add(command);
            start.RedirectStandardOutput = start.RedirectStandardError = true;
        }
        using var process = Process.Start(start);
        // Both reads start before the wait, so a child that fills a pipe buffer is not blocked.
        // The result is all of stdout followed by all of stderr, not interleaved.
        var output = outputFile == null ? process.StandardOutput.ReadToEndAsync(cancellation) : Task.FromResult("");
        var errors = outputFile == null ? process.StandardError.ReadToEndAsync(cancellation) : Task.FromResult("");
        try
        {
            await process.WaitForExitAsync(cancellation);
        }
        catch (OperationCanceledException)
        {
            // The true argument also ends any processes the command started.
            process.Kill(true);
            throw;
        }
        if (outputFile != null)
        {
            var text = await File.ReadAllTextAsync(outputFile, cancellation);
            File.Delete(outputFile);
            return text;
        }
        return (await output) + (await errors);
    }
}
