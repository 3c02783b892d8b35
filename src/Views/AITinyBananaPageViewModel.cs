using dalnefen.Toolkit14;
using Microsoft.UI.Xaml.Media.Imaging;
using ParallaxGalleryControl;

namespace WhisperUI;

/// <summary>An image from a prompt, or the input image edited by the prompt, through the image generation service.</summary>
public class AITinyBananaPageViewModel : ViewModelBase
{
    readonly ImageGenerationClient client;
    readonly ICustomEvent customEvent;
    CancellationTokenSource _cts;

    public AITinyBananaPageViewModel(ImageGenerationClient client, ICustomEvent customEvent)
    {
        this.client = client;
        this.customEvent = customEvent;
        GenerateCommand = new SimpleCommand(async p => await GenerateAsync(p as string ?? PromptText));
        CancelCommand = new SimpleCommand(_ => _cts?.Cancel());
        BrowseInputImageCommand = new SimpleCommand(async _ => await BrowseInputImageAsync());
        ClearInputImageCommand = new SimpleCommand(_ => InputImagePath = null);
        SaveImageCommand = new SimpleCommand(async _ => await SaveImageAsync());
        CopyImageCommand = new SimpleCommand(async _ => await CopyImageAsync());
        ResetCommand = new SimpleCommand(_ => { _cts?.Cancel(); InputImagePath = GeneratedImagePath = null; PromptText = StatusText = ""; });
    }

    public Func<XamlRoot> GetXamlRootCallback { get; set; }

    public IRelativeProgressBar RelativeProgress { get; set; }

    public SimpleCommand GenerateCommand { get; }
    public SimpleCommand CancelCommand { get; }
    public SimpleCommand BrowseInputImageCommand { get; }
    public SimpleCommand ClearInputImageCommand { get; }
    public SimpleCommand SaveImageCommand { get; }
    public SimpleCommand CopyImageCommand { get; }
    public SimpleCommand ResetCommand { get; }

    string _promptText = "", _statusText, _inputImagePath, _generatedImagePath;
    public string PromptText { get => _promptText; set => Set(ref _promptText, value); }
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }

    public string InputImagePath
    {
        get => _inputImagePath;
        set
        {
            Set(ref _inputImagePath, value);
            foreach (var name in new[] { nameof(InputImageSource), nameof(HasInputImage), nameof(InputImageDisplayName) }) RaisePropertyChanged(name);
        }
    }

    public string GeneratedImagePath
    {
        get => _generatedImagePath;
        set
        {
            Set(ref _generatedImagePath, value);
            foreach (var name in new[] { nameof(GeneratedImageSource), nameof(HasGeneratedImage), nameof(ShowPlaceholder) }) RaisePropertyChanged(name);
        }
    }

    public ImageSource InputImageSource => InputImagePath == null ? null : new BitmapImage(new Uri(InputImagePath));
    public ImageSource GeneratedImageSource => GeneratedImagePath == null ? null : new BitmapImage(new Uri(GeneratedImagePath));
    public bool HasInputImage => InputImagePath != null;
    public bool HasGeneratedImage => GeneratedImagePath != null;
    public bool ShowPlaceholder => !HasGeneratedImage;
    public string InputImageDisplayName => Path.GetFileName(InputImagePath);

    /// <summary>Generates from the prompt (editing the input image, when there is one) into a temp PNG.</summary>
    public async Task GenerateAsync(string prompt)
    {
        if (IsBusy || prompt.IsEmptyItems()) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("AITinyBananaPageViewModel_Generate");
        _cts = new CancellationTokenSource();
        RelativeProgress?.Start();
        StatusText = HasInputImage ? "Editing..." : "Generating...";
        try
        {
            var image = HasInputImage
                ? await client.EditAsync(await File.ReadAllBytesAsync(InputImagePath), prompt, _cts.Token)
                : await client.GenerateAsync(prompt, "1024x1024", _cts.Token);
            var path = "png".GetTmpFileWithExtension();
            await File.WriteAllBytesAsync(path, image);
            GeneratedImagePath = path;
            StatusText = "";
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

    async Task BrowseInputImageAsync()
    {
        if (await GlobalApp.PickFilePathAsync(".png", ".jpg", ".jpeg", ".webp") is { } path) InputImagePath = path;
    }

    async Task SaveImageAsync()
    {
        if (!HasGeneratedImage) return;
        await GlobalApp.SaveCopyAsAsync(GeneratedImagePath, "image", "PNG", ".png");
    }

    async Task CopyImageAsync()
    {
        if (!HasGeneratedImage) return;
        await GlobalApp.CopyImageToClipboardAsync(GeneratedImagePath);
        StatusText = "Copied".Translate();
    }
}
