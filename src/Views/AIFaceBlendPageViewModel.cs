/*
 * Lets the user pick a source face photo and a target photo or video, then runs one of four modes
 * on it through StableDiffusionClient. Every change to a path, the mode or IsBusy calls RaiseAll,
 * so the computed visibilities, texts and CanProcess refresh together. ProcessAsync sends one
 * image through ProcessImageAsync: a photo, or a video's first-frame thumbnail made when the
 * target was picked. A whole video instead goes through CLIToolBox frame by frame. The result is
 * written under OutputFolder, and a single CancellationTokenSource is shared between ProcessAsync
 * and the cancel command.
 */
using dalnefen.Toolkit14;
using ImageMagick;

namespace WhisperUI;

/// <summary>Face swap, face blend, face enhancement and upscaling of a photo or a video (frame by frame) through the
/// Stable Diffusion server.</summary>
public class AIFaceBlendPageViewModel : ViewModelBase
{
    /// <summary>
    /// Extensions are compared with the lowercased Path.GetExtension result, so each entry must be
    /// lowercase and include its dot.
    /// </summary>
    static readonly string[] VideoExtensions = [".mp4", ".mov", ".mkv", ".m4v", ".avi", ".webm"];
    static readonly string[] ImageExtensions = [".jpg", ".jpeg", ".png", ".bmp", ".webp", ".heic", ".heif", ".avif"];

    readonly StableDiffusionClient client;
    readonly ICustomEvent customEvent;
    /// <summary>
    /// Replaced at the start of each ProcessAsync run, so the cancel command only reaches the
    /// latest run. It is null until the first run, hence the ?. in the cancel command.
    /// </summary>
    CancellationTokenSource _cts;

    public AIFaceBlendPageViewModel(StableDiffusionClient client, ICustomEvent customEvent)
    {
        this.client = client;
        this.customEvent = customEvent;
        // IsBusy feeds CanProcess, ProcessingVideo and the progress and cancel visibilities, so
        // every derived property is raised again whenever it changes.
        PropertyChanged += (a, b) =>
        {
            if (b.PropertyName == nameof(IsBusy)) RaiseAll();
        };
        DemoCommand = new SimpleCommand(async _ => await DemoAsync());
        BrowseSourceCommand = new SimpleCommand(async _ => await BrowseFileAsync(true));
        BrowseTargetCommand = new SimpleCommand(async _ => await BrowseFileAsync(false));
        ProcessCommand = new SimpleCommand(async _ => await ProcessAsync());
        // Cancelling makes the pending client and CLIToolBox calls end with
        // OperationCanceledException, which ProcessAsync reports as "Cancelled".
        CancelVideoCommand = new SimpleCommand(_ => _cts?.Cancel());
        SaveOutputCommand = new SimpleCommand(async _ => await SaveOutputAsync());
        OpenOutputFolderCommand = new SimpleCommand(async _ => await GlobalApp.OpenFileAsync(Path.GetDirectoryName(OutputFilePath)));
    }

    public SimpleCommand DemoCommand { get; }
    public SimpleCommand BrowseSourceCommand { get; }
    public SimpleCommand BrowseTargetCommand { get; }
    public SimpleCommand ProcessCommand { get; }
    public SimpleCommand CancelVideoCommand { get; }
    public SimpleCommand SaveOutputCommand { get; }
    public SimpleCommand OpenOutputFolderCommand { get; }

    /// <summary>
    /// A null path gives false instead of throwing. Lowercasing makes the test case-insensitive:
    /// "clip.MP4" gives ".mp4", which is in the list.
    /// </summary>
    public static bool IsVideoFile(string path) => path != null && VideoExtensions.Contains(Path.GetExtension(path).ToLowerInvariant());

    /// <summary>The folder of the results.</summary>
    public static string OutputFolder => Path.Combine(Path.GetTempPath(), "AIFaceBlend");

