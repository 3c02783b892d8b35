namespace WhisperUI
{
    public static partial class AppGlobalSettings
    {
        /// <summary>The user's choice of the light theme (when the theme does not follow the system).</summary>
        public static bool UseLightTheme { get; set; }
    }

    public static partial class ConstantValues
    {
        /// <summary>The app's handlers of settings actions, by name (a settings item's Type, "SelectItem",
        /// "RightTappedItem"): ParallaxGalleryControl.Initializer's NativeHandlerExecutor runs them.</summary>
        public static Dictionary<string, Func<dalnefen.Toolkit14.SetttingsGroupEventArgs, Task<object>>> NativeHandlers { get; } = new();
    }
}

