/*
 * Runs the Stable Diffusion pages. It holds the target video or photo, the input photos and the
 * prompt, sends them to StableDiffusionClient, and keeps the results, logs and generated messages
 * that the view binds to. Drops, pickers and the time-range commands all funnel into
 * SetTargetAsync or AddPhoto, and SendAsync then picks one of three paths based on which inputs
 * are set. IsBusy guards sending and cutting. Each send gets its own CancellationTokenSource,
 * which Stop and Close cancel. The players and callbacks the view supplies are null-checked before
 * use.
 */
using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using ParallaxGalleryControl;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.Storage;

namespace WhisperUI;

/// <summary>The Stable Diffusion pages' view model. Send does what the page's inputs call for: with a target video or
/// photo, the face of the first photo put on it (FaceClone, FaceFusion, BatchPhotoFace; the colorizer app colours it and
/// the enhancer app restores its faces instead); with photos and no prompt, the photos upscaled (ImageUpscaler); with a
/// prompt, images generated from it, from the first photo if any (StableDiffusion, ImagineIt, PhotoMaker).</summary>
public class StableDiffusionPageViewModel : ViewModelBase
{
    /// <summary>
    /// Extensions are matched after lowercasing, so ".MP4" counts as video. A path with no
    /// extension matches neither list.
    /// </summary>
    static readonly string[] VideoExtensions = [".mp4", ".mov", ".mkv", ".m4v", ".avi", ".webm"];
    static readonly string[] ImageExtensions = [".jpg", ".jpeg", ".png", ".bmp", ".webp", ".heic", ".heif", ".avif"];
    const string TestPrompt = "a lighthouse on a cliff at sunset, oil painting";

    readonly StableDiffusionClient client;
    readonly ICustomEvent customEvent;
    /// <summary>
    /// Replaced on each send. Stop and Close cancel the current send, and they do nothing before
    /// the first one.
    /// </summary>
    CancellationTokenSource _cts;

    public StableDiffusionPageViewModel(StableDiffusionClient client, ICustomEvent customEvent)
    {
        this.client = client;
        this.customEvent = customEvent;
        Photos.CollectionChanged += (a, b) => RaiseInputs();
        // IsReady is derived from IsBusy, so its change is relayed whenever IsBusy is raised.
        PropertyChanged += (a, b) =>
        {
            if (b.PropertyName == nameof(IsBusy)) RaisePropertyChanged(nameof(IsReady));
        };
        SendCommand = new SimpleCommand(async _ => await SendAsync());
        StopRespondingCommand = new SimpleCommand(_ => _cts?.Cancel());
        // Replays the target. Play ignores the request when no player is set or the target is a
        // photo.
        PreviewCommand = new SimpleCommand(_ => Play(VideoPlayer, VideoPath, DisplayVideoTransportCallback));
        OpenCommand = new SimpleCommand(async _ => { if (UpscaledVideoPath != null) await GlobalApp.OpenFileAsync(UpscaledVideoPath); });
        SaveCommand = new SimpleCommand(async _ => await SaveAsync());
        CloseCommand = new SimpleCommand(_ => Close());
        PickFileCommand = new SimpleCommand(async _ => await PickAsync(false));
        PickPhotosCommand = new SimpleCommand(async _ => await PickAsync(true));
        // Clears the messages and prompts but keeps the target and the photos.
        ResetCommand = new SimpleCommand(_ => { Messages.Clear(); Message = null; InputMessage = InputMessageNegative = ""; });
        UseTestPromptCommand = new SimpleCommand(_ => InputMessage = TestPrompt);
        CutTimeCommand = new SimpleCommand(async _ => await CutTimeAsync());
        RestoreTimeCommand = new SimpleCommand(async _ => await RestoreTimeAsync());
        // Moves the nearer end of the range to the player's position, or to zero when there is no
        // player.
        SetTimeCommand = new SimpleCommand(_ => SetTime(VideoPlayer?.PlaybackSession?.Position ?? TimeSpan.Zero));
    }

    public MediaPlayer VideoPlayer { get; set; }
    public MediaPlayer OutputVideoPlayer { get; set; }
    public Action DisplayVideoTransportCallback { get; set; }
    public Action HideVideoTransportCallback { get; set; }
    public Action DisplayOutputVideoTransportCallback { get; set; }
    public Action HideOutputVideoTransportCallback { get; set; }
    public Func<XamlRoot> GetXamlRootCallback { get; set; }
    public IRelativeProgressBar RelativeProgress { get; set; }

