namespace WhisperUI;

public static partial class AppGlobalSettings
{
    static readonly int SpeechRootPages = AddRootPage(() => IsTTSApp || IsFasterSpeechStudioApp, typeof(TTSShellPage));

    /// <summary>The Whisper model of the chosen transcription profile (tiny, small, medium).</summary>
    public static string FasterWhisperModelName { get; set; }

}
