using dalnefen.Toolkit14;
using ParallaxGalleryControl;
using Windows.ApplicationModel.DataTransfer;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.Storage;

namespace WhisperUI;

/// <summary>Raises a video's frame rate by motion interpolation (ffmpeg's minterpolate); the original and the result
/// play side by side.</summary>
public class AIVideoFrameRateEnhancherPageViewModel : ViewModelBase
{
    static readonly string[] Modes = ["mi_mode=blend", "mi_mode=mci", "mi_mode=mci:mc_mode=aobmc:me_mode=bidir:vsbmc=1"];

    readonly ICustomEvent customEvent;
    CancellationTokenSource _cts;

    public AIVideoFrameRateEnhancherPageViewModel(ICustomEvent customEvent)
    {
        this.customEvent = customEvent;
        PropertyChanged += (a, b) =>
        {
            if (b.PropertyName == nameof(IsBusy)) RaisePropertyChanged(nameof(CanEnhance));
        };
        BrowseVideoCommand = new SimpleCommand(async _ => await BrowseVideoAsync());
        EnhanceCommand = new SimpleCommand(async _ => await EnhanceAsync());
        CancelCommand = new SimpleCommand(_ => _cts?.Cancel());
        SaveVideoCommand = new SimpleCommand(async _ => await SaveVideoAsync());
        CopyVideoCommand = new SimpleCommand(async _ => await CopyVideoAsync());
        ResetCommand = new SimpleCommand(_ => Reset());
    }

    public Func<XamlRoot> GetXamlRootCallback { get; set; }

    public IRelativeProgressBar RelativeProgress { get; set; }

    /// <summary>Hands a player to the page: the original's (true) or the result's (false).</summary>
    public Action<MediaPlayer, bool> SetMediaPlayerCallback { get; set; }

    public SimpleCommand BrowseVideoCommand { get; }
    public SimpleCommand EnhanceCommand { get; }
    public SimpleCommand CancelCommand { get; }
    public SimpleCommand SaveVideoCommand { get; }
    public SimpleCommand CopyVideoCommand { get; }
    public SimpleCommand ResetCommand { get; }

    public string[] Qualities { get; } = ["Fast", "Balanced", "Best"];

    public int[] FramesPerSecond { get; } = [30, 60, 120];

    int _selectedQualityIndex = 1, _selectedFPSIndex = 1;
    public int SelectedQualityIndex { get => _selectedQualityIndex; set => Set(ref _selectedQualityIndex, value); }
    public int SelectedFPSIndex { get => _selectedFPSIndex; set => Set(ref _selectedFPSIndex, value); }

    string _videoPath, _enhancedVideoPath, _statusText;
    public string VideoPath { get => _videoPath; set { Set(ref _videoPath, value); RaisePropertyChanged(nameof(HasOriginalVideo)); RaisePropertyChanged(nameof(CanEnhance)); } }
    public string EnhancedVideoPath { get => _enhancedVideoPath; set { Set(ref _enhancedVideoPath, value); RaisePropertyChanged(nameof(HasEnhancedVideo)); } }
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }

    public bool HasOriginalVideo => VideoPath != null;
    public bool HasEnhancedVideo => EnhancedVideoPath != null;
    public bool CanEnhance => HasOriginalVideo && !IsBusy;

    public void SetVideo(string path)
    {
        VideoPath = path;
        EnhancedVideoPath = null;
        StatusText = Path.GetFileName(path);
        Play(path, true);
    }

    void Play(string path, bool isOriginal)
    {
        if (SetMediaPlayerCallback != null)
            SetMediaPlayerCallback(new MediaPlayer { Source = MediaSource.CreateFromUri(new Uri(path)) }, isOriginal);
    }

    /// <summary>Interpolates the video to the chosen frame rate with the chosen quality, into a temp file.</summary>
    public async Task EnhanceAsync()
    {
        if (!CanEnhance) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("AIVideoFrameRateEnhancherPageViewModel_Enhance");
        _cts = new CancellationTokenSource();
        var fps = FramesPerSecond[SelectedFPSIndex];
        var target = Path.Combine(Path.GetTempPath(), $"{Path.GetFileNameWithoutExtension(VideoPath)}_{fps}fps_{Guid.NewGuid():N}.mp4");
        RelativeProgress?.Start();
        try
        {
            var info = await CLIToolBox.OpenMediaInfoFileAsync(VideoPath) ?? throw new InvalidDataException($"Cannot read {Path.GetFileName(VideoPath)}");
            await CLIToolBox.RunFFmpegAsync(["-i", VideoPath, "-vf", $"minterpolate=fps={fps}:{Modes[SelectedQualityIndex]}", "-c:v", "libx264", "-crf", "18",
                "-pix_fmt", "yuv420p", "-c:a", "aac", target], info.GetDuration(), p => StatusText = $"{p:0}%", _cts.Token);
            EnhancedVideoPath = target;
            StatusText = $"{fps} fps";
            Play(target, false);
        }
        catch (Exception e)
        {
            File.Delete(target);
            StatusText = e is OperationCanceledException ? "Cancelled" : e.Message.Trim().Split('\n').Last();
        }
        finally
        {
            RelativeProgress?.Stop();
        }
    }

    void Reset()
    {
        _cts?.Cancel();
        VideoPath = EnhancedVideoPath = StatusText = null;
    }

    async Task BrowseVideoAsync()
    {
        if (await GlobalApp.PickFilePathAsync(".mp4", ".mov", ".mkv", ".m4v", ".avi", ".webm") is { } path) SetVideo(path);
    }

    async Task SaveVideoAsync()
    {
        if (!HasEnhancedVideo) return;
        await GlobalApp.SaveCopyAsAsync(EnhancedVideoPath, Path.GetFileNameWithoutExtension(VideoPath) + $"_{FramesPerSecond[SelectedFPSIndex]}fps", "MP4", ".mp4");
    }

    async Task CopyVideoAsync()
    {
        if (!HasEnhancedVideo) return;
        var package = new DataPackage();
        package.SetStorageItems([await StorageFile.GetFileFromPathAsync(EnhancedVideoPath)]);
        Clipboard.SetContent(package);
    }
}
