using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml.Media.Imaging;
using ParallaxGalleryControl;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI;

/// <summary>Several photos edited by one prompt through the image generation service: one result per photo, browsed
/// one at a time.</summary>
public class AIPhotoOpsPageViewModel : ViewModelBase
{
    static readonly string[] ImageExtensions = [".png", ".jpg", ".jpeg", ".webp"];

    readonly ImageGenerationClient client;
    readonly ICustomEvent customEvent;
    CancellationTokenSource _cts;

    public AIPhotoOpsPageViewModel(ImageGenerationClient client, ICustomEvent customEvent)
    {
        this.client = client;
        this.customEvent = customEvent;
        InputImages.CollectionChanged += (a, b) => RaisePropertyChanged(nameof(HasInputImages));
        Outputs.CollectionChanged += (a, b) => RaiseOutput();
        LoadImagesCommand = new SimpleCommand(async _ => await LoadImagesAsync());
        RemoveSelectedInputCommand = new SimpleCommand(_ => { if (SelectedInputImage != null) InputImages.Remove(SelectedInputImage); });
        ClearInputsCommand = new SimpleCommand(_ => InputImages.Clear());
        ProcessCommand = new SimpleCommand(async _ => await ProcessAsync());
        CancelCommand = new SimpleCommand(_ => _cts?.Cancel());
        NextOutputCommand = new SimpleCommand(_ => { if (CanGoNext) OutputIndex++; });
        PreviousOutputCommand = new SimpleCommand(_ => { if (CanGoPrevious) OutputIndex--; });
        SaveImageCommand = new SimpleCommand(async _ => await SaveImageAsync());
        SaveAllImagesCommand = new SimpleCommand(async _ => await SaveAllImagesAsync());
        CopyImageCommand = new SimpleCommand(async _ => await CopyImageAsync());
        ResetCommand = new SimpleCommand(_ => { _cts?.Cancel(); InputImages.Clear(); Outputs.Clear(); UserPrompt = StatusText = ""; });
    }

    public Func<XamlRoot> GetXamlRootCallback { get; set; }

    public IRelativeProgressBar RelativeProgress { get; set; }

    public SimpleCommand LoadImagesCommand { get; }
    public SimpleCommand RemoveSelectedInputCommand { get; }
    public SimpleCommand ClearInputsCommand { get; }
    public SimpleCommand ProcessCommand { get; }
    public SimpleCommand CancelCommand { get; }
    public SimpleCommand NextOutputCommand { get; }
    public SimpleCommand PreviousOutputCommand { get; }
    public SimpleCommand SaveImageCommand { get; }
    public SimpleCommand SaveAllImagesCommand { get; }
    public SimpleCommand CopyImageCommand { get; }
    public SimpleCommand ResetCommand { get; }

    public ObservableCollection<InputImageItem> InputImages { get; } = new();

    /// <summary>The result files, one per input photo.</summary>
    public ObservableCollection<string> Outputs { get; } = new();

    InputImageItem _selectedInputImage;
    public InputImageItem SelectedInputImage { get => _selectedInputImage; set { Set(ref _selectedInputImage, value); RaisePropertyChanged(nameof(HasSelectedInput)); } }

    string _userPrompt = "", _statusText;
    public string UserPrompt { get => _userPrompt; set => Set(ref _userPrompt, value); }
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }

    int _outputIndex;
    public int OutputIndex { get => _outputIndex; set { Set(ref _outputIndex, value); RaiseOutput(); } }

    public bool HasInputImages => InputImages.Count > 0;
    public bool HasSelectedInput => SelectedInputImage != null;
    public bool HasOutputImage => Outputs.Count > 0;
    public bool HasMultipleOutputs => Outputs.Count > 1;
    public bool ShowPlaceholder => !HasOutputImage;
    public bool CanGoNext => OutputIndex < Outputs.Count - 1;
    public bool CanGoPrevious => OutputIndex > 0;
    public string CurrentOutputPath => HasOutputImage ? Outputs[Math.Min(OutputIndex, Outputs.Count - 1)] : null;
    public ImageSource CurrentOutputImageSource => CurrentOutputPath == null ? null : new BitmapImage(new Uri(CurrentOutputPath));
    public string OutputIndexDisplay => HasOutputImage ? $"{OutputIndex + 1} / {Outputs.Count}" : "";

    void RaiseOutput()
    {
        foreach (var name in new[] { nameof(HasOutputImage), nameof(HasMultipleOutputs), nameof(ShowPlaceholder), nameof(CanGoNext), nameof(CanGoPrevious),
            nameof(CurrentOutputPath), nameof(CurrentOutputImageSource), nameof(OutputIndexDisplay) })
            RaisePropertyChanged(name);
    }

    public void AddImages(IEnumerable<string> paths)
    {
        foreach (var path in paths.Where(p => ImageExtensions.Contains(Path.GetExtension(p).ToLowerInvariant())))
            if (InputImages.All(i => i.FilePath != path)) InputImages.Add(new InputImageItem(path));
    }

    public async Task HandleDropAsync(DataPackageView view)
    {
        if (view.Contains(StandardDataFormats.StorageItems)) AddImages((await view.GetStorageItemsAsync()).Select(i => i.Path));
    }

    /// <summary>Edits each input photo by the prompt; the results replace the previous ones.</summary>
    public async Task ProcessAsync()
    {
        if (IsBusy || !HasInputImages || UserPrompt.IsEmptyItems()) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("AIPhotoOpsPageViewModel_Process");
        _cts = new CancellationTokenSource();
        Outputs.Clear();
        RelativeProgress?.Start();
        try
        {
            foreach (var input in InputImages.ToList())
            {
                StatusText = $"{Outputs.Count + 1} / {InputImages.Count}: {input.FileName}";
                var path = "png".GetTmpFileWithExtension();
                await File.WriteAllBytesAsync(path, await client.EditAsync(await File.ReadAllBytesAsync(input.FilePath), UserPrompt, _cts.Token));
                Outputs.Add(path);
            }
            OutputIndex = 0;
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

    async Task LoadImagesAsync()
    {
        AddImages(await GlobalApp.PickFilePathsAsync(ImageExtensions));
    }

    async Task SaveImageAsync()
    {
        if (!HasOutputImage) return;
        await GlobalApp.SaveCopyAsAsync(CurrentOutputPath, "image", "PNG", ".png");
    }

    async Task SaveAllImagesAsync()
    {
        if (!HasOutputImage) return;
        if (await GlobalApp.PickFolderPathAsync() is not { } folder) return;
        for (var i = 0; i < Outputs.Count; i++) File.Copy(Outputs[i], Path.Combine(folder, $"image_{i + 1}.png"), true);
        StatusText = folder;
    }

    async Task CopyImageAsync()
    {
        if (!HasOutputImage) return;
        await GlobalApp.CopyImageToClipboardAsync(CurrentOutputPath);
        StatusText = "Copied".Translate();
    }
}
