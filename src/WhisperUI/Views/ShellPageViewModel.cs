using System.Collections.ObjectModel;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>What the core's shells share: the capsule menu of the flavour's pages, one frame per menu item
/// (each keeps its own back stack), the busy ring and Back.</summary>
public abstract class ShellViewModelBase : ViewModelBase
{
    readonly ICustomEvent customEvent;

    public INavigation Navigation { get; }

    public Func<XamlRoot> GetXamlRootCallback { get; set; }

    public Action<UIElement> AddNewCallback { get; set; }

    public Grid AddNewGrid { get; set; }

    public ObservableCollection<dalnefen.Toolkit14.MenuItem> MenuItems = new();

    public Dictionary<string, Frame> Frames = new();

    protected ShellViewModelBase(INavigation navigation, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        Navigation = navigation;
        this.customEvent = customEvent;
    }

    /// <summary>The flavour's pages, in menu order.</summary>
    public abstract IEnumerable<dalnefen.Toolkit14.MenuItem> CreateMenuItems();

    protected static dalnefen.Toolkit14.MenuItem Item(string key, Type pageType, object parameter = null) => new()
    {
        ID = Guid.NewGuid().ToString(),
        Title = Extension.Translate(key),
        Key = Extension.Translate(key),
        PageType = pageType,
        Parameter = parameter,
    };

    Frame _frame;

    /// <summary>The frame of the chosen menu item; the pages navigate in it.</summary>
    public Frame Frame
    {
        get => _frame;
        set
        {
            Set(ref _frame, value);
            Navigation.AppFrame = value;
            RaisePropertyChanged(nameof(CanGoBack));
        }
    }

    public bool CanGoBack => Frame != null && Frame.CanGoBack;

    public override async Task LoadAsync()
    {
        using var _ = MakeBusy();
        using var op = customEvent.StartOp($"{GetType().Name}_LoadAsync");

        if (MenuItems.Count == 0)
            foreach (var item in CreateMenuItems())
                MenuItems.Add(item);

        if (Frames.Count == 0)
        {
            foreach (var item in MenuItems)
            {
                var frame = new Frame();
                frame.Navigated += (a, b) => RaisePropertyChanged(nameof(CanGoBack));
                Frames.Add(item.Title, frame);
            }
        }

        var first = MenuItems.First();
        Frame = Frames[first.Title];
        // ShellPSPage (the Transcription app) opens its first entry itself, once.
        if (Frame.Content == null && !AppGlobalSettings.IsTranscriptionApp)
            Frame.Navigate(first.PageType, first.Parameter);
    }

    public void BackRequested(object sender, object args)
    {
        Navigation.TryGoBack();
        RaisePropertyChanged(nameof(CanGoBack));
    }
}

/// <summary>The WhisperUI app's shell: transcription (its hub opens dictation, recording, the editor and the
/// models), the subscription and the settings. The Transcription app's shell (ShellPSPage) lists, in this order,
/// Pick File (the transcription hub), Dictation, Editor and Models.</summary>
[Singleton]
public class ShellPageViewModel(INavigation navigation, ICustomEvent customEvent) : ShellViewModelBase(navigation, customEvent)
{
    public override IEnumerable<dalnefen.Toolkit14.MenuItem> CreateMenuItems() => AppGlobalSettings.IsTranscriptionApp ?
    [
        Item("Core_Menu_PickFile", typeof(TranscribePage)),
        Item("Core_Menu_Dictation", typeof(DictationPage)),
        Item("Core_Menu_Editor", typeof(EditorPage)),
        Item("Core_Menu_Models", typeof(ModelsPage)),
    ] :
    [
        Item("Core_Menu_Transcribe", typeof(TranscribePage)),
        Item("Core_Menu_Subscription", typeof(SubscriptionPage)),
        Item("SCORPIOX_UIElement_Settings", typeof(SettingsSMSPage)),
        Item("Core_Menu_AllSettings", typeof(SettingsPage)),
    ];
}
