using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using ImageMagick;
using ParallaxGalleryControl;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace WhisperUI;

/// <summary>Resizes a batch of images by a percentage, to pixels or to a longest side, as the original format, JPEG or PNG.</summary>
public class AIBatchImageResizerPageViewModel : ViewModelBase
{
    static readonly string[] ImageExtensions = [".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff", ".webp", ".heic", ".heif", ".avif"];

    readonly ICustomEvent customEvent;
    CancellationTokenSource _cts;

    public AIBatchImageResizerPageViewModel(ICustomEvent customEvent)
    {
        this.customEvent = customEvent;
        ImageItems.CollectionChanged += (a, b) => RaiseState();
        PropertyChanged += (a, b) =>
        {
            if (b.PropertyName == nameof(IsBusy)) RaisePropertyChanged(nameof(CanResize));
        };
        LoadImagesCommand = new SimpleCommand(async _ => await PickImagesAsync());
        ClearAllCommand = new SimpleCommand(_ => ImageItems.Clear());
        ChooseOutputFolderCommand = new SimpleCommand(async _ => await PickOutputFolderAsync());
        ResizeAllCommand = new SimpleCommand(async _ => await ResizeAllAsync());
        CancelCommand = new SimpleCommand(_ => _cts?.Cancel());
    }

    public Func<XamlRoot> GetXamlRootCallback { get; set; }

    public IRelativeProgressBar RelativeProgress { get; set; }

    public SimpleCommand LoadImagesCommand { get; }
    public SimpleCommand ClearAllCommand { get; }
    public SimpleCommand ChooseOutputFolderCommand { get; }
    public SimpleCommand ResizeAllCommand { get; }
    public SimpleCommand CancelCommand { get; }

    public ObservableCollection<BatchImageItem> ImageItems { get; } = new();

    public bool HasImages => ImageItems.Count > 0;
    public bool ShowPlaceholder => !HasImages;
    public bool CanResize => HasImages && !IsBusy;

    /// <summary>Where the resized images go; null: a "resized" folder beside each image.</summary>
    string _outputFolder;
    public string OutputFolder { get => _outputFolder; set { Set(ref _outputFolder, value); StatusText = value; } }

