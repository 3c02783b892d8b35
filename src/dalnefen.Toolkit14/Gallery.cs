using ParallaxGalleryControl;

namespace dalnefen.Toolkit14;

/// <summary>A page of settings: sections of items; an item may open a sub-group (PageGroup) or offer values.</summary>
public partial class SetttingsGroup
{
    public SetttingsGroup() { }

    public SetttingsGroup(IEnumerable<Setting> settings)
    {
        Settings = settings.ToList();
    }

    public string Key { get; set; }

    public string DisplayName { get; set; }

    public List<Setting> Settings { get; set; } = new();

    public GroupExtension Extension { get; set; }

    /// <summary>Run before the group is shown, to refresh its items.</summary>
    [Newtonsoft.Json.JsonIgnore]
    public Func<Task> ReloadCallbackAsync { get; set; }

    /// <summary>While the group is being edited, the values chosen so far (key to value) instead of the stored ones.</summary>
    public Dictionary<string, string> RuntimeSettings { get; set; }

    /// <summary>A text shown translated: the text of Key, else DisplayName.</summary>
    public partial class Translatable
    {
        public string Key { get; set; }

        public string DisplayName { get; set; }

        public override string ToString() => ExtInternal.Translate(this);
    }

    /// <summary>A section of a group.</summary>
    public partial class Setting : Translatable
    {
        public Setting() { }

        public Setting(string key, IEnumerable<Item> items)
        {
            Key = key;
            Items = items.ToList();
        }

        public List<Item> Items { get; set; } = new();
    }

    /// <summary>One setting: Type says how it is shown ("PageGroup", "MultiValue", "MultiValueEXT", "TimeSpan",
    /// "Slider", "UIElement"); DefaultValue is the value used until one is stored under Key.</summary>
    public partial class Item : Translatable
    {
        public Item() { }

        public Item(string key, string defaultValue)
        {
            Key = key;
            DefaultValue = defaultValue;
        }

        public string Type { get; set; }

        public string DefaultValue { get; set; }

        public Translatable Subtitle { get; set; }

        /// <summary>The values offered by a MultiValue / MultiValueEXT item.</summary>
        public List<Item> Values { get; set; }

        /// <summary>The group a PageGroup item opens.</summary>
        public SetttingsGroup Group { get; set; }

        public ItemExtension Extension { get; set; }

        /// <summary>An object the item stands for at run time.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public object RuntimeObj { get; set; }
    }

    public partial class ItemExtension
    {
        /// <summary>Path or URL of the item's icon image.</summary>
        public string FallbackIconUrl { get; set; }

        /// <summary>Hexadecimal code of the item's symbol glyph, e.g. "E713".</summary>
        public string Icon { get; set; }

        /// <summary>Colour of the glyph, "#RRGGBB".</summary>
        public string Foreground { get; set; }

        /// <summary>Left, Center, Right or Justify; Left when empty.</summary>
        public string TextAlignment { get; set; }

        /// <summary>State the cell edits in place: an OrderedDictionary with "IsOn" gives the item a toggle switch.</summary>
        public object ViewModel { get; set; }
    }

    public partial class GroupExtension
    {
        public IOSExtension iOS { get; set; }
    }

    public partial class IOSExtension
    {
        /// <summary>Key of the UI element shown above the group's items.</summary>
        public string HeaderType { get; set; }

        /// <summary>The settings shown in the bar at the top's centre (iOS).</summary>
        public List<Setting> CenterBarSettings { get; set; }
    }
}

public partial class SetttingsGroupEventArgs : EventArgs
{
    public object UISource { get; set; }

    public SetttingsGroup.Item SelectedItem { get; set; }

    public SetttingsGroup Group { get; set; }
}

/// <summary>A page or control whose data can be reloaded by its shell.</summary>
public partial interface IReloadData
{
    Task ReloadDataAsync();
}

public partial class MenuItem
{
    /// <summary>The menu shows the item by its title.</summary>
    public override string ToString() => Title;
}
