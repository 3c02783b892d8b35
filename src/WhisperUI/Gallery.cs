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
        public static Dictionary<string, Func<dalnefen.Toolkit14.SetttingsGroupEventArgs, Task<object>>> NativeHandlers { get; } = new() { ["Text"] = EditTextAsync };

        /// <summary>A "Text" settings item is edited in a box; a changed value is stored where the app reads it.</summary>
        static async Task<object> EditTextAsync(dalnefen.Toolkit14.SetttingsGroupEventArgs e)
        {
            var value = ParallaxGalleryControl.SettingsCells.Value(e.SelectedItem);
            var box = new TextBox { Text = value ?? "" };
            await WinUI3Helper.DisplayDialogAsync((e.UISource as UIElement)?.XamlRoot, e.SelectedItem.ToString(), box,
                new WinUI3Helper.DialogButtonAction("Save".Translate(), async () =>
                {
                    if (box.Text != (value ?? "")) ParallaxGalleryControl.Initializer.CurrentOption.DefaultSettingsAccessor.SetValue(e.SelectedItem.Key, box.Text);
                }));
            return box.Text;
        }
    }
}

