using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>The Fast Transcribe app's shell: voice typing, live dictation, the log, the subscription and the
/// settings.</summary>
[Singleton]
public class ShellIWPageViewModel(INavigation navigation, ICustomEvent customEvent) : ShellViewModelBase(navigation, customEvent)
{
    public override IEnumerable<dalnefen.Toolkit14.MenuItem> CreateMenuItems() =>
    [
        Item("Core_Menu_VoiceTyping", typeof(AIVoiceTypingPage)),
        Item("Core_Menu_LiveDictation", typeof(LiveDictationPage)),
        Item("Core_Menu_Log", typeof(MessageBarPage)),
        Item("Core_Menu_Subscription", typeof(SubscriptionPage)),
        Item("SCORPIOX_UIElement_Settings", typeof(SettingsSMSPage)),
    ];
}
