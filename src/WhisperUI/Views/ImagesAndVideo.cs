namespace WhisperUI;

public static partial class ImagesAndVideoPageExtensions
{
    /// <summary>Runs the action on the UI thread after the delay (ms), once the page has settled.</summary>
    public static async void SafeExecuteAfterSuspendTimer(this Page page, int milliseconds, Action action)
    {
        await Task.Delay(milliseconds);
        await IOC.RunAtUI(action);
    }
}

/// <summary>The app's logo that heads a dialog: the running app's name.</summary>
public sealed partial class LogoControl : UserControl
{
    public LogoControl()
    {
        Content = new TextBlock { Text = ApplicationShared.UpdateAppName(), Style = Application.Current.Resources["SubtitleTextBlockStyle"] as Style };
    }
}
