using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>The Transcribe Pro app's shell: subtitles with faster-whisper or whisper, media tracks, the
/// subscription and the settings.</summary>
[Singleton]
public class ShellMainPageViewModel(INavigation navigation, ICustomEvent customEvent) : ShellViewModelBase(navigation, customEvent)
{
    public override IEnumerable<dalnefen.Toolkit14.MenuItem> CreateMenuItems() =>
    [
        Item("Core_Menu_FasterWhisper", typeof(FasterWhisperPage)),
        Item("Core_Menu_Subtitles", typeof(SubtitleGeneratorPage)),
        Item("Core_Menu_MediaTracks", typeof(MediaInfoSrtPage)),
        Item("Core_Menu_Subscription", typeof(SubscriptionPage)),
        Item("SCORPIOX_UIElement_Settings", typeof(SettingsSMSPage)),
    ];
}
