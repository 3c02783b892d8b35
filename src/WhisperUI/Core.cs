using System.Windows.Input;

namespace WhisperUI;

/// <summary>The core's root pages: the WhisperUI apps' shells, and the Photo/Video upscaler app, which opens
/// AppSelectionPage until the user has chosen the photo or the video app.</summary>
public static partial class AppGlobalSettings
{
    static readonly int CoreRootPages =
        AddRootPage(() => IsAIPhotoVideoUpscalerAppForced && RuntimeIsMegaZoomApp == true, typeof(MegaZoomPage)) +
        AddRootPage(() => IsAIPhotoVideoUpscalerAppForced && RuntimeIsAIPhotoVideoUpscalerApp == true, typeof(VideoUpscalerPage)) +
        AddRootPage(() => IsAIPhotoVideoUpscalerAppForced, typeof(AppSelectionPage)) +
        AddRootPage(() => IsWhisperUIApp, typeof(ShellPage)) +
        AddRootPage(() => IsTranscribeProApp, typeof(ShellMainPage)) +
        AddRootPage(() => IsFastTranscribeApp, typeof(ShellIWPage));

    /// <summary>The launch argument "AIPhotoVideoUpscaler" starts the Photo/Video upscaler app.</summary>
    public static bool IsAIPhotoVideoUpscalerApp { get => IsAIPhotoVideoUpscalerAppForced; set => IsAIPhotoVideoUpscalerAppForced = value; }

    /// <summary>The settings groups the app knows; the user's settings page lists them.</summary>
    public static List<dalnefen.Toolkit14.SetttingsGroup> SettingsFiles { get; } = new();

    /// <summary>Whether the movie detail page blurs its frame (read by the dialogs).</summary>
    public static bool SMF_MovieDetailPage_FrameBlur { get; set; }
}

/// <summary>The members of HeaderTile (a clickable tile) that the core pages use.</summary>
public sealed partial class HeaderTile : UserControl
{
    public static readonly DependencyProperty ClickCommandProperty =
        DependencyProperty.Register(nameof(ClickCommand), typeof(ICommand), typeof(HeaderTile), new PropertyMetadata(null));

    public ICommand ClickCommand
    {
        get => (ICommand)GetValue(ClickCommandProperty);
        set => SetValue(ClickCommandProperty, value);
    }

    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(nameof(Title), typeof(string), typeof(HeaderTile), new PropertyMetadata(null));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public HeaderTile()
    {
        var button = new Button { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
        button.SetBinding(ContentControl.ContentProperty, new Binding { Source = this, Path = new PropertyPath(nameof(Title)) });
        button.Click += (s, e) => ClickCommand?.Execute(null);
        Content = button;
    }
}

// Pages of other areas that the core's shells and AppSelectionPage open.
public sealed partial class MegaZoomPage : Page { }
public sealed partial class VideoUpscalerPage : Page { }
public sealed partial class TranscribePage : Page { }
public sealed partial class FasterWhisperPage : Page { }
public sealed partial class SubtitleGeneratorPage : Page { }
public sealed partial class MediaInfoSrtPage : Page { }
public sealed partial class AIVoiceTypingPage : Page { }
public sealed partial class LiveDictationPage : Page { }

/// <summary>The members of the speech area's timeline tick that the timeline converters use.</summary>
public partial class HalfTick
{
    public static double TimelineScale { get; set; }
}

/// <summary>A speech model (the speech area's); MultiplePickerControlViewModel only holds one.</summary>
public partial class WhisperModelViewModel { }

public static partial class ApplicationShared
{
    /// <summary>The user's settings page: one item per settings group the app knows, each opening its group.</summary>
    public static Task<dalnefen.Toolkit14.SetttingsGroup> GetUserPageGroupAsync() => Task.FromResult(new dalnefen.Toolkit14.SetttingsGroup
    {
        Key = "UserPage",
        Settings =
        [
            new("SCORPIOX_UIElement_Settings", AppGlobalSettings.SettingsFiles.Select(g => new dalnefen.Toolkit14.SetttingsGroup.Item
            {
                Key = g.Key,
                DisplayName = g.DisplayName,
                Type = "PageGroup",
                Group = g,
            })),
        ],
    });
}
