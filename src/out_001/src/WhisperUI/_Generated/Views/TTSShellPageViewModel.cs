using System.Collections.ObjectModel;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>The shell of the text-to-speech flavours (TTS, Faster Speech Studio): their pages as a menu, a frame per page.</summary>
[Singleton]
public class TTSShellPageViewModel : ViewModelBase
{
    readonly ICustomEvent customEvent;

    public INavigation Navigation { get; }

    public Func<XamlRoot> GetXamlRootCallback;

    public Action<UIElement> AddNewCallback { get; set; }

    public Grid AddNewGrid { get; set; }

    public ObservableCollection<MenuItem> MenuItems = new();

    public Dictionary<string, Frame> Frames = new();

    public TTSShellPageViewModel(INavigation navigation, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        Navigation = navigation;
        this.customEvent = customEvent;
    }

    Frame _frame;
    public Frame Frame
    {
        get => _frame;
        set => Set(ref _frame, value);
    }

    public bool CanGoBack => Frame != null && Frame.CanGoBack;

    /// <summary>The pages of the flavour (Faster Speech Studio, or TTS): (title key, page type).</summary>
    public static List<(string Key, Type Page)> MenuPages(bool fasterSpeechStudio)
    {
        var pages = new List<(string, Type)>();
        if (fasterSpeechStudio)
        {
            pages.Add(("TTS_Hub", typeof(TranscribePage)));
            pages.Add(("TTS_Transcribe", typeof(FasterWhisperPage)));
            pages.Add(("TTS_Subtitles", typeof(SubtitleGeneratorPage)));
            pages.Add(("TTS_Words", typeof(AddWordPage)));
            pages.Add(("TTS_Live", typeof(LiveDictationPage)));
            pages.Add(("TTS_VoiceTyping", typeof(AIVoiceTypingPage)));
        }
        pages.Add(("TTS_Speak", typeof(FasterTTSPage)));
        pages.Add(("TTS_Speakers", typeof(FasterSpeakerPage)));
        if (!fasterSpeechStudio)
        {
            pages.Insert(0, ("TTS_Project", typeof(ChatTTSPage)));
            pages.Add(("TTS_VoiceOfProject", typeof(TTSSpeakerPage)));
        }
        pages.Add(("TTS_Voices", typeof(TTSVoicePage)));
        return pages;
    }

    public override async Task LoadAsync()
    {
        if (MenuItems.Count > 0) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("TTSShellPageViewModel_LoadAsync");
        foreach (var (key, page) in MenuPages(AppGlobalSettings.IsFasterSpeechStudioApp))
        {
            MenuItems.Add(new MenuItem { ID = Guid.NewGuid().ToString(), Title = Extension.Translate(key), Key = key, PageType = page });
            var frame = new Frame();
            frame.Navigated += (a, b) => RaisePropertyChanged(nameof(CanGoBack));
            Frames[Extension.Translate(key)] = frame;
        }
        Frame = Frames[MenuItems[0].Title];
        Frame.Navigate(MenuItems[0].PageType);
        Navigation.AppFrame = Frame;
    }

    public void BackRequested(object sender, object args)
    {
        Navigation.TryGoBack();
    }
}
