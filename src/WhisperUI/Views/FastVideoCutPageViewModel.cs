using System.Globalization;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>Lossless cut: the part of a video between In and Out copied with ffmpeg, without re-encoding.</summary>
public class FastVideoCutPageViewModel : ViewModelBase
{
    readonly ICustomEvent customEvent;
    CancellationTokenSource _cts;
    double[] _keyframes = [];

    public FastVideoCutPageViewModel(ICustomEvent customEvent)
    {
        this.customEvent = customEvent;
        OpenFileCommand = new SimpleCommand(async _ => await PickFileAsync());
        SetInCommand = new SimpleCommand(_ => InMs = CurrentPreviewMs);
        SetOutCommand = new SimpleCommand(_ => OutMs = CurrentPreviewMs);
        CutCommand = new SimpleCommand(async _ => await CutAsync());
        CancelCommand = new SimpleCommand(_ => _cts?.Cancel());
    }

    /// <summary>The video to preview.</summary>
    public event Action<string> VideoSourceChanged;

    /// <summary>The preview should show this position (ms).</summary>
    public event Action<double> SeekRequested;

    public SimpleCommand OpenFileCommand { get; }
    public SimpleCommand SetInCommand { get; }
    public SimpleCommand SetOutCommand { get; }
    public SimpleCommand CutCommand { get; }
    public SimpleCommand CancelCommand { get; }

    /// <summary>The preview's position (ms).</summary>
    public double CurrentPreviewMs { get; set; }

    public string InputPath { get; private set; }

    public string InputFileName => Path.GetFileName(InputPath);

