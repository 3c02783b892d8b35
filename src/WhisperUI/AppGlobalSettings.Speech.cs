/*
 * Passes TTSShellPage to AddRootPage, with IsTTSApp or IsFasterSpeechStudioApp as its condition.
 */
namespace WhisperUI;

public static partial class AppGlobalSettings
{
    static readonly int SpeechRootPages = AddRootPage(() => IsTTSApp || IsFasterSpeechStudioApp, typeof(TTSShellPage));
}