    string _statusText;
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }

    bool _isPercentageMode = true, _isPixelMode, _isMaxDimensionMode, _maintainAspectRatio = true;
    public bool IsPercentageMode { get => _isPercentageMode; set { if (Set(ref _isPercentageMode, value)) RaiseSizes(); } }
    public bool IsPixelMode { get => _isPixelMode; set { if (Set(ref _isPixelMode, value)) RaiseSizes(); } }
    public bool IsMaxDimensionMode { get => _isMaxDimensionMode; set { if (Set(ref _isMaxDimensionMode, value)) RaiseSizes(); } }
    public bool MaintainAspectRatio { get => _maintainAspectRatio; set { if (Set(ref _maintainAspectRatio, value)) RaiseSizes(); } }

    double _scalePercentage = 50, _targetWidth = 1920, _targetHeight = 1080, _maxDimension = 1920, _jpegQuality = 90;
    public double ScalePercentage { get => _scalePercentage; set { if (Set(ref _scalePercentage, value)) RaiseSizes(); } }
    public double TargetWidth { get => _targetWidth; set { if (Set(ref _targetWidth, value)) RaiseSizes(); } }
    public double TargetHeight { get => _targetHeight; set { if (Set(ref _targetHeight, value)) RaiseSizes(); } }
    public double MaxDimension { get => _maxDimension; set { if (Set(ref _maxDimension, value)) RaiseSizes(); } }
    public double JpegQuality { get => _jpegQuality; set => Set(ref _jpegQuality, value); }

    /// <summary>0 the original format, 1 JPEG, 2 PNG.</summary>
    int _selectedFormatIndex;
    public int SelectedFormatIndex { get => _selectedFormatIndex; set { if (Set(ref _selectedFormatIndex, value)) RaisePropertyChanged(nameof(ShowQualitySlider)); } }

    public bool ShowQualitySlider => SelectedFormatIndex == 1;

    void RaiseState()
    {
        RaisePropertyChanged(nameof(HasImages));
        RaisePropertyChanged(nameof(ShowPlaceholder));
        RaisePropertyChanged(nameof(CanResize));
    }

    void RaiseSizes()
    {
        foreach (var item in ImageItems) item.NewDimensionsText = FormatSize(NewSize(item.Width, item.Height));
    }

    static string FormatSize((uint Width, uint Height) size) => $"{size.Width} × {size.Height}";

    /// <summary>The size an image of this size gets with the chosen mode.</summary>
    public (uint Width, uint Height) NewSize(uint width, uint height)
    {
        double w = width, h = height;
        if (IsPixelMode)
        {
            if (!MaintainAspectRatio) return ((uint)Math.Max(1, TargetWidth), (uint)Math.Max(1, TargetHeight));
            var fit = Math.Min(TargetWidth / w, TargetHeight / h);
            (w, h) = (w * fit, h * fit);
        }
        else if (IsMaxDimensionMode)
        {
            var fit = Math.Min(1, MaxDimension / Math.Max(w, h));
            (w, h) = (w * fit, h * fit);
        }
        else
        {
            (w, h) = (w * ScalePercentage / 100, h * ScalePercentage / 100);
        }
        return ((uint)Math.Max(1, Math.Round(w)), (uint)Math.Max(1, Math.Round(h)));
    }

    /// <summary>Adds the images among the files (and the files of the folders).</summary>
    public void AddFiles(IEnumerable<string> paths)
    {
        foreach (var path in paths.SelectMany(p => Directory.Exists(p) ? Directory.GetFiles(p) : [p]))
        {
            if (!ImageExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()) || ImageItems.Any(i => i.FilePath == path)) continue;
            try
            {
                // The size as shown: a photo the camera turned (EXIF orientation) has its sides swapped.
                using var info = new MagickImage();
                info.Ping(path);
                var item = info.Orientation >= ImageMagick.Orientation.LeftTop
                    ? new BatchImageItem(path, info.Height, info.Width) : new BatchImageItem(path, info.Width, info.Height);
                item.NewDimensionsText = FormatSize(NewSize(item.Width, item.Height));
                ImageItems.Add(item);
            }
            catch (MagickException)
            {
            }
        }
        StatusText = $"{ImageItems.Count} images";
    }

    public async Task HandleDropAsync(DataPackageView view)
    {
        if (!view.Contains(StandardDataFormats.StorageItems)) return;
        var items = await view.GetStorageItemsAsync();
        AddFiles(items.Select(i => i.Path));
    }

    /// <summary>Writes each image resized; each item shows whether it worked.</summary>
    public async Task ResizeAllAsync()
    {
        if (!CanResize) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("AIBatchImageResizerPageViewModel_ResizeAll");
        _cts = new CancellationTokenSource();
        RelativeProgress?.Start();
        var done = 0;
        try
        {
            foreach (var item in ImageItems.ToList())
            {
                if (_cts.IsCancellationRequested) break;
                var (width, height) = NewSize(item.Width, item.Height);
                var (format, extension) = SelectedFormatIndex switch
                {
                    1 => (MagickFormat.Jpeg, ".jpg"),
                    2 => (MagickFormat.Png, ".png"),
                    _ => (MagickFormat.Unknown, Path.GetExtension(item.FilePath)),
                };
                var folder = OutputFolder ?? Path.Combine(Path.GetDirectoryName(item.FilePath), "resized");
                var target = Path.Combine(folder, Path.GetFileNameWithoutExtension(item.FilePath) + extension);
                if (string.Equals(Path.GetFullPath(target), Path.GetFullPath(item.FilePath), StringComparison.OrdinalIgnoreCase))
                    target = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(item.FilePath)}_{width}x{height}{extension}");
                var quality = (uint)JpegQuality;
                try
                {
                    await Task.Run(() =>
                    {
                        Directory.CreateDirectory(folder);
                        using var image = new MagickImage(item.FilePath);
                        image.AutoOrient();
                        image.Resize(new MagickGeometry(width, height) { IgnoreAspectRatio = true });
                        if (format == MagickFormat.Jpeg) image.Quality = quality;
                        if (format == MagickFormat.Unknown) image.Write(target);
                        else image.Write(target, format);
                    });
                    item.OutputPath = target;
                    done++;
                }
                catch (MagickException e)
                {
                    item.Error = e.Message;
                }
            }
        }
        finally
        {
            RelativeProgress?.Stop();
        }
        StatusText = $"{done} of {ImageItems.Count} resized";
    }

    async Task PickImagesAsync()
    {
        AddFiles(await GlobalApp.PickFilePathsAsync(ImageExtensions));
    }

    async Task PickOutputFolderAsync()
    {
        if (await GlobalApp.PickFolderPathAsync() is { } folder) OutputFolder = folder;
    }
}
