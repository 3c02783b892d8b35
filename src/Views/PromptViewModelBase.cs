/*
 * Holds the view-model state that prompt-driven generation pages share: prompt and status text, an
 * optional input image picked from disk, and a cancellation source that derived classes create and
 * CancelCommand triggers. The image subclass adds a generated image path with save and copy
 * commands. Setting either path raises notifications for the properties computed from it, and
 * those properties build a new image source on each read.
 */
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml.Media.Imaging;
using ParallaxGalleryControl;

namespace WhisperUI;

/// <summary>What the generation pages share: the prompt, the status line, an optional input image and a cancel.</summary>
public abstract class PromptViewModelBase : ViewModelBase
{
    /// <summary>
    /// Derived classes create this; while it is null, CancelCommand does nothing.
    /// </summary>
    protected CancellationTokenSource _cts;

    protected PromptViewModelBase()
    {
        CancelCommand = new SimpleCommand(_ => _cts?.Cancel());
        BrowseInputImageCommand = new SimpleCommand(async _ => await BrowseInputImageAsync());
        ClearInputImageCommand = new SimpleCommand(_ => InputImagePath = null);
    }

    public Func<XamlRoot> GetXamlRootCallback { get; set; }

    public IRelativeProgressBar RelativeProgress { get; set; }

    public SimpleCommand CancelCommand { get; }
    public SimpleCommand BrowseInputImageCommand { get; }
    public SimpleCommand ClearInputImageCommand { get; }

    /// <summary>
    /// Only the prompt starts as an empty string; the status and the input path start null.
    /// </summary>
    string _promptText = "", _statusText, _inputImagePath;
    public string PromptText { get => _promptText; set => Set(ref _promptText, value); }
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }

    public string InputImagePath
    {
        get => _inputImagePath;
        set
        {
            Set(ref _inputImagePath, value);
            // The three dependents are computed from the path, so without these notifications
            // bindings to them would keep showing the old image and name.
            foreach (var name in new[] { nameof(InputImageSource), nameof(HasInputImage), nameof(InputImageDisplayName) }) RaisePropertyChanged(name);
        }
    }

    /// <summary>
    /// A new BitmapImage is built on every read, and the Uri constructor throws on a path that is
    /// not absolute.
    /// </summary>
    public ImageSource InputImageSource => InputImagePath == null ? null : new BitmapImage(new Uri(InputImagePath));
    public bool HasInputImage => InputImagePath != null;
    /// <summary>
    /// Path.GetFileName returns null for a null path, so the name is empty when no image is set.
    /// </summary>
    public string InputImageDisplayName => Path.GetFileName(InputImagePath);

    async Task BrowseInputImageAsync()
    {
        // A cancelled pick returns null and leaves the current image in place.
        if (await GlobalApp.PickFilePathAsync(".png", ".jpg", ".jpeg", ".webp") is { } path) InputImagePath = path;
    }
}

/// <summary>A generation page whose result is an image, which is saved or copied.</summary>
public abstract class ImagePromptViewModelBase : PromptViewModelBase
{
    protected ImagePromptViewModelBase()
    {
        SaveImageCommand = new SimpleCommand(async _ => await SaveImageAsync());
        CopyImageCommand = new SimpleCommand(async _ => await CopyImageAsync());
    }

    public SimpleCommand SaveImageCommand { get; }
    public SimpleCommand CopyImageCommand { get; }

    string _generatedImagePath;
    public string GeneratedImagePath
    {
        get => _generatedImagePath;
        set
        {
            Set(ref _generatedImagePath, value);
            // ShowPlaceholder is listed as well, since it is the negation of HasGeneratedImage.
            foreach (var name in new[] { nameof(GeneratedImageSource), nameof(HasGeneratedImage), nameof(ShowPlaceholder) }) RaisePropertyChanged(name);
        }
    }

    public ImageSource GeneratedImageSource => GeneratedImagePath == null ? null : new BitmapImage(new Uri(GeneratedImagePath));
    public bool HasGeneratedImage => GeneratedImagePath != null;
    public bool ShowPlaceholder => !HasGeneratedImage;

    async Task SaveImageAsync()
    {
        // With no image, saving does nothing, with no prompt or message.
        if (!HasGeneratedImage) return;
        await GlobalApp.SaveCopyAsAsync(GeneratedImagePath, "image", "PNG", ".png");
    }

    async Task CopyImageAsync()
    {
        if (!HasGeneratedImage) return;
        await GlobalApp.CopyImageToClipboardAsync(GeneratedImagePath);
        // The status is set only after the copy completes without throwing.
        StatusText = "Copied".Translate();
    }
}
