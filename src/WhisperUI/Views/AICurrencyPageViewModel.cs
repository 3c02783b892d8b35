/*
 * Converts an amount typed in the selected row into every other shown currency, and runs a chat
 * about currencies. LoadAsync reads the catalogue once and subscribes to each row's changes. It
 * then shows the saved codes and takes rates from the cached JSON, or fetches them when there is
 * no cache. SetRates rebuilds the rate table and calls Convert, which also runs when the selected
 * row's amount or selection changes and after the picker closes with Done. Evaluate parses the
 * typed text as arithmetic. AskAsync sends a system turn with the current rates, the chat so far
 * and the new question.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using dalnefen.Toolkit14;
using Newtonsoft.Json.Linq;
using WhisperUI.Models;

namespace WhisperUI;

/// <summary>The currency converter's settings: the exchange-rate source, its last answer, the rows shown.</summary>
public partial interface IAppSettings
{
    string CurrencyRatesUrl { get; set; }
    /// <summary>
    /// Holds the raw JSON text of the last successful fetch, parsed again by LoadAsync instead of
    /// fetching.
    /// </summary>
    string CurrencyRatesCache { get; set; }
    /// <summary>
    /// Codes in display order; codes that are not in the catalogue are skipped when shown.
    /// </summary>
    List<string> DisplayedCurrencyCodes { get; set; }
    string LastSelectedCurrencyCode { get; set; }
}

public partial class AppSettings
{
    /// <summary>
    /// The default source is USD-based; any source whose JSON has a "rates" object can be used.
    /// </summary>
    public string CurrencyRatesUrl { get => _store.Get(nameof(CurrencyRatesUrl), "https://open.er-api.com/v6/latest/USD"); set => _store.Set(nameof(CurrencyRatesUrl), value); }
    public string CurrencyRatesCache { get => _store.Get<string>(nameof(CurrencyRatesCache)); set => _store.Set(nameof(CurrencyRatesCache), value); }
    public List<string> DisplayedCurrencyCodes { get => _store.Get(nameof(DisplayedCurrencyCodes), new List<string> { "USD", "EUR", "GBP", "JPY", "CNY" }); set => _store.Set(nameof(DisplayedCurrencyCodes), value); }
    public string LastSelectedCurrencyCode { get => _store.Get<string>(nameof(LastSelectedCurrencyCode)); set => _store.Set(nameof(LastSelectedCurrencyCode), value); }
}

/// <summary>Converts the amount (or arithmetic) typed in the selected currency into every other shown currency at
/// the rates of the source in settings (JSON with a "rates" object against one base), and asks the LLM (the shared
/// chat client) for conversions, travel tips and rate insight.</summary>
public class AICurrencyPageViewModel : ViewModelBase
{
    static readonly HttpClient Http = new();
    readonly ILLMChatClient chatClient;
    readonly IAppSettings appSettings;
    readonly ICustomEvent customEvent;
    /// <summary>
    /// Units of each currency per one unit of the source's base currency; the base itself maps to
    /// 1.
    /// </summary>
    Dictionary<string, decimal> _rates = new();
    /// <summary>
    /// _converting stops Convert from re-entering itself, since writing a target's Amount raises
    /// PropertyChanged and a target that is also selected would call Convert again.
    /// </summary>
    bool _isRefreshing, _isChatExpanded, _isAIThinking, _converting;
    string _userMessage, _statusText, _lastUpdateText, _dataSourceText;

    public ObservableCollection<CurrencyRowItem> AllCurrencies { get; } = new();
    public ObservableCollection<CurrencyRowItem> DisplayedCurrencies { get; } = new();
    public ObservableCollection<CurrencyChatMessage> ChatMessages { get; } = new();

    public SimpleCommand RemoveCurrencyCommand { get; }
    public SimpleCommand AddCurrencyCommand { get; }
    public SimpleCommand RefreshRatesCommand { get; }
    public SimpleCommand ToggleChatCommand { get; }
    public SimpleCommand QuickConvertCommand { get; }
    public SimpleCommand TravelTipsCommand { get; }
    public SimpleCommand RateInsightCommand { get; }
    public SimpleCommand SendMessageCommand { get; }

    public static string CataloguePath => Path.Combine(AppContext.BaseDirectory, "Pages", "currencies.json");

    public AICurrencyPageViewModel(ILLMChatClient chatClient, IAppSettings appSettings, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        this.chatClient = chatClient;
        this.appSettings = appSettings;
        this.customEvent = customEvent;
        RemoveCurrencyCommand = new SimpleCommand(async item =>
        {
            // Remove is false for a row that is not shown, and then nothing is saved.
            if (item is CurrencyRowItem row && DisplayedCurrencies.Remove(row)) await SaveDisplayedCurrenciesAsync();
        });
        AddCurrencyCommand = new SimpleCommand(async _ => await AddCurrenciesAsync());
        RefreshRatesCommand = new SimpleCommand(async _ => await RefreshRatesAsync());
        ToggleChatCommand = new SimpleCommand(_ => IsChatExpanded = !IsChatExpanded);
        // An empty amount is sent as 1, and every other shown code is listed as a target.
        QuickConvertCommand = new SimpleCommand(async _ => await AskAsync(Selected is CurrencyRowItem s
            ? $"Convert {s.Amount.IfEmptyUse("1")} {s.Code} into {string.Join(", ", DisplayedCurrencies.Where(c => c != s).Select(c => c.Code))} and show the working."
            : "Which currencies can you convert?"));
        TravelTipsCommand = new SimpleCommand(async _ => await AskAsync($"Give me short money tips for travelling in {Selected?.Country ?? "another country"} ({Selected?.Code}): cash or card, tipping, fees."));
        RateInsightCommand = new SimpleCommand(async _ => await AskAsync($"Explain briefly what moves the {Selected?.Code ?? "USD"} exchange rate against {string.Join(", ", DisplayedCurrencies.Where(c => c != Selected).Select(c => c.Code))}."));
        SendMessageCommand = new SimpleCommand(async _ => await SendMessageAsync());
    }

    public bool IsRefreshing { get => _isRefreshing; set => Set(ref _isRefreshing, value); }
    public bool IsChatExpanded { get => _isChatExpanded; set => Set(ref _isChatExpanded, value); }
    public bool IsAIThinking { get => _isAIThinking; set => Set(ref _isAIThinking, value); }
    public string UserMessage { get => _userMessage; set => Set(ref _userMessage, value); }
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }
    public string LastUpdateText { get => _lastUpdateText; set => Set(ref _lastUpdateText, value); }
    public string DataSourceText { get => _dataSourceText; set => Set(ref _dataSourceText, value); }

    public string LastSelectedCurrencyCode
    {
        get => appSettings.LastSelectedCurrencyCode;
        set => appSettings.LastSelectedCurrencyCode = value;
    }

    /// <summary>
    /// The first shown row with IsSelected set; null when none is selected, which makes Convert do
    /// nothing.
    /// </summary>
    CurrencyRowItem Selected => DisplayedCurrencies.FirstOrDefault(c => c.IsSelected);

    public override async Task LoadAsync()
    {
        // Rows are read and subscribed to only on the first load, so later loads reuse them and
        // don't add a second handler.
        if (AllCurrencies.Count == 0)
        {
            foreach (var currency in (await File.ReadAllTextAsync(CataloguePath)).FromJSONObject<List<CurrencyRowItem>>())
            {
                currency.PropertyChanged += Currency_PropertyChanged;
                AllCurrencies.Add(currency);
            }
        }
        // The shown rows are the same objects as in AllCurrencies, so the handlers subscribed
        // above cover them.
        ShowCurrencies(appSettings.DisplayedCurrencyCodes);
        // With a cache, no request is made on load; rates change only through RefreshRatesAsync.
        if (appSettings.CurrencyRatesCache.IsNotEmptyItems()) SetRates(JObject.Parse(appSettings.CurrencyRatesCache));
        else await RefreshRatesAsync();
    }

    void ShowCurrencies(IEnumerable<string> codes)
    {
        DisplayedCurrencies.Clear();
        foreach (var code in codes)
            if (AllCurrencies.FirstOrDefault(c => c.Code == code) is CurrencyRowItem currency) DisplayedCurrencies.Add(currency);
    }

    public Task SaveDisplayedCurrenciesAsync()
    {
        appSettings.DisplayedCurrencyCodes = DisplayedCurrencies.Select(c => c.Code).ToList();
        return Task.CompletedTask;
    }

    /// <summary>Reads the rates from the source in settings and keeps them for the next start.</summary>
    public async Task RefreshRatesAsync()
    {
        IsRefreshing = true;
        try
        {
            // The cache is replaced only after SetRates has parsed the answer, so a reply without
            // "rates" throws here and keeps both the old cache and the old rates.
            var json = await Http.GetStringAsync(appSettings.CurrencyRatesUrl);
            SetRates(JObject.Parse(json));
            appSettings.CurrencyRatesCache = json;
            StatusText = string.Empty;
        }
        catch (Exception e)
        {
            // On failure the previous rates stay in use, and only the message is shown.
            StatusText = e.Message;
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    void SetRates(JObject json)
    {
        // For example, {"rates":{"EUR":0.9,"JPY":150}} gives EUR 0.9 and JPY 150 per unit of the
        // base.
        _rates = ((JObject)json["rates"]).Properties().ToDictionary(p => p.Name, p => (decimal)p.Value);
        // The base is set to 1 even if "rates" lacks it; its code is read from "base_code", then
        // "base", else USD.
        _rates[(string)json["base_code"] ?? (string)json["base"] ?? "USD"] = 1;
        // Falls back to "date" and then to the local time now when the source gives no update
        // time.
        LastUpdateText = (string)json["time_last_update_utc"] ?? (string)json["date"] ?? DateTime.Now.ToString("g");
        DataSourceText = new Uri(appSettings.CurrencyRatesUrl).Host;
        Convert();
    }

    void Currency_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only changes to the selected row's Amount or IsSelected convert; amounts written into
        // the other rows don't.
        if (sender is CurrencyRowItem { IsSelected: true } && e.PropertyName is nameof(CurrencyRowItem.Amount) or nameof(CurrencyRowItem.IsSelected)) Convert();
    }

    /// <summary>Writes the selected row's amount in every other shown currency.</summary>
    void Convert()
    {
        if (_converting || Selected is not CurrencyRowItem source) return;
        _converting = true;
        try
        {
            // When Evaluate gives null (empty or malformed text), every target is emptied.
            var amount = Evaluate(source.Amount);
            // For example, 10 EUR with EUR 0.9 and JPY 150 gives 10 / 0.9 * 150 = 1666.666…,
            // rounded to 1666.67. A crypto row keeps 8 decimals, and "0.########" drops trailing
            // zeros. A code with no rate gets "".
            foreach (var target in DisplayedCurrencies.Where(c => c != source))
                target.Amount = amount is decimal value && _rates.TryGetValue(source.Code, out var from) && _rates.TryGetValue(target.Code, out var to)
                    ? Math.Round(value / from * to, target.IsCrypto ? 8 : 2).ToString("0.########", CultureInfo.InvariantCulture)
                    : "";
        }
        finally
        {
            _converting = false;
        }
    }

    /// <summary>The value of a number or of + - * / arithmetic (a trailing operator is ignored); null when it has none.</summary>
    public static decimal? Evaluate(string expression)
    {
        // Trailing operators and dots are trimmed all at once, so "12+" and "3+-" evaluate as 12
        // and 3.
        var text = (expression ?? "").Replace(" ", "").TrimEnd('+', '-', '*', '/', '.');
        if (text.Length == 0) return null;
        var position = 0;
        try
        {
            var value = Sum(text, ref position);
            // Anything left unparsed, such as "3x", makes the whole text invalid. "2+3*4" reads to
            // the end and gives 14.
            return position == text.Length ? value : null;
        }
        catch (Exception e) when (e is FormatException or DivideByZeroException or OverflowException) { return null; }
    }

    /// <summary>
    /// Adds and subtracts terms from left to right; each term is a Product, so * and / bind tighter
    /// than + and -.
    /// </summary>
    static decimal Sum(string text, ref int position)
    {
        var value = Product(text, ref position);
        while (position < text.Length && text[position] is '+' or '-')
            value = text[position++] == '+' ? value + Product(text, ref position) : value - Product(text, ref position);
        return value;
    }

    /// <summary>
    /// Multiplies and divides numbers from left to right; dividing by zero throws
    /// DivideByZeroException, which Evaluate turns into null.
    /// </summary>
    static decimal Product(string text, ref int position)
    {
        var value = Number(text, ref position);
        while (position < text.Length && text[position] is '*' or '/')
            value = text[position++] == '*' ? value * Number(text, ref position) : value / Number(text, ref position);
        return value;
    }

    static decimal Number(string text, ref int position)
    {
        var start = position;
        // A minus is taken only at the start of a number, so "2*-3" is -6. "--3" leaves "-" to
        // parse and throws FormatException.
        if (position < text.Length && text[position] == '-') position++;
        while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.')) position++;
        // Invariant culture makes '.' the decimal point in any locale. Text with no number, such
        // as "(", parses an empty string and fails.
        return decimal.Parse(text[start..position], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
    }

    async Task AddCurrenciesAsync()
    {
        var dialog = new CurrencySelectionDialog
        {
            PrimaryButtonText = Extension.Translate("Currency_Done"),
            CloseButtonText = Extension.Translate("Currency_Cancel"),
        };
        FillSelection(dialog.VM);
        // Only Done applies the choice; Cancel leaves the shown rows as they were.
        if (await dialog.ShowAsync() == ContentDialogResult.Primary)
        {
            // The picker's codes replace the shown rows in its order; then they are saved, and
            // Convert fills the amounts of newly added rows.
            ShowCurrencies(dialog.VM.GetSelectedCurrencyCodes());
            await SaveDisplayedCurrenciesAsync();
            Convert();
        }
    }

    /// <summary>Gives the currency picker its own rows (its filter marks them selected) and the codes shown.</summary>
    public void FillSelection(CurrencySelectionDialogViewModel selection)
    {
        // The picker gets copies, so marking them selected there doesn't change the page rows'
        // IsSelected or trigger Convert through their handlers.
        selection.AllCurrencies = new(AllCurrencies.Select(c => new CurrencyRowItem { Code = c.Code, Name = c.Name, Country = c.Country, Symbol = c.Symbol, FlagPath = c.FlagPath, IsCrypto = c.IsCrypto }));
        selection.DisplayedCurrencyCodes = DisplayedCurrencies.Select(c => c.Code).ToList();
        selection.FrequentlyUsedCodes = ["USD", "EUR", "GBP", "JPY", "CNY"];
    }

    public Task SendMessageAsync()
    {
        // The box is cleared before asking; a blank or null message makes AskAsync return at once.
        var text = UserMessage?.Trim();
        UserMessage = string.Empty;
        return AskAsync(text);
    }

    async Task AskAsync(string question)
    {
        // While an answer is pending, a new question is dropped rather than queued.
        if (question.IsEmptyItems() || IsAIThinking) return;
        using var op = customEvent.StartOp("AICurrencyPageViewModel_Ask");
        // Rates are restated per USD, so they hold whatever the base is. For example, with base
        // EUR, USD 1.1 and JPY 165, the line reads 1 USD = 150 JPY. Without a USD rate, they are
        // divided by 1, i.e. given against the base.
        var rates = string.Join(", ", DisplayedCurrencies.Where(c => _rates.ContainsKey(c.Code)).Select(c => $"1 USD = {_rates[c.Code] / _rates.GetValueOrDefault("USD", 1):0.####} {c.Code}"));
        var turns = new List<ChatTurn> { new("system", $"You are a concise currency assistant. Current rates ({LastUpdateText}): {rates}.") };
        // The history is built before the question is added to ChatMessages, so the question is
        // sent once, as the last turn.
        turns.AddRange(ChatMessages.Select(m => new ChatTurn(m.IsFromUser ? "user" : "assistant", m.Content)));
        turns.Add(new ChatTurn("user", question));
        ChatMessages.Add(new CurrencyChatMessage { IsFromUser = true, SenderName = Extension.Translate("Chat_Header_User"), Content = question });
        IsChatExpanded = true;
        IsAIThinking = true;
        try
        {
            // On failure the user's question stays in the chat with no reply, and the error goes
            // to StatusText.
            ChatMessages.Add(new CurrencyChatMessage { SenderName = Extension.Translate("Chat_Header_AI"), Content = (await chatClient.AskAsync(turns)).Trim() });
        }
        catch (Exception e)
        {
            StatusText = e.Message;
        }
        finally
        {
            IsAIThinking = false;
        }
    }
}
