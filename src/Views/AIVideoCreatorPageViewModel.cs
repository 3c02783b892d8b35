/*
 * Turns a prompt, and optionally an input image, into a short MP4 through VideoGenerationClient,
 * then writes it to a temp file. A looping player for that file is handed to the page through
 * SetMediaPlayerCallback. The finished video can then be saved elsewhere or copied to the
 * clipboard as a file.
 */
using dalnefen.Toolkit14;
using Windows.ApplicationModel.DataTransfer;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.Storage;

namespace WhisperUI;

/// <summary>A short video from a prompt (starting from the input image, when there is one) through the video service.</summary>
public class AIVideoCreatorPageViewModel : PromptViewModelBase
{
    readonly VideoGenerationClient client;
    readonly ICustomEvent customEvent;

    public AIVideoCreatorPageViewModel(VideoGenerationClient client, ICustomEvent customEvent)
    {
        this.client = client;
        this.customEvent = customEvent;
        PropertyChanged += (a, b) =>
        {
            // CanGenerate depends on both IsBusy and PromptText, so a change to either raises it
            // again.
            if (b.PropertyName is nameof(IsBusy) or nameof(PromptText)) RaisePropertyChanged(nameof(CanGenerate));
        };
        GenerateCommand = new SimpleCommand(async _ => await GenerateAsync());
        SaveVideoCommand = new SimpleCommand(async _ => await SaveVideoAsync());
        CopyVideoCommand = new SimpleCommand(async _ => await CopyVideoAsync());
        // Reset cancels any running generation and clears the input image, the video and the
        // prompt.
        ResetCommand = new SimpleCommand(_ => { _cts?.Cancel(); InputImagePath = VideoPath = null; PromptText = ""; });
    }

    /// <summary>Hands the player of the generated video to the page.</summary>
    public Action<MediaPlayer> SetMediaPlayerCallback { get; set; }

    public SimpleCommand GenerateCommand { get; }
    public SimpleCommand SaveVideoCommand { get; }
    public SimpleCommand CopyVideoCommand { get; }
    public SimpleCommand ResetCommand { get; }

    string _videoPath;

    /// <summary>
    /// Setting the path also raises HasVideo, which guards saving and copying.
    /// </summary>
    public string VideoPath { get => _videoPath; set { Set(ref _videoPath, value); RaisePropertyChanged(nameof(HasVideo)); } }

    public bool HasVideo => VideoPath != null;
    public bool CanGenerate => !IsBusy && PromptText.IsNotEmptyItems();

    public async Task GenerateAsync()
    {
        if (!CanGenerate) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("AIVideoCreatorPageViewModel_Generate");
        _cts = new CancellationTokenSource();
        RelativeProgress?.Start();
        try
        {
            var image = HasInputImage ? await File.ReadAllBytesAsync(InputImagePath) : null;
            // Progress values are shown as whole percentages: 37.6 shows as "38%". The requested
            // size is 1280x720.
            var video = await client.GenerateAsync(PromptText, image, "1280x720", 4, p => StatusText = $"{p:0}%", _cts.Token);
            var path = "mp4".GetTmpFileWithExtension();
            await File.WriteAllBytesAsync(path, video);
            VideoPath = path;
            StatusText = "";
            // A new player is created for each result and only after success. It starts at once
            // and loops.
            SetMediaPlayerCallback?.Invoke(new MediaPlayer { Source = MediaSource.CreateFromUri(new Uri(path)), AutoPlay = true, IsLoopingEnabled = true });
        }
        catch (Exception e)
        {
            StatusText = e is OperationCanceledException ? "Cancelled" : e.Message;
        }
        finally
        {
            RelativeProgress?.Stop();
        }
    }

    async Task SaveVideoAsync()
    {
        if (!HasVideo) return;
        // Offers the video for saving under the suggested name "video" as MP4.
        await GlobalApp.SaveCopyAsAsync(VideoPath, "video", "MP4", ".mp4");
    }

    async Task CopyVideoAsync()
    {
        if (!HasVideo) return;
        // The video goes on the clipboard as a storage item, so pasting gives the file itself, not
        // its path as text.
        var package = new DataPackage();
        package.SetStorageItems([await StorageFile.GetFileFromPathAsync(VideoPath)]);
        Clipboard.SetContent(package);
    }
}
