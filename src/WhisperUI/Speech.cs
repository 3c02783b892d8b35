namespace WhisperUI;

/// <summary>The movies area's live transcription page (the transcribe hub opens it).</summary>
public sealed partial class LiveHomePage : Page
{
}
