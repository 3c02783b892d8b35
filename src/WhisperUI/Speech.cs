namespace WhisperUI;

/// <summary>The movies area's live transcription page (the transcribe hub opens it).</summary>
public sealed partial class LiveHomePage : Page
{
}

/// <summary>The downloader area's transcription editor (the transcribe hub opens it with a TranscribeResult).</summary>
public sealed partial class EditorPage : Page
{
}
