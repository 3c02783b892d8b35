/*
 * Builds the chat flavours' shell. CreateMenuItems chooses the page list from the flavour flags,
 * and LoadAsync turns each item into a menu entry with its own Frame, keyed by the item's
 * translated title. On the first load it shows the first item's frame, sets it as the navigation
 * service's AppFrame and navigates it to that item's page. CanGoBack follows the current Frame and
 * is raised again whenever any frame navigates and after a back request. Later LoadAsync calls
 * find MenuItems filled and build nothing.
 */
using System.Collections.ObjectModel;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>The chat flavours' shell: the flavour's pages as menu items, a frame per item, going back.</summary>
[Singleton]
public class GPTShellPageViewModel : ViewModelBase
{
    readonly ICustomEvent customEvent;

    public INavigation Navigation { get; }

    public Action<UIElement> AddNewCallback { get; set; }

    public Grid AddNewGrid { get; set; }

    /// <summary>
    /// Filled once by LoadAsync, in the order CreateMenuItems returns.
    /// </summary>
    public ObservableCollection<MenuItem> MenuItems = new();

    /// <summary>
    /// Keyed by translated title: if two items' titles translate alike, the later frame replaces
    /// the earlier in this map.
    /// </summary>
    public Dictionary<string, Frame> Frames = new();

    Frame _frame;
    public Frame Frame
    {
        get => _frame;
        set => Set(ref _frame, value);
    }

    /// <summary>
    /// False while no frame is set.
    /// </summary>
    public bool CanGoBack => Frame != null && Frame.CanGoBack;

    public GPTShellPageViewModel(INavigation navigation, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        Navigation = navigation;
        this.customEvent = customEvent;
    }

    /// <summary>The pages of the current flavour, in menu order.</summary>
    public static List<MenuItem> CreateMenuItems()
    {
        // The flags are tested in this order, so the first true one wins; with none of them true
        // the general chat list is used.
        var pages = new List<(string, Type)>();
        if (AppGlobalSettings.IsChatPDFApp)
        {
            pages.Add(("Chat_Menu_ChatPDF", typeof(ChatPDFPage)));
            pages.Add(("Chat_Menu_PPTX", typeof(AIPPTXQnAPage)));
            pages.Add(("Chat_Menu_DOCX", typeof(AIDOCXQnAPage)));
            pages.Add(("Chat_Menu_XLSX", typeof(AIXLSXQnAPage)));
        }
        else if (AppGlobalSettings.IsLLaVAApp)
        {
            pages.Add(("Chat_Menu_LLaVA", typeof(LLaVAChatPage)));
            pages.Add(("Chat_Menu_ImageQnA", typeof(AIImageQnAPage)));
        }
        else if (AppGlobalSettings.IsSubtitleTranslatorApp)
        {
            pages.Add(("Chat_Menu_Translate", typeof(TranslateGPTPage)));
            pages.Add(("Chat_Menu_TranslatePro", typeof(TranslateProPage)));
            pages.Add(("Chat_Menu_QuickTranslator", typeof(AIQuickTranslatorPage)));
            pages.Add(("Chat_Menu_Subtitles", typeof(TranslatePage)));
        }
        else if (AppGlobalSettings.IsIntelliAIChatApp)
        {
            pages.Add(("Chat_Menu_Chat", typeof(Llama2ChatPage)));
            pages.Add(("Chat_Menu_Assistant", typeof(AssistantMaxChatPage)));
            pages.Add(("Chat_Menu_AskTube", typeof(AIAskTubePage)));
            pages.Add(("Chat_Menu_XLSXGenerator", typeof(AIXLSXGeneratorPage)));
            pages.Add(("Chat_Menu_Organizer", typeof(AIDesktopOrganizerPage)));
            pages.Add(("Chat_Menu_Cocktails", typeof(AICocktailsEssentialsPage)));
            pages.Add(("Chat_Menu_Currency", typeof(AICurrencyPage)));
            pages.Add(("Chat_Menu_SQL", typeof(AISQLQueryBuilderPage)));
            pages.Add(("Chat_Menu_PowerShell", typeof(AIPowerShellPage)));
            pages.Add(("Chat_Menu_SSH", typeof(AISSHPage)));
        }
        else
        {
            pages.Add(("Chat_Menu_Chat", typeof(Llama2ChatPage)));
            pages.Add(("Chat_Menu_Gemma", typeof(GemmaAIChatPage)));
            pages.Add(("Chat_Menu_Assistant", typeof(AssistantMaxChatPage)));
            pages.Add(("Chat_Menu_QuickChat", typeof(ChatPage)));
            pages.Add(("Chat_Menu_Models", typeof(GPTModelsPage)));
        }
        // Each call makes fresh GUIDs for ID. Key keeps the untranslated key, Title the translated
        // text, and Parameter is left at its default.
        return pages.Select(p => new MenuItem
        {
            ID = Guid.NewGuid().ToString(),
            Title = Extension.Translate(p.Item1),
            Key = p.Item1,
            PageType = p.Item2,
        }).ToList();
    }

    public override async Task LoadAsync()
    {
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("GPTShellPageViewModel_LoadAsync");
        // Placed after MakeBusy and StartOp, so a repeated call still opens and closes both before
        // it returns.
        if (MenuItems.Count > 0) return;
        foreach (var item in CreateMenuItems())
        {
            MenuItems.Add(item);
            var frame = new Frame();
            // Each frame raises CanGoBack on its own navigations, so the back button follows
            // in-page navigation.
            frame.Navigated += (a, b) => RaisePropertyChanged(nameof(CanGoBack));
            Frames[item.Title] = frame;
        }
        // Every branch of CreateMenuItems adds at least two pages, so MenuItems[0] exists here.
        Frame = Frames[MenuItems[0].Title];
        // Set before navigating, so the navigation service and the visible frame are the same one
        // from the first page on.
        Navigation.AppFrame = Frame;
        Frame.Navigate(MenuItems[0].PageType, MenuItems[0].Parameter);
    }

    public void BackRequested(object sender, RoutedEventArgs args)
    {
        // Raised again by hand, because going back may leave the current frame with nothing behind
        // it.
        Navigation.TryGoBack();
        RaisePropertyChanged(nameof(CanGoBack));
    }
}
