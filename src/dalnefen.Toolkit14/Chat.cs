namespace dalnefen.Toolkit14;

/// <summary>A page that reloads its data when its menu item is chosen again.</summary>
public partial interface IReloadData
{
    Task ReloadDataAsync();
}

/// <summary>A group of settings: sections of items.</summary>
public partial class SetttingsGroup
{
    public SetttingsGroup(IEnumerable<Setting> settings)
    {
        Sections = settings.ToList();
    }

    public List<Setting> Sections { get; }

    /// <summary>The items of every section.</summary>
    public IEnumerable<Item> Items => Sections.SelectMany(s => s.Items);

    /// <summary>Makes the group known to the app's settings.</summary>
    public Task LoadAsync()
    {
        if (!WhisperUI.AppGlobalSettings.SettingsFiles.Contains(this)) WhisperUI.AppGlobalSettings.SettingsFiles.Add(this);
        return Task.CompletedTask;
    }

    /// <summary>A text known by its key in the app's strings, with the text to show when the key has none.</summary>
    public partial class Translatable
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }

        public string Translate()
        {
            var text = WhisperUI.Extension.Translate(Key);
            return text == Key && DisplayName != null ? DisplayName : text;
        }

        public override string ToString() => Translate();
    }

    public partial class Setting(string title, IEnumerable<Item> items)
    {
        public string Title { get; } = title;
        public List<Item> Items { get; } = items.ToList();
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

        public string Key { get; set; }
        public string Value { get; set; }
        public string DefaultValue { get; set; }

        /// <summary>Run with the item's UI element and the item when the user picks it.</summary>
        public Action<object, object> Action { get; set; }
    }
}
