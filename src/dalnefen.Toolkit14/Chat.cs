namespace dalnefen.Toolkit14;

public partial class SetttingsGroup
{
    /// <summary>The items of every section.</summary>
    public IEnumerable<Item> Items => Settings.SelectMany(s => s.Items);

    /// <summary>Makes the group known to the app's settings.</summary>
    public Task LoadAsync()
    {
        if (!WhisperUI.AppGlobalSettings.SettingsFiles.Contains(this)) WhisperUI.AppGlobalSettings.SettingsFiles.Add(this);
        return Task.CompletedTask;
    }

    public partial class Item
    {
        public Item(string key, string value, string defaultValue, Action<object, object> action)
        {
            Key = key;
            Value = value;
            DefaultValue = defaultValue;
            Action = action;
        }

        public string Value { get; set; }

        /// <summary>Run with the item's UI element and the item when the user picks it.</summary>
        public Action<object, object> Action { get; set; }
    }
}