    public SimpleCommand SendCommand { get; }
    public SimpleCommand StopRespondingCommand { get; }
    public SimpleCommand PreviewCommand { get; }
    public SimpleCommand OpenCommand { get; }
    public SimpleCommand SaveCommand { get; }
    public SimpleCommand CloseCommand { get; }
    public SimpleCommand PickFileCommand { get; }
    public SimpleCommand PickPhotosCommand { get; }
    public SimpleCommand ResetCommand { get; }
    public SimpleCommand UseTestPromptCommand { get; }
    public SimpleCommand CutTimeCommand { get; }
    public SimpleCommand RestoreTimeCommand { get; }
    public SimpleCommand SetTimeCommand { get; }

    /// <summary>The face photos, or the photos to upscale or to start from.</summary>
    public ObservableCollection<string> Photos { get; } = new();

    public ObservableCollection<string> Logs { get; } = new();

    public ObservableCollection<MessageItem> Messages { get; } = new();

    MessageItem _message;
    /// <summary>The last generated message.</summary>
    public MessageItem Message { get => _message; set => Set(ref _message, value); }

    string _videoPath, _upscaledVideoPath, _videoSize, _inputMessage = "", _inputMessageNegative = "";
    /// <summary>The target video (or photo).</summary>
    public string VideoPath { get => _videoPath; set { Set(ref _videoPath, value); RaiseInputs(); } }
    /// <summary>The result.</summary>
    public string UpscaledVideoPath { get => _upscaledVideoPath; set => Set(ref _upscaledVideoPath, value); }
    public string VideoSize { get => _videoSize; set => Set(ref _videoSize, value); }
    public string InputMessage { get => _inputMessage; set => Set(ref _inputMessage, value); }
    public string InputMessageNegative { get => _inputMessageNegative; set => Set(ref _inputMessageNegative, value); }

    bool _isResponding, _cutVideo;
    public bool IsResponding { get => _isResponding; set => Set(ref _isResponding, value); }
    public bool CutVideo { get => _cutVideo; set => Set(ref _cutVideo, value); }

    TimeSpan _startTimeTS, _endTimeTS;
    public TimeSpan StartTimeTS { get => _startTimeTS; set => Set(ref _startTimeTS, value); }
    public TimeSpan EndTimeTS { get => _endTimeTS; set => Set(ref _endTimeTS, value); }
    public TimeSpan Duration { get; private set; }

    double _progressValue, _globalProgressValue;
    public double ProgressValue { get => _progressValue; set => Set(ref _progressValue, value); }
    public double GlobalProgressValue { get => _globalProgressValue; set => Set(ref _globalProgressValue, value); }

    public string[] GenerationModes { get; } = ["One image", "Four images"];

    /// <summary>0 one image, 1 four images (ImagineIt).</summary>
    int _generationModeIndex;
    public int GenerationModeIndex { get => _generationModeIndex; set => Set(ref _generationModeIndex, value); }

    public bool IsReady => !IsBusy;
    /// <summary>
    /// These are computed from the target and the photos, so RaiseInputs must run whenever either
    /// one changes.
    /// </summary>
    public bool CanDrop => VideoPath == null && Photos.Count == 0;
    public bool CanDropVideo => VideoPath == null;
    public bool CanDropPhotos => Photos.Count == 0;

    /// <summary>The colorizer and enhancer apps restore faces; the others swap them.</summary>
    public bool RestoresFaces { get; set; } = AppGlobalSettings.IsPhotoVideoColorizerApp || AppGlobalSettings.IsAIPhotoVideoEnhancerApp;

    /// <summary>The colorizer app colours the photo or video (the server's img2img) instead of restoring faces.</summary>
    public bool Colorizes { get; set; } = AppGlobalSettings.IsPhotoVideoColorizerApp;

    void RaiseInputs()
    {
        RaisePropertyChanged(nameof(CanDrop));
        RaisePropertyChanged(nameof(CanDropVideo));
        RaisePropertyChanged(nameof(CanDropPhotos));
    }

    static bool IsVideo(string path) => VideoExtensions.Contains(Path.GetExtension(path).ToLowerInvariant());

    static bool IsImage(string path) => ImageExtensions.Contains(Path.GetExtension(path).ToLowerInvariant());

