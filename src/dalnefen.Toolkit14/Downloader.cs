namespace dalnefen.Toolkit14;

/// <summary>What a settings list hands to a native handler: the setting chosen.</summary>
public partial class SetttingsGroupEventArgs
{
    public SetttingsGroup.Item SelectedItem { get; set; }
}

public partial class SetttingsGroup
{
    public partial class Item
    {
        public string Type { get; set; }
        public string DefaultValue { get; set; }
        public List<Item> Values { get; set; }
    }
}

/// <summary>A page that reloads its data when its menu entry is chosen again.</summary>
public partial interface IReloadData
{
    Task ReloadDataAsync();
}

public partial class ActionItem { }

/// <summary>A group of id lists (shown by a keyed template of the download list).</summary>
public partial interface IDGroupContainer
{
    System.Collections.IEnumerable IDGroups { get; }
}
