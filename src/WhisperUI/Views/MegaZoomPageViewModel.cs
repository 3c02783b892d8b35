using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using ImageMagick;
using ParallaxGalleryControl;
using Windows.Storage;

namespace WhisperUI;

/// <summary>The Photo and Video upscaler: each dropped or picked photo (Magick.NET) or video (ffmpeg) enlarged 2x or 4x
/// with the Lanczos filter into the output folder.</summary>
public class MegaZoomPageViewModel : ViewModelBase
{
    static readonly string[] ImageExtensions = [".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff", ".webp", ".heic", ".heif", ".avif"];
    static readonly string[] VideoExtensions = [".mp4", ".mov", ".mkv", ".m4v", ".avi", ".webm"];

    static bool IsVideo(string path) => VideoExtensions.Contains(Path.GetExtension(path).ToLowerInvariant());

    readonly IAppSettings appSettings;
    readonly ICustomEvent customEvent;

    public MegaZoomPageViewModel(IAppSettings appSettings, ICustomEvent customEvent)
    {
        this.appSettings = appSettings;
        this.customEvent = customEvent;
        ScaleTimesCommand = new SimpleCommand(_ => ImageUpscaleDouble = !ImageUpscaleDouble);
        PickFileCommand = new SimpleCommand(async _ => await PickOutputFolderAsync());
        PickPhotosCommand = new SimpleCommand(async _ => await PickPhotosAsync());
    }

    public Func<XamlRoot> GetXamlRootCallback { get; set; }

    public IRelativeProgressBar RelativeProgress { get; set; }

    public SimpleCommand ScaleTimesCommand { get; }
    public SimpleCommand PickFileCommand { get; }
    public SimpleCommand PickPhotosCommand { get; }

    /// <summary>2x when set, else 4x.</summary>
    bool _imageUpscaleDouble = true;
    public bool ImageUpscaleDouble { get => _imageUpscaleDouble; set => Set(ref _imageUpscaleDouble, value); }

    public string OutputFolderPath
    {
        get => appSettings.MegaZoomOutputFolderPath;
        set { appSettings.MegaZoomOutputFolderPath = value; RaisePropertyChanged(); }
    }

    /// <summary>The upscaled photos.</summary>
    public ObservableCollection<string> Photos { get; } = new();

    /// <summary>The photo shown: the last one upscaled.</summary>
    string _selectedItem;
    public string SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

    double _progressValue;
    public double ProgressValue { get => _progressValue; set => Set(ref _progressValue, value); }

    public override Task LoadAsync()
    {
        RaisePropertyChanged(nameof(OutputFolderPath));
        return Task.CompletedTask;
    }

    /// <summary>Upscales a photo, or the photos of a folder, into the output folder.</summary>
    public Task TryAddStorageItem(IStorageItem item) => UpscaleAsync(item is StorageFolder
        ? Directory.GetFiles(item.Path)
        : [item.Path]);

    public async Task UpscaleAsync(IReadOnlyList<string> paths)
    {
        var photos = paths.Where(p => ImageExtensions.Contains(Path.GetExtension(p).ToLowerInvariant()) || IsVideo(p)).ToList();
        if (photos.Count == 0 || OutputFolderPath.IsEmptyItems()) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("MegaZoomPageViewModel_Upscale");
        var times = ImageUpscaleDouble ? 2 : 4;
        RelativeProgress?.Start();
        try
        {
            ProgressValue = 0.1;
            for (var i = 0; i < photos.Count; i++)
            {
                var target = Path.Combine(OutputFolderPath, $"{Path.GetFileNameWithoutExtension(photos[i])}_{times}x{(IsVideo(photos[i]) ? ".mp4" : ".png")}");
                try
                {
                    if (IsVideo(photos[i]))
                    {
                        var info = await CLIToolBox.OpenMediaInfoFileAsync(photos[i]);
                        var done = i;
                        await CLIToolBox.RunFFmpegAsync(["-i", photos[i], "-vf", $"scale=iw*{times}:ih*{times}:flags=lanczos", "-c:v", "libx264", "-crf", "18",
                            "-pix_fmt", "yuv420p", "-c:a", "aac", target], info?.GetDuration() ?? TimeSpan.Zero,
                            p => ProgressValue = Math.Max(0.1, (done + p / 100) * 100 / photos.Count), default);
                    }
                    else await Task.Run(() =>
                    {
                        using var image = new MagickImage(photos[i]);
                        image.AutoOrient();
                        image.FilterType = FilterType.Lanczos;
                        image.Resize(image.Width * (uint)times, image.Height * (uint)times);
                        image.Write(target, MagickFormat.Png);
                    });
                }
                catch (Exception e)
                {
                    e.TrackError();
                    continue;
                }
                Photos.Add(target);
                SelectedItem = target;
                ProgressValue = Math.Min(99.9, (i + 1) * 100.0 / photos.Count);
            }
        }
        finally
        {
            ProgressValue = 0;
            RelativeProgress?.Stop();
        }
    }

    async Task PickOutputFolderAsync()
    {
        if (await GlobalApp.PickFolderPathAsync() is { } folder) OutputFolderPath = folder;
    }

    async Task PickPhotosAsync()
    {
        if (OutputFolderPath.IsEmptyItems())
        {
            await PickOutputFolderAsync();
            if (OutputFolderPath.IsEmptyItems()) return;
        }
        await UpscaleAsync(await GlobalApp.PickFilePathsAsync(AppGlobalSettings.RuntimeIsAIPhotoVideoUpscalerApp == true ? VideoExtensions : ImageExtensions));
    }
}
