using System.Collections.Concurrent;
using SimpleInjector;

namespace WhisperUI;

/// <summary>The suite's folders on disk.</summary>
public static partial class FileSystemService
{
    /// <summary>Where SoftDeck keeps one folder per profile, one JSON file per button.</summary>
    public static string SoftDeckRootFolder { get; set; } = Path.Combine(SettingsStore.DataFolder, "SoftDeck");
}

/// <summary>One lock per key (e.g. a file's id): an AutoResetEvent that starts signalled.</summary>
public static class StringLockerContainer
{
    static readonly ConcurrentDictionary<string, AutoResetEvent> Lockers = new();

    public static AutoResetEvent GetLocker(string key) => Lockers.GetOrAdd(key ?? string.Empty, _ => new AutoResetEvent(true));
}

/// <summary>The main window's look, for the view models that follow it.</summary>
public partial interface IWindowAccessor { }

public partial class WindowAccessor : IWindowAccessor { }

/// <summary>The app's shared media player.</summary>
public partial interface IMediaPlayerInstance { }

public partial class MediaPlayerInstance : IMediaPlayerInstance { }

public static partial class GlobalApp
{
    /// <summary>Keeps the main window above the others, or lets it go.</summary>
    public static void SetAlwaysOnTop(bool onTop)
    {
        if (Window?.AppWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter presenter)
            presenter.IsAlwaysOnTop = onTop;
    }
}