    /// <summary>
    /// A null path means nothing is chosen yet. The placeholder and image visibilities, HasOutput
    /// and CanProcess all test for null.
    /// </summary>
    string _sourcePath, _targetPath, _outputFilePath, _targetThumbnailPath, _outputThumbnailPath, _statusText;
    /// <summary>
    /// Set updates the field first, then RaiseAll refreshes every property derived from it.
    /// </summary>
    public string SourcePath { get => _sourcePath; private set { Set(ref _sourcePath, value); RaiseAll(); } }
    public string TargetPath { get => _targetPath; private set { Set(ref _targetPath, value); RaiseAll(); } }
    public string OutputFilePath { get => _outputFilePath; private set { Set(ref _outputFilePath, value); RaiseAll(); } }
    /// <summary>
    /// Holds a frame only for video targets and is null for photos. The thumbnail setters change no
    /// derived property, so they skip RaiseAll.
    /// </summary>
    public string TargetThumbnailPath { get => _targetThumbnailPath; private set => Set(ref _targetThumbnailPath, value); }
    public string OutputThumbnailPath { get => _outputThumbnailPath; private set => Set(ref _outputThumbnailPath, value); }
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }

    /// <summary>0 face swap, 1 face blend, 2 enhance, 3 upscale.</summary>
    int _selectedModeIndex;
    /// <summary>
    /// Expected to be 0 to 3: ProcessButtonText indexes a four-entry array with it, and
    /// ProcessImageAsync treats any value above 2 as upscale.
    /// </summary>
    public int SelectedModeIndex { get => _selectedModeIndex; set { Set(ref _selectedModeIndex, value); RaiseAll(); } }

    bool _enhanceAfterSwap, _firstFrameOnly;
    public bool EnhanceAfterSwap { get => _enhanceAfterSwap; set => Set(ref _enhanceAfterSwap, value); }
    public bool FirstFrameOnly { get => _firstFrameOnly; set => Set(ref _firstFrameOnly, value); }

    /// <summary>
    /// BlendPercent is how much of the swap result shows in mode 1. The default of 50 mixes swapped
    /// and original images half and half.
    /// </summary>
    double _blendPercent = 50, _videoProgress;
    public double BlendPercent { get => _blendPercent; set => Set(ref _blendPercent, value); }
    public double VideoProgress { get => _videoProgress; set => Set(ref _videoProgress, value); }

    /// <summary>0: 2x, 1: 4x.</summary>
    int _upscaleFactorIndex;
    /// <summary>
    /// Index 1 upscales by 4. Index 0, and any other value, upscales by 2.
    /// </summary>
    public int UpscaleFactorIndex { get => _upscaleFactorIndex; set => Set(ref _upscaleFactorIndex, value); }

    /// <summary>
    /// Only face swap (0) and face blend (1) need a source face. Enhance and upscale work on the
    /// target alone.
    /// </summary>
    bool NeedsSource => SelectedModeIndex <= 1;
    /// <summary>
    /// A video run with FirstFrameOnly is handled as a single image, so it shows the plain progress
    /// indicator, not the video bar and cancel button.
    /// </summary>
    bool ProcessingVideo => IsBusy && IsVideoFile(TargetPath) && !FirstFrameOnly;

    static Visibility Show(bool condition) => condition ? Visibility.Visible : Visibility.Collapsed;

    public Visibility SourceVisibility => Show(NeedsSource);
    public Visibility SourcePlaceholderVisibility => Show(SourcePath == null);
    public Visibility SourceImageVisibility => Show(SourcePath != null);
    public Visibility TargetPlaceholderVisibility => Show(TargetPath == null);
    public Visibility TargetImageVisibility => Show(TargetPath != null);
    public Visibility OutputPlaceholderVisibility => Show(OutputFilePath == null);
    public Visibility OutputImageVisibility => Show(OutputFilePath != null);
    public Visibility EnhanceToggleVisibility => Show(SelectedModeIndex == 0);
    public Visibility FirstFrameToggleVisibility => Show(IsVideoFile(TargetPath));
    public Visibility BlendSettingVisibility => Show(SelectedModeIndex == 1);
    public Visibility UpscaleSettingsVisibility => Show(SelectedModeIndex == 3);
    /// <summary>
    /// While busy, exactly one of the plain progress indicator and the video progress bar is
    /// visible, because ProcessingVideo decides between them.
    /// </summary>
    public Visibility ProgressVisibility => Show(IsBusy && !ProcessingVideo);
    public Visibility VideoProgressVisibility => Show(ProcessingVideo);
    public Visibility CancelVisibility => Show(ProcessingVideo);

    public string ModeDescription => SelectedModeIndex switch
    {
        0 => "Puts the source face on the faces of the photo or video.",
        1 => "Mixes the source face with the faces of the photo or video.",
        2 => "Restores and sharpens the faces of the photo or video.",
        _ => "Enlarges the photo or video.",
    };

    public string TargetHeaderText => NeedsSource ? "Target photo or video" : "Photo or video";
    /// <summary>
    /// This text also names the output file in ProcessAsync. For example, "Blend faces" becomes
    /// "blend_faces".
    /// </summary>
    public string ProcessButtonText => new[] { "Swap face", "Blend faces", "Enhance", "Upscale" }[SelectedModeIndex];
    public string SourceFileName => Path.GetFileName(SourcePath);
    public string TargetFileName => Path.GetFileName(TargetPath);
    public bool HasOutput => OutputFilePath != null;
    /// <summary>
    /// Processing needs an idle view model and a target. A source is also needed when the mode is 0
    /// or 1.
    /// </summary>
    public bool CanProcess => !IsBusy && TargetPath != null && (!NeedsSource || SourcePath != null);

    /// <summary>
    /// Every derived property the page binds to must be in this list. One left out keeps showing
    /// its old value after a path, the mode or IsBusy changes.
    /// </summary>
    void RaiseAll()
    {
        foreach (var name in new[] { nameof(SourceVisibility), nameof(SourcePlaceholderVisibility), nameof(SourceImageVisibility),
            nameof(TargetPlaceholderVisibility), nameof(TargetImageVisibility), nameof(OutputPlaceholderVisibility), nameof(OutputImageVisibility),
            nameof(EnhanceToggleVisibility), nameof(FirstFrameToggleVisibility), nameof(BlendSettingVisibility), nameof(UpscaleSettingsVisibility),
            nameof(ProgressVisibility), nameof(VideoProgressVisibility), nameof(CancelVisibility), nameof(ModeDescription), nameof(TargetHeaderText),
            nameof(ProcessButtonText), nameof(SourceFileName), nameof(TargetFileName), nameof(HasOutput), nameof(CanProcess) })
            RaisePropertyChanged(name);
    }

    public void SetSourceFile(string path)
    {
        // Only image extensions are accepted as a source face. A path with no extension gives ""
        // and is also rejected, with the reason shown in StatusText.
        if (ImageExtensions.Contains(Path.GetExtension(path).ToLowerInvariant())) SourcePath = path;
        else StatusText = "The source face must be a photo";
    }

    /// <summary>
    /// Lets non-async callers set the target without waiting for the thumbnail to be extracted.
    /// </summary>
    public async void SetTargetFile(string path) => await SetTargetFileAsync(path);

    public async Task SetTargetFileAsync(string path)
    {
        // The target is set before the old output is cleared, because that output belonged to the
        // previous target. For a video, the first frame, at time zero, is then extracted into a
        // new temp PNG as its thumbnail; a photo gets null.
        TargetPath = path;
        OutputFilePath = null;
        TargetThumbnailPath = IsVideoFile(path) ? await CLIToolBox.ExtractVideoFrameAsync(path, "png".GetTmpFileWithExtension(), TimeSpan.Zero) : null;
    }

    public async Task BrowseFileAsync(bool isSource)
    {
        // The source picker offers photos only, while the target picker offers photos and videos.
        // A cancelled pick returns null and changes nothing.
        var path = await GlobalApp.PickFilePathAsync(isSource ? ImageExtensions : [.. ImageExtensions, .. VideoExtensions]);
        if (path == null) return;
        if (isSource) SetSourceFile(path);
        else await SetTargetFileAsync(path);
    }

    /// <summary>One image through the chosen mode.</summary>
    async Task<byte[]> ProcessImageAsync(byte[] source, byte[] target, CancellationToken token)
    {
        switch (SelectedModeIndex)
        {
            case 0:
                // Mode 0: the swap result is returned directly, or passed through the same
                // ExtrasAsync call that mode 2 uses when EnhanceAfterSwap is on.
                var swapped = await client.SwapFaceAsync(source, target, token);
                return EnhanceAfterSwap ? await client.ExtrasAsync(swapped, 1, true, token) : swapped;
            case 1:
                // Mode 1 starts from the full swap result and lays a faded copy of the untouched
                // target over it.
                using (var blended = new MagickImage(await client.SwapFaceAsync(source, target, token)))
                using (var original = new MagickImage(target))
                {
                    // The original is stretched to the exact size of the swap result, ignoring
                    // aspect ratio, so the two images line up pixel for pixel when composited.
                    original.Resize(new MagickGeometry(blended.Width, blended.Height) { IgnoreAspectRatio = true });
                    original.Alpha(AlphaAction.Set);
                    // The original's alpha is scaled by 1 - BlendPercent / 100. At 50 it becomes
                    // 0.5, so half of it covers the swap. At 100 it becomes 0, leaving the pure
                    // swap, and at 0 the original covers the swap completely.
                    original.Evaluate(Channels.Alpha, EvaluateOperator.Multiply, 1 - BlendPercent / 100);
                    blended.Composite(original, CompositeOperator.Over);
                    return blended.ToByteArray(MagickFormat.Png);
                }
            case 2:
                return await client.ExtrasAsync(target, 1, true, token);
            default:
                // Upscale requests a factor of 4 for index 1 and 2 otherwise, through the same
                // ExtrasAsync call as enhance but with false as its third argument.
                return await client.ExtrasAsync(target, UpscaleFactorIndex == 1 ? 4 : 2, false, token);
        }
    }

    /// <summary>Processes the photo, the video's first frame, or the whole video frame by frame.</summary>
    public async Task ProcessAsync()
    {
        if (!CanProcess) return;
        // Disposing the busy scope at the end of the method clears IsBusy, which through the
        // PropertyChanged handler refreshes every derived property.
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("AIFaceBlendPageViewModel_Process");
        _cts = new CancellationTokenSource();
        Directory.CreateDirectory(OutputFolder);
        // For example, target "holiday.jpg" in blend mode at 14:05:09 gives
        // "holiday_blend_faces_140509". The time is to the second only, so two runs of the same
        // mode and target within one second write to the same name.
        var name = $"{Path.GetFileNameWithoutExtension(TargetPath)}_{ProcessButtonText.Replace(' ', '_').ToLowerInvariant()}_{DateTime.Now:HHmmss}";
        // The source bytes are read once and reused for every video frame. Modes 2 and 3 pass
        // null.
        var source = NeedsSource ? await File.ReadAllBytesAsync(SourcePath) : null;
        try
        {
            // A photo, or a video with FirstFrameOnly, is handled as one image and saved as PNG.
            // Any other video is handled frame by frame into an MP4.
            if (!IsVideoFile(TargetPath) || FirstFrameOnly)
            {
                // For a video, the input is the first-frame thumbnail made in SetTargetFileAsync,
                // not the video file itself.
                var target = IsVideoFile(TargetPath) ? await File.ReadAllBytesAsync(TargetThumbnailPath) : await File.ReadAllBytesAsync(TargetPath);
                var output = Path.Combine(OutputFolder, name + ".png");
                await File.WriteAllBytesAsync(output, await ProcessImageAsync(source, target, _cts.Token));
                // A photo result is shown directly from OutputFilePath, so it has no separate
                // thumbnail.
                OutputThumbnailPath = null;
                OutputFilePath = output;
            }
            else
            {
                var output = Path.Combine(OutputFolder, name + ".mp4");
                var token = _cts.Token;
                // Each frame goes through ProcessImageAsync with the same source bytes and token,
                // and the progress callback moves VideoProgress.
                await CLIToolBox.ProcessVideoFramesAsync(TargetPath, output, frame => ProcessImageAsync(source, frame, token), null, null,
                    p => VideoProgress = p, token);
                // The first frame of the new video becomes the preview shown for the result.
                OutputThumbnailPath = await CLIToolBox.ExtractVideoFrameAsync(output, "png".GetTmpFileWithExtension(), TimeSpan.Zero);
                OutputFilePath = output;
            }
            StatusText = $"Done: {OutputFilePath}";
        }
        catch (Exception e)
        {
            // Any failure, including cancellation, ends up in StatusText instead of being thrown,
            // and the busy scope still ends.
            StatusText = e is OperationCanceledException ? "Cancelled" : e.Message;
        }
    }

    async Task DemoAsync()
    {
        using var _ = MakeBusy();
        try
        {
            // Requests two 256 by 256 portraits: the first becomes the source face and the second
            // the target. The code expects at least two images back.
            var images = await client.Text2ImageAsync("a smiling face, studio portrait", null, 256, 256, 2);
            // The file names depend only on the index, so each demo run overwrites the files of
            // the previous one.
            var paths = images.Select((image, i) => Path.Combine(Path.GetTempPath(), $"faceblend_demo_{i}.png")).ToList();
            for (var i = 0; i < paths.Count; i++) await File.WriteAllBytesAsync(paths[i], images[i]);
            SetSourceFile(paths[0]);
            await SetTargetFileAsync(paths[1]);
        }
        catch (Exception e)
        {
            StatusText = e.Message;
        }
    }

    async Task SaveOutputAsync()
    {
        if (!HasOutput) return;
        // Passes the suggested name without extension, a format label from the uppercased
        // extension ("PNG" or "MP4"), and the extension itself.
        await GlobalApp.SaveCopyAsAsync(OutputFilePath, Path.GetFileNameWithoutExtension(OutputFilePath), Path.GetExtension(OutputFilePath).TrimStart('.').ToUpperInvariant(), Path.GetExtension(OutputFilePath));
    }
}