    /// <summary>
    /// Only videos are played, and the transport callback runs after playback starts.
    /// </summary>
    static void Play(MediaPlayer player, string path, Action displayTransport)
    {
        if (player == null || path == null || !IsVideo(path)) return;
        player.Source = MediaSource.CreateFromUri(new Uri(path));
        player.Play();
        displayTransport?.Invoke();
    }

    /// <summary>The Batch Photo Face Changer, colorizer and enhancer apps take a dropped photo as the target; the other
    /// pages as an input photo.</summary>
    public bool PhotoIsTarget { get; set; } = AppGlobalSettings.IsBatchPhotoFaceChangerApp || AppGlobalSettings.IsPhotoVideoColorizerApp
        || AppGlobalSettings.IsAIPhotoVideoEnhancerApp;

    /// <summary>The page's main drop: a video (or, see PhotoIsTarget, a photo) to work on, else an input photo.</summary>
    public async Task TryAddStorageItem(IStorageItem item)
    {
        // With PhotoIsTarget, every dropped item goes to SetTargetAsync, which ignores files that
        // are neither video nor image. Otherwise only videos become targets, and everything else
        // is offered to AddPhoto.
        if (IsVideo(item.Path) || PhotoIsTarget) await SetTargetAsync(item.Path);
        else AddPhoto(item.Path);
    }

    /// <summary>
    /// The full video a cut was taken from. It is null when the target is not a cut, which
    /// RestoreTime checks.
    /// </summary>
    string _originalVideoPath;

    /// <summary>The nearer end of the range moves to the position.</summary>
    public void SetTime(TimeSpan position)
    {
        // With a range of 0–60 s, a position of 20 s is 20 from the start and 40 from the end, so
        // the start moves. At 45 s the end moves instead, and a tie moves the start.
        if ((position - StartTimeTS).Duration() <= (EndTimeTS - position).Duration()) StartTimeTS = position;
        else EndTimeTS = position;
    }

