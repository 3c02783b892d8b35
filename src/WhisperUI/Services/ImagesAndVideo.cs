using System.Diagnostics;
using System.Globalization;
using System.Text;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json.Linq;

namespace WhisperUI;

public partial interface IAppSettings
{
    /// <summary>The folder MegaZoom writes the upscaled photos to.</summary>
    string MegaZoomOutputFolderPath { get; set; }
}

public partial class AppSettings
{
    public string MegaZoomOutputFolderPath { get => _store.Get<string>(nameof(MegaZoomOutputFolderPath)); set => _store.Set(nameof(MegaZoomOutputFolderPath), value); }
}

/// <summary>Runs the command-line media tools.</summary>
public static partial class CLIToolBox
{
    /// <summary>Writes the video's frame at the position to an image file; the file's path, or null.</summary>
    public static async Task<string> ExtractVideoFrameAsync(string videoPath, string imagePath, TimeSpan position)
    {
        var (code, _) = await RunAsync(NativeResource.FFmpegExecutable,
            ["-y", "-v", "error", "-ss", Seconds(position), "-i", videoPath, "-frames:v", "1", imagePath]);
        return code == 0 && File.Exists(imagePath) ? imagePath : null;
    }

    /// <summary>Runs ffmpeg with the arguments; reports the progress (0-100) of a media of the given duration.
    /// Returns ffmpeg's log; throws when ffmpeg fails.</summary>
    public static async Task<string> RunFFmpegAsync(IEnumerable<string> arguments, TimeSpan duration, Action<double> progress, CancellationToken token)
    {
        var log = new StringBuilder();
        var (code, _) = await RunAsync(NativeResource.FFmpegExecutable, ["-y", "-hide_banner", .. arguments], line =>
        {
            lock (log) log.AppendLine(line);
            var i = line.IndexOf("time=", StringComparison.Ordinal);
            if (i >= 0 && duration > TimeSpan.Zero && TimeSpan.TryParse(line.Substring(i + 5).Split(' ')[0], CultureInfo.InvariantCulture, out var time))
                progress?.Invoke(Math.Clamp(time / duration * 100, 0, 100));
        }, token);
        lock (log)
        {
            if (code != 0) throw new InvalidOperationException(log.ToString());
            return log.ToString();
        }
    }

    /// <summary>Rebuilds a video (or its part from start to end) with each frame passed through the function as PNG bytes,
    /// keeping its frame rate and sound; reports the share of frames done (0-100).</summary>
    public static async Task ProcessVideoFramesAsync(string input, string output, Func<byte[], Task<byte[]>> frame, TimeSpan? start, TimeSpan? end,
        Action<double> progress, CancellationToken token)
    {
        var frames = Directory.CreateTempSubdirectory("frames").FullName;
        try
        {
            var info = await OpenMediaInfoFileAsync(input) ?? throw new InvalidDataException($"Cannot read {System.IO.Path.GetFileName(input)}");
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
}
