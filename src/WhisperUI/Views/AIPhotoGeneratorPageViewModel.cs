/*
 * Makes an image from a prompt through the image generation service, or edits an input image with
 * the prompt. The prompt gets the chosen style appended, and the aspect ratio and quality give the
 * size and level. The LLM can rewrite the prompt first; that and generation share CanGenerate,
 * which is raised again whenever IsBusy, PromptText or IsEnhancing changes. Each generated image
 * goes to a temporary PNG, becomes the shown image and is put first in the history. Reset cancels
 * a running generation and clears the inputs.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>The AI photo generator: a prompt (which the LLM can enrich), a style, an aspect ratio and a quality make an
/// image through the image generation service (an input image is edited instead); the session's images stay in a history.</summary>
public class AIPhotoGeneratorPageViewModel : ImagePromptViewModelBase
{
    readonly ImageGenerationClient client;
    readonly ILLMChatClient chatClient;
    readonly ICustomEvent customEvent;

    public AIPhotoGeneratorPageViewModel(ImageGenerationClient client, ILLMChatClient chatClient, ICustomEvent customEvent)
    {
        this.client = client;
        this.chatClient = chatClient;
        this.customEvent = customEvent;
        ImageHistory.CollectionChanged += (a, b) => RaisePropertyChanged(nameof(HasHistory));
        PropertyChanged += (a, b) =>
        {
            // CanGenerate and CanEnhancePrompt are computed from these three, so they must be
            // raised here for bound buttons to update.
            if (b.PropertyName is nameof(IsBusy) or nameof(PromptText) or nameof(IsEnhancing))
            {
                RaisePropertyChanged(nameof(CanGenerate));
                RaisePropertyChanged(nameof(CanEnhancePrompt));
            }
            if (b.PropertyName == nameof(IsBusy)) OnBusyStateChanged?.Invoke();
        };
        GenerateCommand = new SimpleCommand(async _ => await GenerateAsync());
        EnhancePromptCommand = new SimpleCommand(async _ => await EnhancePromptAsync());
        ResetCommand = new SimpleCommand(_ => Reset());
        // An index outside the history is ignored.
        SelectHistoryItemCommand = new XamlCommand<int>(i => { if (i >= 0 && i < ImageHistory.Count) GeneratedImagePath = ImageHistory[i].Path; });
    }

    public Action OnImageGenerated { get; set; }
    public Action OnFABMenuToggled { get; set; }
    public Action OnBusyStateChanged { get; set; }

    public SimpleCommand GenerateCommand { get; }
    public SimpleCommand EnhancePromptCommand { get; }
    public SimpleCommand ResetCommand { get; }
    public XamlCommand<int> SelectHistoryItemCommand { get; }

    public ObservableCollection<StylePresetItem> StylePresets { get; } =
        [new("photo", "Photo", "\uE722"), new("cinematic", "Cinematic", "\uE714"), new("anime", "Anime", "\uE76E"), new("3d", "3D render", "\uF158")];

    public ObservableCollection<StylePresetItem> StylePresetsRow2 { get; } =
        [new("oil", "Oil painting", "\uE790"), new("watercolor", "Watercolor", "\uE771"), new("sketch", "Sketch", "\uEE56"), new("pixel", "Pixel art", "\uF0E2")];

    public ObservableCollection<ImageHistoryItem> ImageHistory { get; } = new();

    string _elapsedTimeText;
    public string ElapsedTimeText { get => _elapsedTimeText; set => Set(ref _elapsedTimeText, value); }

    public bool HasHistory => ImageHistory.Count > 0;

    bool _isEnhancing, _isFABMenuOpen, _is1x1 = true, _is16x9, _is9x16;
    public bool IsEnhancing { get => _isEnhancing; set => Set(ref _isEnhancing, value); }
    public bool CanGenerate => !IsBusy && !IsEnhancing && PromptText.IsNotEmptyItems();
    public bool CanEnhancePrompt => CanGenerate;

    public bool IsFABMenuOpen
    {
        get => _isFABMenuOpen;
        set
        {
            if (Set(ref _isFABMenuOpen, value)) OnFABMenuToggled?.Invoke();
        }
    }

    public bool IsAspectRatio1x1 { get => _is1x1; set => SetAspect(ref _is1x1, value); }
    public bool IsAspectRatio16x9 { get => _is16x9; set => SetAspect(ref _is16x9, value); }
    public bool IsAspectRatio9x16 { get => _is9x16; set => SetAspect(ref _is9x16, value); }

    void SetAspect(ref bool field, bool value, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
    {
        if (value)
        {
            // Turning one ratio on clears all three first, so at most one is set. Turning one off
            // clears only it, which leaves none set and ImageSize at 1024x1024.
            _is1x1 = _is16x9 = _is9x16 = false;
            RaisePropertyChanged(nameof(IsAspectRatio1x1));
            RaisePropertyChanged(nameof(IsAspectRatio16x9));
            RaisePropertyChanged(nameof(IsAspectRatio9x16));
        }
        // Because the field was cleared above, Set sees a change and raises it even when it was
        // already true.
        Set(name, ref field, value);
    }

    /// <summary>The image size of the chosen aspect ratio.</summary>
    public string ImageSize => IsAspectRatio16x9 ? "1536x1024" : IsAspectRatio9x16 ? "1024x1536" : "1024x1024";

    /// <summary>0-100: low below a third, high above two thirds, else medium.</summary>
    double _quality = 50;
    public double Quality { get => _quality; set { Set(ref _quality, value); RaisePropertyChanged(nameof(QualityDisplayText)); } }

    /// <summary>
    /// For example, 20 is low, 50 is medium and 80 is high; values equal to 33.33… or 66.66… are
    /// medium.
    /// </summary>
    public string QualityLevel => Quality < 100 / 3.0 ? "low" : Quality > 200 / 3.0 ? "high" : "medium";
    /// <summary>
    /// Capitalises the level, e.g. "medium" becomes "Medium".
    /// </summary>
    public string QualityDisplayText => char.ToUpper(QualityLevel[0]) + QualityLevel[1..];

    public StylePresetItem SelectedStyle => StylePresets.Concat(StylePresetsRow2).FirstOrDefault(s => s.IsSelected);

    /// <summary>After a click, whose toggle has already set (or cleared) the style's IsSelected through its TwoWay binding:
    /// clears the other styles.</summary>
    public void SelectStylePreset(string key)
    {
        // The clicked style keeps the state its toggle gave it, and every other style is cleared.
        // For example, switching Anime on leaves only Anime selected; switching it off, or passing
        // null, leaves none.
        foreach (var style in StylePresets.Concat(StylePresetsRow2)) style.IsSelected = style.Key == key && style.IsSelected;
    }

    /// <summary>The prompt sent: the text, in the chosen style.</summary>
    public string FullPrompt => SelectedStyle == null ? PromptText : $"{PromptText}, in the style of {SelectedStyle.DisplayName.ToLowerInvariant()}";

    /// <summary>The LLM rewrites the prompt as a more vivid, detailed image description.</summary>
    public async Task EnhancePromptAsync()
    {
        if (!CanEnhancePrompt) return;
        IsEnhancing = true;
        try
        {
            // Surrounding whitespace and quotes are trimmed from the reply; on failure the prompt
            // is left unchanged.
            PromptText = (await chatClient.AskAsync([
                new ChatTurn("system", "Rewrite the user's image prompt as one vivid, specific image description. Reply with the prompt only."),
                new ChatTurn("user", PromptText)])).Trim().Trim('"');
        }
        catch (Exception e)
        {
            StatusText = e.Message;
        }
        finally
        {
            IsEnhancing = false;
        }
    }

    public async Task GenerateAsync()
    {
        if (!CanGenerate) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("AIPhotoGeneratorPageViewModel_Generate");
        // A new token for each run is what Reset cancels.
        _cts = new CancellationTokenSource();
        var watch = Stopwatch.StartNew();
        RelativeProgress?.Start();
        StatusText = HasInputImage ? "Editing..." : "Generating...";
        try
        {
            // An edit sends the input image's bytes and the prompt only; size and quality are used
            // only for a new image.
            var image = HasInputImage
                ? await client.EditAsync(await File.ReadAllBytesAsync(InputImagePath), FullPrompt, _cts.Token)
                : await client.GenerateAsync(FullPrompt, ImageSize, _cts.Token, QualityLevel);
            var path = "png".GetTmpFileWithExtension();
            await File.WriteAllBytesAsync(path, image);
            GeneratedImagePath = path;
            ImageHistory.Insert(0, new ImageHistoryItem(path));
            // Newest first; the indexes are renumbered so each item's Index matches its place,
            // which SelectHistoryItemCommand uses.
            for (var i = 0; i < ImageHistory.Count; i++) ImageHistory[i].Index = i;
            ElapsedTimeText = $"{watch.Elapsed.TotalSeconds:0.0} s";
            StatusText = "";
            OnImageGenerated?.Invoke();
        }
        catch (Exception e)
        {
            // A cancellation from Reset shows "Cancelled" instead of the exception message.
            StatusText = e is OperationCanceledException ? "Cancelled" : e.Message;
        }
        finally
        {
            RelativeProgress?.Stop();
        }
    }

    void Reset()
    {
        _cts?.Cancel();
        PromptText = StatusText = ElapsedTimeText = "";
        InputImagePath = GeneratedImagePath = null;
        // A null key matches no style, so every style is cleared.
        SelectStylePreset(null);
    }
}