    /// <summary>The range of the video, cut to the frame (re-encoded), becomes the video to work on; RestoreTime brings the
    /// whole back.</summary>
    public async Task CutTimeAsync()
    {
        // Needs a video target and a range whose end is after its start.
        if (IsBusy || VideoPath == null || !IsVideo(VideoPath) || EndTimeTS <= StartTimeTS) return;
        using var _ = MakeBusy();
        // When an already cut clip is cut again, the name still comes from the full video, so
        // RestoreTime returns to that video.
        var original = _originalVideoPath ?? VideoPath;
        // A unique temp name such as clip_cut_<32 hex digits>.mp4 keeps repeated cuts from
        // overwriting each other.
        var cut = Path.Combine(Path.GetTempPath(), $"{Path.GetFileNameWithoutExtension(original)}_cut_{Guid.NewGuid():N}{Path.GetExtension(original)}");
        try
        {
            // The times are written with the invariant culture, so ffmpeg gets a dot as the
            // decimal separator. The range length is the duration that ProgressValue is measured
            // against.
            await CLIToolBox.RunFFmpegAsync(["-ss", StartTimeTS.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture),
                "-to", EndTimeTS.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture), "-i", VideoPath, cut],
                EndTimeTS - StartTimeTS, p => ProgressValue = p, default);
            // SetTargetAsync clears _originalVideoPath and CutVideo and makes the range cover the
            // whole cut file, so both are set again after it returns.
            await SetTargetAsync(cut);
            _originalVideoPath = original;
            CutVideo = true;
        }
        catch (Exception e)
        {
            // Only the last line of the error text is logged.
            Logs.Add(e.Message.Trim().Split('\n').Last());
        }
    }

    public async Task RestoreTimeAsync()
    {
        // SetTargetAsync resets the range and clears the cut state, so the full video becomes the
        // target again.
        if (_originalVideoPath != null) await SetTargetAsync(_originalVideoPath);
    }

    public Task TryAddPhotoStorageItem(IStorageItem item)
    {
        AddPhoto(item.Path);
        return Task.CompletedTask;
    }

    public void AddPhoto(string path)
    {
        // Duplicates are checked by exact path string, so each file is listed once.
        if (IsImage(path) && !Photos.Contains(path)) Photos.Add(path);
    }

    /// <summary>The video (or photo) to work on: its size and duration, the whole of it as the range.</summary>
    public async Task SetTargetAsync(string path)
    {
        if (!IsVideo(path) && !IsImage(path)) return;
        var info = await CLIToolBox.OpenMediaInfoFileAsync(path);
        // The first stream whose codec_type is video gives the size, for example "1920x1080". With
        // no media info or no video stream, the size is null.
        var video = info?.Json["streams"]?.FirstOrDefault(s => (string)s["codec_type"] == "video");
        VideoSize = video == null ? null : $"{video["width"]}x{video["height"]}";
        // Photos get a zero duration even when the media info reports one, so their range is 0–0.
        Duration = IsVideo(path) ? info?.GetDuration() ?? TimeSpan.Zero : TimeSpan.Zero;
        (StartTimeTS, EndTimeTS, CutVideo, _originalVideoPath) = (TimeSpan.Zero, Duration, false, null);
        // Clearing the previous result keeps Save and Open from acting on the output of an earlier
        // target.
        UpscaledVideoPath = null;
        VideoPath = path;
        Play(VideoPlayer, path, DisplayVideoTransportCallback);
    }

    public async Task SendAsync()
    {
        // A send started while another is running is dropped. The MakeBusy scope ends with the
        // method, on errors too.
        if (IsBusy) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("StableDiffusionPageViewModel_Send");
        _cts = new CancellationTokenSource();
        IsResponding = true;
        RelativeProgress?.Start();
        try
        {
            // The order decides the mode. A target always wins. Photos with an empty prompt are
            // upscaled. Otherwise a prompt generates images, and with none of these nothing
            // happens.
            if (VideoPath != null) await ProcessTargetAsync(_cts.Token);
            else if (Photos.Count > 0 && InputMessage.IsEmptyItems()) await UpscalePhotosAsync(_cts.Token);
            else if (InputMessage.IsNotEmptyItems()) await GenerateAsync(_cts.Token);
        }
        catch (Exception e)
        {
            // A cancellation is logged as "Cancelled" and any other failure by its message.
            // Nothing is rethrown.
            Logs.Add(e is OperationCanceledException ? "Cancelled" : e.Message);
        }
        finally
        {
            RelativeProgress?.Stop();
            IsResponding = false;
            // Progress is reset after every send, whether it finished, failed or was cancelled.
            ProgressValue = GlobalProgressValue = 0;
        }
    }

    /// <summary>
    /// Colorizing takes priority and keeps the first image img2img returns. Without a face,
    /// ExtrasAsync runs with 1 and true, where UpscalePhotosAsync passes 2 and false. With a face,
    /// that face is swapped onto the image.
    /// </summary>
    async Task<byte[]> FaceAsync(byte[] face, byte[] image, CancellationToken token) =>
        Colorizes ? (await client.Image2ImageAsync(image, "a colour photo, natural colours", null, token))[0]
        : face == null ? await client.ExtrasAsync(image, 1, true, token) : await client.SwapFaceAsync(face, image, token);

    /// <summary>The face of the first photo (or restored faces) on the target photo, or on each frame of the target video.</summary>
    async Task ProcessTargetAsync(CancellationToken token)
    {
        // Swapping needs a face photo, while restoring and colorizing do not.
        if (!RestoresFaces && Photos.Count == 0)
        {
            Logs.Add("Add a photo of the face first");
            return;
        }
        // The face is read once and reused for every frame.
        var face = RestoresFaces ? null : await File.ReadAllBytesAsync(Photos[0], token);
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "StableDiffusion")).FullName;
        // The clock time keeps runs apart: a run at 14:30:05 on clip.mp4 is named clip_143005.
        var name = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(VideoPath)}_{DateTime.Now:HHmmss}");
        Logs.Add($"{Path.GetFileName(VideoPath)}: {(Colorizes ? "colorizing" : RestoresFaces ? "restoring faces" : $"face of {Path.GetFileName(Photos[0])}")}");
        if (IsVideo(VideoPath))
        {
            var output = name + ".mp4";
            // Each frame passes through FaceAsync. With CutVideo set, the range bounds are passed;
            // otherwise they are null. Progress feeds both bars.
            await CLIToolBox.ProcessVideoFramesAsync(VideoPath, output, frame => FaceAsync(face, frame, token),
                CutVideo ? StartTimeTS : null, CutVideo ? EndTimeTS : null, p => ProgressValue = GlobalProgressValue = p, token);
            UpscaledVideoPath = output;
            Play(OutputVideoPlayer, output, DisplayOutputVideoTransportCallback);
        }
        else
        {
            var output = name + ".png";
            await File.WriteAllBytesAsync(output, await FaceAsync(face, await File.ReadAllBytesAsync(VideoPath, token), token), token);
            UpscaledVideoPath = output;
        }
        Logs.Add($"Saved {UpscaledVideoPath}");
    }

    /// <summary>Each photo enlarged twice, as a message.</summary>
    async Task UpscalePhotosAsync(CancellationToken token)
    {
        var photos = Photos.ToList();
        for (var i = 0; i < photos.Count; i++)
        {
            // The result is written beside the source, so cat.jpg becomes cat_2x.png.
            var output = Path.Combine(Path.GetDirectoryName(photos[i]), $"{Path.GetFileNameWithoutExtension(photos[i])}_2x.png");
            await File.WriteAllBytesAsync(output, await client.ExtrasAsync(await File.ReadAllBytesAsync(photos[i], token), 2, false, token), token);
            AddMessage(Path.GetFileName(photos[i]), [output]);
            // With three photos, the bar reads about 33, then 67, then 100.
            GlobalProgressValue = (i + 1) * 100.0 / photos.Count;
        }
        // Reached only when every photo succeeded. A failure or a cancel leaves the list in place
        // for another try.
        Photos.Clear();
    }

    /// <summary>Images from the prompt (from the first photo, when there is one), as a message.</summary>
    async Task GenerateAsync(CancellationToken token)
    {
        // The input is cleared only after the images are saved, so a failure keeps the prompt.
        var prompt = InputMessage;
        // The count applies only to text-to-image. The img2img call takes no count.
        var count = GenerationModeIndex == 1 ? 4 : 1;
        var images = Photos.Count > 0
            ? await client.Image2ImageAsync(await File.ReadAllBytesAsync(Photos[0], token), prompt, InputMessageNegative, token)
            : await client.Text2ImageAsync(prompt, InputMessageNegative, 512, 512, count, token);
        // Each image gets a GUID file name in the shared temp folder, so runs do not overwrite
        // earlier results.
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "StableDiffusion")).FullName;
        var paths = new List<string>();
        foreach (var image in images)
        {
            var path = Path.Combine(folder, $"{Guid.NewGuid():N}.png");
            await File.WriteAllBytesAsync(path, image, token);
            paths.Add(path);
        }
        AddMessage(prompt, paths.ToArray());
        InputMessage = "";
    }

    void AddMessage(string text, string[] images)
    {
        // Message holds the latest entry, which SaveAsync falls back on when there is no target
        // result.
        Message = new MessageItem { Message = text, ImagePath = images, IsSystemMessage = true };
        Messages.Add(Message);
    }

    void Close()
    {
        // Cancels any running send before clearing the inputs. Messages are kept, since
        // ResetCommand is what clears them.
        _cts?.Cancel();
        VideoPlayer?.Pause();
        OutputVideoPlayer?.Pause();
        HideVideoTransportCallback?.Invoke();
        HideOutputVideoTransportCallback?.Invoke();
        // Setting VideoPath and clearing Photos both raise the drop properties again.
        VideoPath = UpscaledVideoPath = VideoSize = null;
        Photos.Clear();
        Logs.Clear();
    }

    async Task PickAsync(bool photos)
    {
        // Photos mode takes several images. Otherwise a single image or video becomes the target,
        // and the null that a cancelled picker gives is skipped.
        if (photos)
            foreach (var path in await GlobalApp.PickFilePathsAsync(ImageExtensions)) AddPhoto(path);
        else if (await GlobalApp.PickFilePathAsync([.. ImageExtensions, .. VideoExtensions]) is { } path)
            await SetTargetAsync(path);
    }

    async Task SaveAsync()
    {
        // The target result comes first, then the first image of the last message. For example,
        // x.png is offered as a "PNG" file of type .png.
        var result = UpscaledVideoPath ?? Message?.ImagePath?.FirstOrDefault();
        if (result == null) return;
        await GlobalApp.SaveCopyAsAsync(result, Path.GetFileNameWithoutExtension(result), Path.GetExtension(result).TrimStart('.').ToUpperInvariant(), Path.GetExtension(result));
    }
}
