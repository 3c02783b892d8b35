namespace WhisperUI;

// Partial piece (brief rule 2) of the downloader's DLStatusBarControl (Ui/Control/DLStatusBarControl.*): HeicShellPage
// only places it; the owner's file brings its members.
public sealed partial class DLStatusBarControl : UserControl
{
}
