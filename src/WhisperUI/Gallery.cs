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

        /// <summary>A "Text" settings item is edited in a box beside its cell (a flyout, so also in the settings dialog);
        /// a changed value is stored where the app reads it.</summary>
        static Task<object> EditTextAsync(dalnefen.Toolkit14.SetttingsGroupEventArgs e)
        {
            var value = ParallaxGalleryControl.SettingsCells.Value(e.SelectedItem) ?? "";
            var box = new TextBox { Header = e.SelectedItem.ToString(), Text = value, MinWidth = 320 };
            var save = new Button { Content = "Save".Translate() };
            var flyout = new Flyout { Content = new StackPanel { Spacing = 8, Children = { box, save } } };
            save.Click += (s, a) =>
            {
                if (box.Text != value) ParallaxGalleryControl.Initializer.CurrentOption.DefaultSettingsAccessor.SetValue(e.SelectedItem.Key, box.Text);
                flyout.Hide();
            };
            flyout.ShowAt(e.UISource as FrameworkElement);
            return Task.FromResult<object>(null);
        }
    }
}

