using Microsoft.UI.Xaml;
using WhisperUI;

namespace Helpers;

/// <summary>The user's colour theme for the chat apps.</summary>
public static class UserThemeHelpers
{
    /// <summary>The user's ProfileColor: the colour mode kept in settings (Default when none) and its accent colours.</summary>
    public static Task<object> LoadUserThemeSettingsAsync()
    {
        var mode = Enum.TryParse<AppColorMode>(IOC.Container.GetInstance<IAppSettings>().UserThemeMode, out var m) ? m : AppColorMode.Default;
        var accent = ((ResourceDictionary)Application.Current.Resources.MergedDictionaries[1].ThemeDictionaries[mode.ToString()])
            .ToLLMChatAppColorModePackage().RestSystemAccentColor;
        return Task.FromResult<object>(new ProfileColor { AppColorMode = mode, OverallIconColor = accent, SymbolForegroundColor = accent });
    }
}
