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

/// <summary>A bar showing a long task's progress against its last duration (the gallery's RelativeProgressBar).</summary>
public partial interface IRelativeProgressBar
{
    TimeSpan? MinDuration { get; set; }
    void Start();
    void Stop();
    void Cancel();
}

/// <summary>The members of the gallery's RelativeProgressBar that the speech pages use.</summary>
public sealed partial class RelativeProgressBar : UserControl, IRelativeProgressBar
{
    public TimeSpan? MinDuration { get; set; }

    public void Start() => Visibility = Visibility.Visible;

    public void Stop() => Visibility = Visibility.Collapsed;

    public void Cancel() => Visibility = Visibility.Collapsed;
}
