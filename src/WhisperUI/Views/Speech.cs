namespace WhisperUI;

/// <summary>The app logo at the top left (core's control); the media info pages only host it.</summary>
public sealed partial class LogoLeftTopControl : UserControl
{
}
