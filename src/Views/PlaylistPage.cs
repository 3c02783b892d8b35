/*
 * Shows one playlist of titles as a wrapping grid of covers, with a switcher control above it and,
 * when the view model holds more than one playlist, a row of buttons to switch between them. On
 * each navigation the page takes its view model from the navigation parameter or the container,
 * awaits LoadAsync, then rebuilds all of its content. ShowItems replaces only the grid, so a
 * switch keeps the switcher and the buttons. The view model turns PlaylistType and CurrentPlaylist
 * into a comma-separated id list, and that list into Items.
 */
using dalnefen.ScorpioPlayer.Core.IMDb;
using dalnefen.Toolkit14;
using MoviesFinder;

namespace WhisperUI;

/// <summary>
/// A playlist of titles as a grid of covers. Opened with its PlaylistPageViewModel (XamarinExtension.GotoPage);
/// a group of playlists (genres, spotlights) shows a button per playlist to switch between them.
/// </summary>
public sealed partial class PlaylistPage : Page
{
    public PlaylistPageViewModel VM { get; private set; }

    readonly StackPanel _root = new() { Margin = new Thickness(24), Spacing = 16 };
    readonly ScrollViewer _scroller = new();

    public PlaylistPage()
    {
        _scroller.Content = _root;
        _scroller.ViewChanged += (s, e) =>
        {
            // With nothing to scroll, ScrollableHeight is 0 and no load is asked for. Otherwise,
            // with a ScrollableHeight of 1000, the first child of _root that implements
            // IHasMoreItems is asked for more once VerticalOffset passes 700.
            if (_scroller.ScrollableHeight > 0 && _scroller.VerticalOffset > _scroller.ScrollableHeight * 0.7)
                _root.Children.OfType<IHasMoreItems>().FirstOrDefault()?.LoadMore();
        };
        Content = _scroller;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        VM = e.Parameter as PlaylistPageViewModel ?? IOC.Container.GetInstance<PlaylistPageViewModel>();
        await VM.LoadAsync();
        // The clear comes after the await, so the old content stays up while loading, and a
        // repeated navigation rebuilds the page instead of appending to it.
        _root.Children.Clear();
        // The switcher gets the current key and all keys as one JSON string; either part is null
        // when CurrentPlaylist or Playlists is null.
        var switcher = new PlaylistSwitherControl(new bp<string, string[]>(VM.CurrentPlaylist?.Key, VM.Playlists?.Select(c => c.Key).ToArray()).ToJSONString());
        _root.Children.Add(switcher);
        // A null Playlists makes the comparison false, so buttons appear only for two or more
        // playlists.
        if (VM.Playlists?.Length > 1)
        {
            var groups = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
            foreach (var group in VM.Playlists)
            {
                var button = new Button { Content = group.Key };
                // Each handler captures its own group. The switcher is told first, then the view
                // model reloads, then the grid is rebuilt from the new Items.
                button.Click += async (s, a) =>
                {
                    switcher.ClickedOnItem(group.Key);
                    await VM.SwitchToAsync(group);
                    ShowItems();
                };
                groups.Children.Add(button);
            }
            _root.Children.Add(new ScrollViewer { Content = groups, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled });
        }
        ShowItems();
    }

    void ShowItems()
    {
        // ToList copies the matches so removing them does not change the collection being
        // enumerated.
        foreach (var old in _root.Children.OfType<WrapHListControl>().ToList()) _root.Children.Remove(old);
        var list = new WrapHListControl(6, 12, 12);
        list.Items.AddRange(VM.Items);
        // Called after the items are added, so load-more starts from the filled list.
        list.InitLoadMore();
        _root.Children.Add(list);
    }
}

public class PlaylistPageViewModel : ViewModelBase
{
    /// <summary>"Movies": every title; "Series", "Original": the titles of that type; "Source": the ids of CurrentPlaylist;
    /// "SourceGroup": CurrentPlaylist, one of Playlists (one with no ids, as "All movies", is every title).</summary>
    public string PlaylistType { get; set; }

    IDGroup _currentPlaylist;
    public IDGroup CurrentPlaylist { get => _currentPlaylist; set => Set(ref _currentPlaylist, value); }

    public IDGroup[] Playlists { get; set; }

    IMDbItem[] _items = [];
    public IMDbItem[] Items { get => _items; private set => Set(ref _items, value); }

    public override async Task LoadAsync()
    {
        using var _ = MakeBusy();
        // Because && binds tighter than ||, this means "Movies", or "SourceGroup" whose
        // CurrentPlaylist Value is null or empty. Every other type, "Source" included, keeps
        // CurrentPlaylist as it was set.
        if (PlaylistType == "Movies" || PlaylistType == "SourceGroup" && string.IsNullOrEmpty(CurrentPlaylist?.Value))
            CurrentPlaylist = new IDGroup { Key = "PlaylistPage_AllMovies".Translate(), Value = string.Join(",", await IMDbService.TryScorpioSearchMultipleIdAsync("")) };
        else if (PlaylistType is "Series" or "Original")
            CurrentPlaylist = new IDGroup { Key = $"PlaylistPage_{PlaylistType}".Translate(), Value = string.Join(",", await IMDbService.TryScorpioSearchByTypeAsync(PlaylistType)) };
        // Blank entries are dropped, entries are trimmed and duplicates removed: "tt1, tt2,,tt1"
        // gives two items, tt1 and tt2. A null Value gives no items.
        Items = (CurrentPlaylist?.Value ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Distinct().Select(id => new IMDbItem { IMDbId = id }).ToArray();
    }

    public Task SwitchToAsync(IDGroup playlist)
    {
        // Set before LoadAsync so the load reads the new playlist; for "Movies", "Series" or
        // "Original" the load replaces it again.
        CurrentPlaylist = playlist;
        return LoadAsync();
    }
}
