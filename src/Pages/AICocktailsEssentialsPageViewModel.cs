using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using ParallaxGalleryControl;
using WhisperUI.Models;

namespace WhisperUI;

/// <summary>Browses the cocktail catalogue shipped with the app and chats about the cocktail shown with the LLM
/// (the shared chat client).</summary>
public class AICocktailsEssentialsPageViewModel : ViewModelBase
{
    readonly ILLMChatClient chatClient;
    readonly ICustomEvent customEvent;
    List<CocktailItem> _all = new();
    CocktailItem _selectedCocktail;
    string _searchText, _userMessage, _statusText;
    bool _isHistoryExpanded, _isInstructionsExpanded, _isExploreExpanded, _isChatOpen, _isAIThinking;

    public RelativeProgressBar RelativeProgress { get; set; }

    /// <summary>Plays the page's flip animation (which also turns the card).</summary>
    public Action FlipCardCallback { get; set; }

    public ObservableCollection<CocktailItem> FilteredCocktails { get; } = new();
    public ObservableCollection<CocktailChatMessage> ChatMessages { get; } = new();

    public SimpleCommand FlipCardCommand { get; }
    public SimpleCommand PreviousCocktailCommand { get; }
    public SimpleCommand NextCocktailCommand { get; }
    public SimpleCommand ToggleHistoryCommand { get; }
    public SimpleCommand ToggleInstructionsCommand { get; }
    public SimpleCommand ToggleChatCommand { get; }
    public SimpleCommand SendMessageCommand { get; }

    public static string CataloguePath => Path.Combine(AppContext.BaseDirectory, "Pages", "cocktails.json");

    public AICocktailsEssentialsPageViewModel(ILLMChatClient chatClient, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        this.chatClient = chatClient;
        this.customEvent = customEvent;
        FlipCardCommand = new SimpleCommand(_ =>
        {
            if (FlipCardCallback != null) FlipCardCallback();
            else if (SelectedCocktail != null) SelectedCocktail.IsFlipped = !SelectedCocktail.IsFlipped;
        });
        PreviousCocktailCommand = new SimpleCommand(_ => Move(-1));
        NextCocktailCommand = new SimpleCommand(_ => Move(1));
        ToggleHistoryCommand = new SimpleCommand(_ => IsHistoryExpanded = !IsHistoryExpanded);
        ToggleInstructionsCommand = new SimpleCommand(_ => IsInstructionsExpanded = !IsInstructionsExpanded);
        ToggleChatCommand = new SimpleCommand(_ => IsChatOpen = !IsChatOpen);
        SendMessageCommand = new SimpleCommand(async _ => await SendMessageAsync());
    }

    public CocktailItem SelectedCocktail
    {
        get => _selectedCocktail;
        set
        {
            var previous = _selectedCocktail;
            if (!Set(ref _selectedCocktail, value)) return;
            if (previous != null) previous.IsSelected = false;
            if (value != null) value.IsSelected = true;
            RaisePropertyChanged(nameof(SelectedCocktailIndex));
            RaisePropertyChanged(nameof(CocktailCountText));
        }
    }

    public int SelectedCocktailIndex => FilteredCocktails.IndexOf(SelectedCocktail);
    public string CocktailCountText => string.Format(Extension.Translate("Cocktails_Count"), SelectedCocktailIndex + 1, FilteredCocktails.Count);

    public string SearchText
    {
        get => _searchText;
        set { if (Set(ref _searchText, value)) Filter(); }
    }

    public bool IsHistoryExpanded { get => _isHistoryExpanded; set => Set(ref _isHistoryExpanded, value); }
    public bool IsInstructionsExpanded { get => _isInstructionsExpanded; set => Set(ref _isInstructionsExpanded, value); }
    public bool IsExploreExpanded { get => _isExploreExpanded; set => Set(ref _isExploreExpanded, value); }
    public bool IsChatOpen { get => _isChatOpen; set => Set(ref _isChatOpen, value); }
    public bool IsAIThinking { get => _isAIThinking; set => Set(ref _isAIThinking, value); }
    public string UserMessage { get => _userMessage; set => Set(ref _userMessage, value); }
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }

    public override async Task LoadAsync()
    {
        if (_all.Count > 0) return;
        using var busy = MakeBusy();
        _all = (await File.ReadAllTextAsync(CataloguePath)).FromJSONObject<List<CocktailItem>>();
        Filter();
    }

    /// <summary>Keeps the cocktails whose name or ingredients hold the search text.</summary>
    void Filter()
    {
        var search = SearchText?.Trim() ?? "";
        FilteredCocktails.Clear();
        foreach (var cocktail in _all)
        {
            cocktail.IsVisible = search.Length == 0 || cocktail.Title.Contains(search, StringComparison.OrdinalIgnoreCase)
                || cocktail.Ingredients.Any(i => i.Contains(search, StringComparison.OrdinalIgnoreCase));
            if (cocktail.IsVisible) FilteredCocktails.Add(cocktail);
        }
        if (!FilteredCocktails.Contains(SelectedCocktail)) SelectedCocktail = FilteredCocktails.FirstOrDefault();
        RaisePropertyChanged(nameof(SelectedCocktailIndex));
        RaisePropertyChanged(nameof(CocktailCountText));
    }

    /// <summary>The previous or next cocktail, going round at the ends.</summary>
    void Move(int step)
    {
        if (FilteredCocktails.Count == 0) return;
        SelectedCocktail = FilteredCocktails[(SelectedCocktailIndex + step + FilteredCocktails.Count) % FilteredCocktails.Count];
    }

    public async Task SendMessageAsync()
    {
        var text = UserMessage?.Trim();
        if (text.IsEmptyItems() || IsAIThinking) return;
        using var op = customEvent.StartOp("AICocktailsEssentialsPageViewModel_Send");
        UserMessage = string.Empty;
        var turns = new List<ChatTurn>();
        if (SelectedCocktail is CocktailItem c)
            turns.Add(new ChatTurn("system", $"You are a friendly bartender. The user is looking at the {c.Title}: ingredients {string.Join(", ", c.Ingredients)}; "
                + $"method: {c.Instructions}; history: {c.History}; tasting note: {c.TastingNote}."));
        turns.AddRange(ChatMessages.Select(m => new ChatTurn(m.IsFromUser ? "user" : "assistant", m.Content)));
        turns.Add(new ChatTurn("user", text));
        ChatMessages.Add(new CocktailChatMessage { IsFromUser = true, Content = text });
        IsAIThinking = true;
        RelativeProgress?.Start();
        try
        {
            ChatMessages.Add(new CocktailChatMessage { Content = (await chatClient.AskAsync(turns)).Trim() });
            StatusText = string.Empty;
        }
        catch (Exception e)
        {
            StatusText = e.Message;
            e.TrackError();
        }
        finally
        {
            IsAIThinking = false;
            RelativeProgress?.Stop();
        }
    }
}
