namespace dalnefen.Toolkit14;

/// <summary>A page that reloads its data when its menu entry is picked again.</summary>
public partial interface IReloadData
{
    Task ReloadDataAsync();
}
