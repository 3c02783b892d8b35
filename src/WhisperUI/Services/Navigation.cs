/*
 * Forwards page and back navigation to whichever Frame is set as AppFrame; until one is set, every
 * call returns false.
 */
namespace WhisperUI;

/// <summary>Navigation inside the current shell's content frame.</summary>
public partial interface INavigation
{
    Frame AppFrame { get; set; }

    bool Navigate(Type pageType, object parameter = null);

    bool TryGoBack();
}

public partial class Navigation : INavigation
{
    public Frame AppFrame { get; set; }

    public bool Navigate(Type pageType, object parameter = null) => AppFrame != null && AppFrame.Navigate(pageType, parameter);

    public bool TryGoBack()
    {
        // No frame or no back history means nothing happens.
        if (AppFrame == null || !AppFrame.CanGoBack) return false;
        AppFrame.GoBack();
        return true;
    }
}
