namespace WhisperUI;

public static partial class AppGlobalSettings
{
    static readonly int SpeechRootPages = AddRootPage(() => IsTTSApp || IsFasterSpeechStudioApp, typeof(TTSShellPage));

    /// <summary>The Whisper model of the chosen transcription profile (tiny, small, medium).</summary>
    public static string FasterWhisperModelName { get; set; }

    /// <summary>The chosen text-to-speech model (FastTTSItem.name) and speaker sample.</summary>
    public static string TTSFastTTSItem { get; set; }
    public static string TTSFastTTSItemSpeakerFilePath { get; set; }

    /// <summary>The window size the macOS (Skia) flavours ask for, and the size they have.</summary>
    public static Windows.Foundation.Size PreferWindowSize { get; set; } = new(1200, 800);
    public static uint WindowWidth { get; set; }
    public static uint WindowHeight { get; set; }
}
