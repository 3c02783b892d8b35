using System.Collections.ObjectModel;

namespace ParallaxGalleryControl;

/// <summary>The members of the gallery's NavigationCapsule that the core shells use.</summary>
public sealed partial class NavigationCapsule : UserControl
{
    public event global::Windows.Foundation.TypedEventHandler<NavigationCapsule, global::dalnefen.Toolkit14.MenuItem> SelectionChanged;

    public ObservableCollection<global::dalnefen.Toolkit14.MenuItem> Items
    {
        get => (ObservableCollection<global::dalnefen.Toolkit14.MenuItem>)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
        "Items", typeof(ObservableCollection<global::dalnefen.Toolkit14.MenuItem>), typeof(NavigationCapsule), new PropertyMetadata(null));
}

/// <summary>The members of the gallery's settings navigation that the core's SettingsPage uses.</summary>
public sealed partial class SettingsUINavigationController : UserControl, global::dalnefen.Toolkit14.IReloadData
{
    global::dalnefen.Toolkit14.SetttingsGroup _group;

    public SettingsUINavigationController(global::dalnefen.Toolkit14.SetttingsGroup group)
    {
        _group = group;
    }

    public void UpdateGroupData(global::dalnefen.Toolkit14.SetttingsGroup group)
    {
        _group = group;
    }

    public Task ReloadDataAsync() => Task.CompletedTask;
}
