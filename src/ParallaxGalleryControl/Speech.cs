using System.Collections.ObjectModel;

namespace ParallaxGalleryControl;

/// <summary>The members of the gallery's NavigationCapsule that the speech shell uses.</summary>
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
