using System.ComponentModel;
using System.Runtime.CompilerServices;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml.Media;
using Windows.UI;
using Windows.UI.ViewManagement;

namespace WhisperUI;

/// <summary>The chat apps' colour modes: each is a theme dictionary of App.xaml's second merged dictionary.</summary>
public enum AppColorMode { Default, DimGray, BrightLight, BlackAndWhite, AiDDark, AiDLight }

public class ProfileColor
{
    public AppColorMode AppColorMode { get; set; }
    public Color OverallIconColor { get; set; }
    public Color SymbolForegroundColor { get; set; }
}

/// <summary>The colours of a colour mode.</summary>
public class LLMChatAppColorModePackage
{
    public Color RestSystemAccentColor { get; set; }
}

public static class LLMChatAppColorModeExtensions
{
    public static LLMChatAppColorModePackage ToLLMChatAppColorModePackage(this ResourceDictionary theme) =>
        new() { RestSystemAccentColor = ((SolidColorBrush)theme["RestSystemAccentBrush"]).Color };
}

public partial class App
{
    public static LLMChatAppColorModePackage UserThemePackageHandler { get; set; }
    public static Color IconsDecryptedColor { get; set; }
    public static Color LogoDecryptedColor { get; set; }
}

public static class SettingKeys
{
    /// <summary>Whether the chat apps apply the user's colour mode (a bool setting; applied when unset).</summary>
    public const string RespectThemeInApp = nameof(RespectThemeInApp);
}

public static class SettingsToolkit
{
    /// <summary>A yes/no setting, or null when it was never set.</summary>
    public static object ReadSetting(string key) => IOC.Container.GetInstance<SettingsStore>().Get<bool?>(key);
}

public partial interface IAppSettings
{
    /// <summary>The chat apps' colour mode (an AppColorMode name).</summary>
    string UserThemeMode { get; set; }

    /// <summary>The temperature the chat client asks for (set by the conversation style).</summary>
    float? LLMTemperature { get; set; }
}

public partial class AppSettings
{
    public string UserThemeMode { get => _store.Get(nameof(UserThemeMode), nameof(AppColorMode.Default)); set => _store.Set(nameof(UserThemeMode), value); }
    public float? LLMTemperature { get => _store.Get<float?>(nameof(LLMTemperature)); set => _store.Set(nameof(LLMTemperature), value); }
}

public partial interface IWindowAccessor
{
    Color GetSystemAccentColor();
    void SetSystemAccentColor(Color color);
    void SetSystemAccentColorOverride(Color color);
}

/// <summary>The app's accent colour: the SystemAccentColor resource and the checked toggle brush; an override wins over later colours.</summary>
public partial class WindowAccessor
{
    Color? _override;

    public Color GetSystemAccentColor() => Application.Current.Resources.TryGetValue("SystemAccentColor", out var color) && color is Color c
        ? c : new UISettings().GetColorValue(UIColorType.Accent);

    public void SetSystemAccentColor(Color color)
    {
        color = _override ?? color;
        Application.Current.Resources["SystemAccentColor"] = color;
        Application.Current.Resources["ToggleButtonBackgroundChecked"] = new SolidColorBrush(color);
        ColorChanged?.Invoke(this, EventArgs.Empty);
    }

    public void SetSystemAccentColorOverride(Color color)
    {
        _override = color;
        SetSystemAccentColor(color);
    }
}

public static partial class AppGlobalSettings
{
    /// <summary>The Whisper model of the transcription profile chosen (ModelStyleControl) and the profile's number.</summary>
    public static string FasterWhisperModelName { get; set; } = "small";
    public static int FasterWhisperProfileID { get; set; } = 1;
}

/// <summary>A style the user picks (conversation style or transcription profile): its texts, colour profile and parameters.</summary>
public class ConversationStyleMenuItem : SetttingsGroup.Translatable, INotifyPropertyChanged
{
    bool _selected, _isOpen;

    public event PropertyChangedEventHandler PropertyChanged;

    public int ColorProfile { get; set; }
    public SetttingsGroup.Translatable Subtitle { get; set; }
    public bool HasSubtitle => Subtitle != null;
    public string WhisperModelName { get; set; }

    /// <summary>What the style changes, shown as JSON (for a conversation style, the LLM's temperature).</summary>
    public Dictionary<string, object> Params { get; set; } = new();

    public bool Selected { get => _selected; set { if (_selected != value) { _selected = value; Raise(); } } }
    public bool IsOpen { get => _isOpen; set { if (_isOpen != value) { _isOpen = value; Raise(); } } }

    void Raise([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}

/// <summary>The conversation styles: Creative, Balanced and Precise set the chat's temperature and the accent colour.</summary>
public class ConversationStyleControlViewModel : ModelStyleControlViewModel
{
    readonly IAppSettings appSettings;

    public ConversationStyleControlViewModel(INavigation navigation, ICustomEvent customEvent, IWindowAccessor windowAccessor, IAppSettings appSettings)
        : base(navigation, customEvent, windowAccessor)
    {
        this.appSettings = appSettings;
    }

    public override Task LoadAsync()
    {
        if (MenuItems.Count > 0) return Task.CompletedTask;
        foreach (var (profile, key, name, temperature) in new[] { (0, "Chat_Style_Creative", "Creative", 1.0f), (1, "Chat_Style_Balanced", "Balanced", 0.7f), (2, "Chat_Style_Precise", "Precise", 0.2f) })
        {
            var item = new ConversationStyleMenuItem
            {
                ColorProfile = profile, Key = key, DisplayName = name,
                Subtitle = new SetttingsGroup.Translatable { Key = "Chat_Style_More", DisplayName = "More" },
                Params = new() { ["temperature"] = temperature },
            };
            item.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(item.Selected) || !item.Selected) return;
                appSettings.LLMTemperature = temperature;
                MenuItemSelected?.Invoke(this, item);
                foreach (var other in MenuItems.Where(c => c != item)) other.Selected = false;
            };
            MenuItems.Add(item);
        }
        var selected = MenuItems.FirstOrDefault(c => appSettings.LLMTemperature is float t && (float)c.Params["temperature"] == t) ?? MenuItems[1];
        selected.Selected = true;
        return Task.CompletedTask;
    }
}
