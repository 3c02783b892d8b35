namespace dalnefen.Toolkit14;

/// <summary>A page that reloads its data when its menu item is chosen again.</summary>
public partial interface IReloadData
{
    Task ReloadDataAsync();
}

/// <summary>A membership (subscription plan) the user holds: its name and its type.</summary>
public partial class Membership
{
    public string Name { get; set; }

    public string Type { get; set; }
}

/// <summary>The members of the gallery's settings group that the core's user page uses.</summary>
public partial class SetttingsGroup
{
    public string Key { get; set; }

    public string DisplayName { get; set; }

    public List<Setting> Settings { get; set; } = new();

    public partial class Translatable
    {
        public string Key { get; set; }

        public string DisplayName { get; set; }
    }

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

    public partial class Item : Translatable
    {
        public string Type { get; set; }

        /// <summary>The group a PageGroup item opens.</summary>
        public SetttingsGroup Group { get; set; }
    }
}
