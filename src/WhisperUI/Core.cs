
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
        AddRootPage(() => IsFastTranscribeApp, typeof(ShellIWPage)) +
        AddRootPage(() => IsTranscriptionApp, typeof(ShellPSPage));

    /// <summary>The Transcription app: a file, dictation, the editor and the models (ShellPSPage).</summary>
    public static bool IsTranscriptionApp { get; set; }

    /// <summary>The launch argument "AIPhotoVideoUpscaler" starts the Photo/Video upscaler app.</summary>
    public static bool IsAIPhotoVideoUpscalerApp { get => IsAIPhotoVideoUpscalerAppForced; set => IsAIPhotoVideoUpscalerAppForced = value; }

    /// <summary>The settings groups the app knows; the user's settings page lists them. The app's own groups
    /// (outside programs, services, its servers) ship in Assets/SettingsGroups.json and load with the app.</summary>
    public static List<dalnefen.Toolkit14.SetttingsGroup> SettingsFiles { get; } = Newtonsoft.Json.JsonConvert.DeserializeObject<List<dalnefen.Toolkit14.SetttingsGroup>>(
        File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "SettingsGroups.json")));

    /// <summary>Whether the movie detail page blurs its frame (read by the dialogs).</summary>
    public static bool SMF_MovieDetailPage_FrameBlur { get; set; }
}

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
