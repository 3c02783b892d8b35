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
    public static List<(string Key, Type Page)> MenuPages(bool fasterSpeechStudio) => fasterSpeechStudio
        ? new()
        {
            ("TTS_Hub", typeof(TranscribePage)),
            ("TTS_Transcribe", typeof(FasterWhisperPage)),
            ("TTS_Subtitles", typeof(SubtitleGeneratorPage)),
            ("TTS_Words", typeof(AddWordPage)),
            ("TTS_Live", typeof(LiveDictationPage)),
            ("TTS_VoiceTyping", typeof(AIVoiceTypingPage)),
            ("TTS_Speak", typeof(FasterTTSPage)),
            ("TTS_Speakers", typeof(FasterSpeakerPage)),
            ("TTS_Voices", typeof(TTSVoicePage)),
        }
        : new()
        {
            ("TTS_Project", typeof(ChatTTSPage)),
            ("TTS_Speak", typeof(FasterTTSPage)),
            ("TTS_Speakers", typeof(FasterSpeakerPage)),
            ("TTS_VoiceOfProject", typeof(TTSSpeakerPage)),
            ("TTS_Voices", typeof(TTSVoicePage)),
        };

    /// <summary>Builds the menu once; the pages open in one frame, which the back button and INavigation use.</summary>
    public override Task LoadAsync()
    {
        if (MenuItems.Count > 0) return Task.CompletedTask;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("TTSShellPageViewModel_LoadAsync");
        var frame = new Frame();
        frame.Navigated += (a, b) => RaisePropertyChanged(nameof(CanGoBack));
        foreach (var (key, page) in MenuPages(AppGlobalSettings.IsFasterSpeechStudioApp))
        {
            MenuItems.Add(new MenuItem { ID = Guid.NewGuid().ToString(), Title = Extension.Translate(key), Key = key, PageType = page });
            Frames[Extension.Translate(key)] = frame;
        }
        Frame = frame;
        Frame.Navigate(MenuItems[0].PageType);
        Navigation.AppFrame = Frame;
        return Task.CompletedTask;
    }

    public void BackRequested(object sender, object args)
    {
        Navigation.TryGoBack();
    }
}
