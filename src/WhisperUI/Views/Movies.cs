using Microsoft.UI.Xaml.Input;
using MoviesFinder;

namespace WhisperUI;

/// <summary>
/// A grid of covers that wraps at maxColumns and shows its Items a page at a time (InitLoadMore, then LoadMore
/// on scroll). Profiles are edited on tap, avatar icons (profiles with ID -1) are chosen, cast members and
/// titles open their pages.
/// </summary>
public sealed partial class WrapHListControl : UserControl, IHasMoreItems
{
    readonly VariableSizedWrapGrid _grid;
    readonly TextBlock _header;
    readonly double _itemWidth, _itemHeight;
    int _shown;

    public WrapHListControl(int maxColumns, int marginX, int marginY, double itemWidth = 0, double itemHeight = 0)
    {
        MaxColumns = maxColumns;
        ItemMargin = new Thickness(marginX / 2.0, marginY / 2.0, marginX / 2.0, marginY / 2.0);
        _itemWidth = itemWidth;
        _itemHeight = itemHeight;
        _header = new TextBlock { Style = Application.Current.Resources["SubtitleTextBlockStyle"] as Style, Margin = new Thickness(12, 0, 0, 8), Visibility = Visibility.Collapsed };
        _grid = new VariableSizedWrapGrid { Orientation = Orientation.Horizontal, MaximumRowsOrColumns = maxColumns, HorizontalAlignment = HorizontalAlignment.Center };
        Content = new StackPanel { Children = { _header, _grid } };
    }

    public int MaxColumns { get; }

    public Thickness ItemMargin { get; }

    public string HeaderText
    {
        get => _header.Text;
        set { _header.Text = value ?? ""; _header.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible; }
    }

    /// <summary>The room left under the list.</summary>
    public double BottomMargin { get => Padding.Bottom; set => Padding = new Thickness(Padding.Left, Padding.Top, Padding.Right, value); }

    public List<IItem> Items { get; } = new();

    public static int PageSize => 24;

    /// <summary>Shows the first page once the items are in.</summary>
    public void InitLoadMore()
    {
        if (_shown == 0) LoadMore();
    }

    public void LoadMore()
    {
        foreach (var item in Items.Skip(_shown).Take(PageSize).ToList())
        {
            var view = CreateView(item);
            view.Margin = ItemMargin;
            _grid.Children.Add(view);
            _shown++;
        }
    }

    FrameworkElement CreateView(IItem item)
    {
        FrameworkElement view = item switch
        {
            ProfileItem profile => new ProfileControl(profile, _itemWidth > 0 ? _itemWidth * 0.75 : 90) { SuppressClick = true },
            ICastItem cast => new CoverCastControl(cast),
            IContinueItem progress => new CoverPicControl(progress),
            CollectionPlaylist collection => new CoverProductionControl(collection, calc: false),
            IIMDbItem title => new CoverControl(title),
            _ => new TextBlock { Text = item.ToString() },
        };
        if (item is ProfileItem p) view.Tapped += (s, e) => Profile_Tapped(p);
        if (_itemWidth > 0) view.Width = _itemWidth;
        if (_itemHeight > 0) view.Height = _itemHeight;
        return view;
    }

    /// <summary>A saved profile opens for editing; an avatar icon goes to the profile being edited, or starts a new one.</summary>
    void Profile_Tapped(ProfileItem item)
    {
        var frame = UserPage.Instance.Frame;
        if (item.ID > -1)
        {
            frame.Navigate(typeof(ProfileEditPage), item);
            return;
        }
        var edited = ExploreAvatarPage.ChooseAvatar(item.Poster);
        if (edited.ID > -1 || frame.BackStack.LastOrDefault()?.SourcePageType == typeof(ProfileEditPage)) frame.GoBack();
        else frame.Navigate(typeof(ProfileEditPage), edited);
    }
}

/// <summary>The loading ring the profile pages show: its members are in ProgressRingControl.xaml.cs.</summary>
public sealed partial class ProgressRingControl : UserControl
{
}
