namespace dalnefen.Toolkit14;

public partial class ActionItem { }

/// <summary>A group of id lists (shown by a keyed template of the download list).</summary>
public partial interface IDGroupContainer
{
    System.Collections.IEnumerable IDGroups { get; }
}
