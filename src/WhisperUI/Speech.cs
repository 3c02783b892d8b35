namespace WhisperUI;

/// <summary>The debug log: a category and a message, to the trace log.</summary>
public static partial class SxDebugLog
{
    public static void Log(string category, string message) => System.Diagnostics.Trace.WriteLine($"[{category}] {message}");
}

/// <summary>The movies area's live transcription page (the transcribe hub opens it).</summary>
public sealed partial class LiveHomePage : Page
{
}

/// <summary>The downloader area's transcription editor (the transcribe hub opens it with a TranscribeResult).</summary>
public sealed partial class EditorPage : Page
{
}
