using System.Diagnostics;
using System.Globalization;
using System.Text;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json.Linq;

namespace WhisperUI;

public partial interface IAppSettings
{
    /// <summary>The ffmpeg program (a path, or a name found on PATH).</summary>
    string FFmpegPath { get; set; }

    /// <summary>The ffprobe program (a path, or a name found on PATH).</summary>
    string FFprobePath { get; set; }

    /// <summary>The folder MegaZoom writes the upscaled photos to.</summary>
    string MegaZoomOutputFolderPath { get; set; }
}

public partial class AppSettings
{
    public string FFmpegPath { get => _store.Get(nameof(FFmpegPath), "ffmpeg"); set => _store.Set(nameof(FFmpegPath), value); }

    public string FFprobePath { get => _store.Get(nameof(FFprobePath), "ffprobe"); set => _store.Set(nameof(FFprobePath), value); }

    public string MegaZoomOutputFolderPath { get => _store.Get<string>(nameof(MegaZoomOutputFolderPath)); set => _store.Set(nameof(MegaZoomOutputFolderPath), value); }
}

/// <summary>Starts the app's local server (the core's service).</summary>
public partial interface IHttpStartServer
{
    Task StartServerAsync();
}

/// <summary>The outside command-line tools: ffmpeg and ffprobe, found through the settings.</summary>
public static partial class CLIToolBox
{
    static IAppSettings Settings => IOC.Container.GetInstance<IAppSettings>();

    /// <summary>ffprobe's description of a media file (format and streams), or null when it cannot be read.</summary>
    public static async Task<MediaInfoFile> OpenMediaInfoFileAsync(string path, CancellationToken token = default)
    {
        var (code, output, _) = await RunAsync(Settings.FFprobePath,
            ["-v", "error", "-print_format", "json", "-show_format", "-show_streams", path], token);
        return code == 0 ? new MediaInfoFile(path, JObject.Parse(output)) : null;
    }

    /// <summary>Writes the video's frame at the position to an image file; the file's path, or null.</summary>
    public static async Task<string> ExtractVideoFrameAsync(string videoPath, string imagePath, TimeSpan position)
    {
        var (code, _, _) = await RunAsync(Settings.FFmpegPath,
            ["-y", "-v", "error", "-ss", position.TotalSeconds.ToString("0.###", CultureInfo.InvariantCulture),
             "-i", videoPath, "-frames:v", "1", imagePath], default);
        return code == 0 && File.Exists(imagePath) ? imagePath : null;
    }

    /// <summary>Runs ffmpeg with the arguments; reports the progress (0-100) of a media of the given duration.
    /// Returns ffmpeg's log; throws when ffmpeg fails.</summary>
    public static async Task<string> RunFFmpegAsync(IEnumerable<string> arguments, TimeSpan duration, Action<double> progress, CancellationToken token)
    {
        var (code, _, log) = await RunAsync(Settings.FFmpegPath, ["-y", "-hide_banner", .. arguments], token, line =>
        {
            var i = line.IndexOf("time=", StringComparison.Ordinal);
            if (i >= 0 && duration > TimeSpan.Zero && TimeSpan.TryParse(line.Substring(i + 5).Split(' ')[0], CultureInfo.InvariantCulture, out var time))
                progress?.Invoke(Math.Clamp(time / duration * 100, 0, 100));
        });
        if (code != 0) throw new InvalidOperationException(log);
        return log;
    }

    /// <summary>Rebuilds a video (or its part from start to end) with each frame passed through the function as PNG bytes,
    /// keeping its frame rate and sound; reports the share of frames done (0-100).</summary>
    public static async Task ProcessVideoFramesAsync(string input, string output, Func<byte[], Task<byte[]>> frame, TimeSpan? start, TimeSpan? end,
        Action<double> progress, CancellationToken token)
    {
        var frames = Directory.CreateTempSubdirectory("frames").FullName;
        try
        {
            var info = await OpenMediaInfoFileAsync(input, token) ?? throw new InvalidDataException($"Cannot read {System.IO.Path.GetFileName(input)}");
            var rate = (string)info.Json["streams"].First(s => (string)s["codec_type"] == "video")["r_frame_rate"];
            string[] range = [.. start is { } s ? ["-ss", Seconds(s)] : Array.Empty<string>(), .. end is { } e ? ["-to", Seconds(e)] : Array.Empty<string>()];
            await RunFFmpegAsync([.. range, "-i", input, "-vsync", "0", System.IO.Path.Combine(frames, "%06d.png")], TimeSpan.Zero, null, token);
            var files = Directory.GetFiles(frames, "*.png").Order().ToList();
            for (var i = 0; i < files.Count; i++)
            {
                await File.WriteAllBytesAsync(files[i], await frame(await File.ReadAllBytesAsync(files[i], token)), token);
                progress?.Invoke((i + 1) * 100.0 / files.Count);
            }
            await RunFFmpegAsync(["-framerate", rate, "-i", System.IO.Path.Combine(frames, "%06d.png"), .. range, "-i", input, "-map", "0:v", "-map", "1:a?",
                "-c:v", "libx264", "-pix_fmt", "yuv420p", "-vf", "pad=ceil(iw/2)*2:ceil(ih/2)*2", "-c:a", "aac", "-shortest", output], TimeSpan.Zero, null, token);
        }
        finally
        {
            Directory.Delete(frames, true);
        }
    }

    static string Seconds(TimeSpan time) => time.TotalSeconds.ToString("0.###", CultureInfo.InvariantCulture);

    /// <summary>Runs a program; its exit code, output and error output. Cancelling the token kills it.</summary>
    public static async Task<(int ExitCode, string Output, string Error)> RunAsync(string program, IEnumerable<string> arguments,
        CancellationToken token, Action<string> onErrorLine = null)
    {
        var info = new ProcessStartInfo(program) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, CreateNoWindow = true };
        foreach (var argument in arguments) info.ArgumentList.Add(argument);
        using var process = Process.Start(info);
        var error = new StringBuilder();
        process.ErrorDataReceived += (_, e) =>
        {
            if (e.Data == null) return;
            lock (error) error.AppendLine(e.Data);
            onErrorLine?.Invoke(e.Data);
        };
        process.BeginErrorReadLine();
        var output = process.StandardOutput.ReadToEndAsync(CancellationToken.None);
        try
        {
            await process.WaitForExitAsync(token);
        }
        catch (OperationCanceledException)
        {
            process.Kill(true);
            throw;
        }
        process.WaitForExit();
        var text = await output;
        lock (error) return (process.ExitCode, text, error.ToString());
    }
}

/// <summary>A media file as ffprobe describes it.</summary>
public class MediaInfoFile(string path, JObject json)
{
    public string Path { get; } = path;

    public JObject Json { get; } = json;

    public TimeSpan GetDuration() =>
        double.TryParse((string)Json["format"]?["duration"], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) ? TimeSpan.FromSeconds(seconds) : TimeSpan.Zero;
}

public static partial class ViewManagementService
{
    /// <summary>The first descendant of the type in the visual tree, or null.</summary>
    public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T found) return found;
            if (FindVisualChild<T>(child) is T deeper) return deeper;
        }
        return null;
    }
}
