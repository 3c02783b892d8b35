/*
 * Converts one dropped file for the Studio flavours and holds its state for a list row.
 * ConvertAsync picks the target extension, finds a free name, records the source format and size,
 * and then either re-encodes the image as JPEG with ImageMagick or runs ffmpeg for AAC or HEVC. On
 * success it fills the target format and size and sets NewPath; on failure it deletes any partial
 * output and keeps the error in Log. The commands open the result or the log, delete the result,
 * or cancel a running conversion.
 */
using dalnefen.Toolkit14;
using ImageMagick;

namespace WhisperUI;

/// <summary>What a Studio flavour turns a file into.</summary>
public enum StudioConversion { Jpeg, Aac, Hevc }

/// <summary>A dropped file of the Studio flavours and its conversion.</summary>
public class HeicFileItem : ViewModelBase
{
    public HeicFileItem()
    {
        // Opens the converted file, not the source.
        PlayCommand = new SimpleCommand(async _ => await GlobalApp.OpenFileAsync(NewPath));
        LogCommand = new SimpleCommand(async _ =>
        {
            // The log goes to a new temporary .txt file so the system viewer can open it.
            var file = "txt".GetTmpFileWithExtension();
            File.WriteAllText(file, Log ?? "");
            await GlobalApp.OpenFileAsync(file);
        });
        DeleteCommand = new SimpleCommand(_ => Delete());
        // Does nothing when no cancellation source was given to the item.
        CancelCommand = new SimpleCommand(_ => CancellationToken?.Cancel());
    }

    public string Path { get; set; }

    /// <summary>The dropped folder this file came from, if any.</summary>
    public string Folder { get; set; }

    public CancellationTokenSource CancellationToken { get; set; }

    public SimpleCommand PlayCommand { get; }
    public SimpleCommand LogCommand { get; }
    public SimpleCommand DeleteCommand { get; }
    public SimpleCommand CancelCommand { get; }

    public bool IsHeicStudioApp => AppGlobalSettings.IsHeicStudioApp || AppGlobalSettings.IsImageConversionStudioApp;

    /// <summary>The ffmpeg flavours, which keep a log.</summary>
    public bool IsConversionStudioApp => AppGlobalSettings.IsAacStudioApp || AppGlobalSettings.IsHevcStudioApp;

    string _newPath;
    /// <summary>
    /// HasFile depends on NewPath, so it is re-announced whenever NewPath is set.
    /// </summary>
    public string NewPath { get => _newPath; set { Set(ref _newPath, value); RaisePropertyChanged(nameof(HasFile)); } }

    /// <summary>
    /// Checks the disk on every read, so a result deleted elsewhere shows as missing only after the
    /// next change is announced.
    /// </summary>
    public bool HasFile => NewPath != null && File.Exists(NewPath);

    double _progressValue;
    public double ProgressValue { get => _progressValue; set => Set(ref _progressValue, value); }

    string _fromSize, _toSize, _fromFormat, _toFormat;
    public string FromSize { get => _fromSize; set => Set(ref _fromSize, value); }
    public string ToSize { get => _toSize; set => Set(ref _toSize, value); }
    public string FromFormat { get => _fromFormat; set => Set(ref _fromFormat, value); }
    public string ToFormat { get => _toFormat; set => Set(ref _toFormat, value); }

    public string Log { get; private set; }

    /// <summary>Converts the file into the folder (null: beside it); on failure the reason is in Log and NewPath stays null.</summary>
    public async Task ConvertAsync(StudioConversion conversion, string outputFolder)
    {
        using var _ = MakeBusy();
        // Every conversion other than AAC and HEVC produces a JPEG.
        var extension = conversion switch { StudioConversion.Aac => ".m4a", StudioConversion.Hevc => ".mp4", _ => ".jpg" };
        // For example, "clip.mov" converted to AAC in its own folder becomes "clip.m4a", or "clip
        // (1).m4a" if that name is taken.
        var target = FreePath(System.IO.Path.Combine(outputFolder ?? System.IO.Path.GetDirectoryName(Path),
            System.IO.Path.GetFileNameWithoutExtension(Path) + extension));
        FromFormat = System.IO.Path.GetExtension(Path).TrimStart('.').ToUpperInvariant();
        FromSize = new FileInfo(Path).Length.ToFileSizeText();
        // Without a cancellation source, the default token is used, and it is never cancelled.
        var token = CancellationToken?.Token ?? default;
        try
        {
            if (conversion == StudioConversion.Jpeg)
            {
                await Task.Run(() =>
                {
                    using var image = new MagickImage(Path);
                    // Applies the orientation stored in the image, so the JPEG is not shown
                    // rotated.
                    image.AutoOrient();
                    image.Quality = 90;
                    image.Write(target, MagickFormat.Jpeg);
                }, token);
                Log = $"{Path} -> {target}";
            }
            else
            {
                // A file that media info cannot open stops the conversion here; the catch below
                // stores this message in Log.
                var info = await CLIToolBox.OpenMediaInfoFileAsync(Path)
                    ?? throw new InvalidDataException($"{Path}: not a media file");
                // The AAC command drops the video stream and encodes the audio at 192 kbit/s; the
                // HEVC command re-encodes the video with libx265 and the audio as AAC.
                string[] codec = conversion == StudioConversion.Aac
                    ? ["-vn", "-c:a", "aac", "-b:a", "192k"]
                    : ["-c:v", "libx265", "-tag:v", "hvc1", "-c:a", "aac"];
                // The duration lets the runner turn ffmpeg's output into a percentage for
                // ProgressValue; ffmpeg's returned output becomes the log.
                Log = await CLIToolBox.RunFFmpegAsync(["-i", Path, .. codec, target], info.GetDuration(), p => ProgressValue = p, token);
            }
            ProgressValue = 100;
            ToFormat = extension.TrimStart('.').ToUpperInvariant();
            ToSize = new FileInfo(target).Length.ToFileSizeText();
            NewPath = target;
        }
        catch (Exception e)
        {
            // Also covers cancellation, which throws an exception as well. A partial output is
            // removed so no half-written file remains.
            if (File.Exists(target)) File.Delete(target);
            ProgressValue = 0;
            Log = e.Message;
        }
    }

    /// <summary>Deletes the converted file.</summary>
    public void Delete()
    {
        // Only the converted file is deleted. FromFormat and FromSize stay, so the row still
        // describes the source.
        if (HasFile) File.Delete(NewPath);
        NewPath = null;
        ToSize = ToFormat = null;
        ProgressValue = 0;
    }

    static string FreePath(string path)
    {
        var candidate = path;
        // Tries " (1)", " (2)" and so on until a name is free; the check looks only at the files
        // that exist at the time of the call.
        for (var i = 1; File.Exists(candidate); i++)
            candidate = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path),
                $"{System.IO.Path.GetFileNameWithoutExtension(path)} ({i}){System.IO.Path.GetExtension(path)}");
        return candidate;
    }
}
