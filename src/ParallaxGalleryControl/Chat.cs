using System.Collections.ObjectModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace ParallaxGalleryControl;

/// <summary>The gallery of settings pages (the chat controls keep a field of this type).</summary>
public partial class ParallaxGallery { }

/// <summary>A progress bar shown while work runs (the chat pages' part: Start, Stop, Cancel).</summary>
public sealed partial class RelativeProgressBar : UserControl
{
    public TimeSpan? MinDuration { get; set; }

    public void Start() => Content = new ProgressBar { IsIndeterminate = true };

    public void Stop() => Content = null;

    public void Cancel() => Content = null;
}

/// <summary>The shells' menu: a row of items; choosing one raises SelectionChanged (the chat shell's part).</summary>
public sealed partial class NavigationCapsule : UserControl
{
    public event Windows.Foundation.TypedEventHandler<NavigationCapsule, dalnefen.Toolkit14.MenuItem> SelectionChanged;

    public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items",
        typeof(ObservableCollection<dalnefen.Toolkit14.MenuItem>), typeof(NavigationCapsule), new PropertyMetadata(null));

    public ObservableCollection<dalnefen.Toolkit14.MenuItem> Items
    {
        get => (ObservableCollection<dalnefen.Toolkit14.MenuItem>)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    public NavigationCapsule()
    {
        var list = new ListView { SelectionMode = ListViewSelectionMode.Single, DisplayMemberPath = "Title" };
        list.ItemsPanel = (ItemsPanelTemplate)Microsoft.UI.Xaml.Markup.XamlReader.Load(
            "<ItemsPanelTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'><StackPanel Orientation='Horizontal'/></ItemsPanelTemplate>");
        RegisterPropertyChangedCallback(ItemsProperty, (s, e) => list.ItemsSource = Items);
        list.SelectionChanged += (s, e) =>
        {
            if (list.SelectedItem is dalnefen.Toolkit14.MenuItem item)
            {
                foreach (var other in Items) other.Selected = other == item;
                SelectionChanged?.Invoke(this, item);
            }
        };
        Content = list;
    }
}