    string _mediaInfoText, _statusText, _snapText, _outputPath;
    public string MediaInfoText { get => _mediaInfoText; set => Set(ref _mediaInfoText, value); }
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }
    public string SnapText { get => _snapText; set => Set(ref _snapText, value); }
    public string OutputPath { get => _outputPath; set => Set(ref _outputPath, value); }

    double _durationMs, _inMs, _outMs, _progressPercent;
    public double DurationMsDouble { get => _durationMs; set => Set(ref _durationMs, value); }
    public double ProgressPercent { get => _progressPercent; set => Set(ref _progressPercent, value); }

    public double InMs
    {
        get => _inMs;
        set
        {
            if (!Set(ref _inMs, value)) return;
            var keyframe = _keyframes.LastOrDefault(k => k <= value);
            SnapText = _keyframes.Length > 0 && keyframe != value ? $"Starts at the keyframe {Format(keyframe)}" : "";
            RaiseRange();
            SeekRequested?.Invoke(value);
        }
    }

    public double OutMs
    {
        get => _outMs;
        set
        {
            if (!Set(ref _outMs, value)) return;
            RaiseRange();
            SeekRequested?.Invoke(value);
        }
    }

    public string InTimeText => Format(InMs);
    public string OutTimeText => Format(OutMs);
    public string CutRangeText => $"{Format(InMs)} - {Format(OutMs)} ({Format(Math.Max(0, OutMs - InMs))})";

    bool _isRunning;
    public bool IsRunning
    {
        get => _isRunning;
        set
        {
            Set(ref _isRunning, value);
            foreach (var name in new[] { nameof(IsNotRunning), nameof(CutButtonVisibility), nameof(CancelButtonVisibility), nameof(ProgressVisibility) })
                RaisePropertyChanged(name);
        }
    }

    public bool IsNotRunning => !IsRunning;
    public bool HasFile => InputPath != null;
    public Visibility EditorVisibility => HasFile ? Visibility.Visible : Visibility.Collapsed;
    public Visibility PlaceholderVisibility => HasFile ? Visibility.Collapsed : Visibility.Visible;
    public Visibility CutButtonVisibility => HasFile && !IsRunning ? Visibility.Visible : Visibility.Collapsed;
    public Visibility CancelButtonVisibility => IsRunning ? Visibility.Visible : Visibility.Collapsed;
    public Visibility ProgressVisibility => IsRunning ? Visibility.Visible : Visibility.Collapsed;

    static string Format(double ms) => TimeSpan.FromMilliseconds(ms).ToString(ms >= 3600000 ? @"h\:mm\:ss\.fff" : @"mm\:ss\.fff");

    void RaiseRange()
    {
        RaisePropertyChanged(nameof(InTimeText));
        RaisePropertyChanged(nameof(OutTimeText));
        RaisePropertyChanged(nameof(CutRangeText));
    }

    /// <summary>Opens a video: its description, its keyframes, and the whole of it as the range.</summary>
    public async Task<bool> LoadFileAsync(string path)
    {
        using var _ = MakeBusy();
        var info = await CLIToolBox.OpenMediaInfoFileAsync(path);
        if (info == null || info.GetDuration() <= TimeSpan.Zero)
        {
            StatusText = $"Cannot read {Path.GetFileName(path)}";
            return false;
        }
        var video = info.Json["streams"]?.FirstOrDefault(s => (string)s["codec_type"] == "video");
        MediaInfoText = string.Join(" · ", new[] { video == null ? null : $"{video["width"]}x{video["height"]}", (string)video?["codec_name"],
            Format(info.GetDuration().TotalMilliseconds) }.Where(t => t != null));
        var (_, frames) = await CLIToolBox.RunAsync(NativeResource.FFprobeExecutable,
            ["-v", "error", "-select_streams", "v:0", "-skip_frame", "nokey", "-show_entries", "frame=pts_time", "-of", "csv=p=0", path]);
        _keyframes = frames.Split('\n').Select(l => double.TryParse(l.Trim().TrimEnd(','), NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s * 1000 : double.NaN)
            .Where(k => !double.IsNaN(k)).Order().ToArray();
        InputPath = path;
        DurationMsDouble = info.GetDuration().TotalMilliseconds;
        _inMs = 0;
        OutMs = DurationMsDouble;
        InMs = 0;
        OutputPath = null;
        StatusText = "";
        foreach (var name in new[] { nameof(InputFileName), nameof(HasFile), nameof(EditorVisibility), nameof(PlaceholderVisibility), nameof(CutButtonVisibility) })
            RaisePropertyChanged(name);
        VideoSourceChanged?.Invoke(path);
        return true;
    }

    /// <summary>Copies In..Out of the video, without re-encoding, beside it (or into the save location).</summary>
    public async Task CutAsync()
    {
        if (!HasFile || IsRunning) return;
        if (OutMs <= InMs)
        {
            StatusText = "The end must come after the start";
            return;
        }
        using var op = customEvent.StartOp("FastVideoCutPageViewModel_Cut");
        _cts = new CancellationTokenSource();
        var target = Path.Combine(AppGlobalSettings.SaveLocationPath ?? Path.GetDirectoryName(InputPath),
            $"{Path.GetFileNameWithoutExtension(InputPath)}_{InTimeText.Replace(':', '.')}-{OutTimeText.Replace(':', '.')}{Path.GetExtension(InputPath)}");
        IsRunning = true;
        ProgressPercent = 0;
        StatusText = "Cutting...";
        try
        {
            await CLIToolBox.RunFFmpegAsync(["-ss", Seconds(InMs), "-to", Seconds(OutMs), "-i", InputPath, "-map", "0", "-c", "copy", "-avoid_negative_ts", "make_zero", target],
                TimeSpan.FromMilliseconds(OutMs - InMs), p => ProgressPercent = p, _cts.Token);
            OutputPath = target;
            StatusText = $"Saved {target}";
        }
        catch (Exception e)
        {
            if (File.Exists(target)) File.Delete(target);
            StatusText = e is OperationCanceledException ? "Cancelled" : e.Message.Trim().Split('\n').Last();
        }
        finally
        {
            IsRunning = false;
        }
    }

    static string Seconds(double ms) => (ms / 1000).ToString("0.000", CultureInfo.InvariantCulture);

    async Task PickFileAsync()
    {
        if (await GlobalApp.PickFilePathAsync(".mp4", ".mov", ".mkv", ".m4v", ".avi", ".webm", ".ts") is { } path) await LoadFileAsync(path);
    }
}
