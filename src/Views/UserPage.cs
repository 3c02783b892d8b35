/*
 * Builds the profile picker and the movie home in code. The constructor lays out a fixed stack
 * once. Each navigation reloads the view model and rebuilds the profile tiles, the active-profile
 * badge and the home sections. UserPageViewModel reads the saved profiles from GlobalApp.Finder
 * and the "home" document from the metadata client. If the home request fails, the error is
 * tracked and the spotlights, genres and collections are left unchanged. While the page is shown,
 * it redraws the badge on ConstantValues.UserProfileChanged and unsubscribes on leaving.
 */
using dalnefen.Toolkit14;
using MoviesFinder;

namespace WhisperUI;

/// <summary>
/// The movie app's main page, opened after the Windows Hello unlock: "Who's watching?" with the viewer
/// profiles (tap one to make it active, the empty tile starts a new one), Edit profiles, and the movie home.
/// The profile pages navigate in this page's Frame.
/// </summary>
public sealed partial class UserPage : Page
{
    /// <summary>
    /// Set in the constructor and again on each navigation, so it refers to the page most recently
    /// built or shown.
    /// </summary>
    public static UserPage Instance { get; private set; }

    /// <summary>
    /// Taken from the container when the field is initialized, before the constructor body runs.
    /// </summary>
    public UserPageViewModel VM { get; } = IOC.Container.GetInstance<UserPageViewModel>();

    readonly StackPanel _profiles = new() { Orientation = Orientation.Horizontal, Spacing = 16, HorizontalAlignment = HorizontalAlignment.Center };
    readonly StackPanel _home = new() { Spacing = 24 };
    readonly ContentControl _activeProfile = new() { HorizontalAlignment = HorizontalAlignment.Right };

    public IEnumerable<ProfileItem> UserProfiles => VM.UserProfiles;

    public UserPage()
    {
        Instance = this;
        var edit = new Button { Content = "EditprofilesText".Translate(), HorizontalAlignment = HorizontalAlignment.Center };
        // Only real profiles are passed, without the empty add slot that LoadAsync appends.
        edit.Click += (s, e) => Frame.Navigate(typeof(EditProfilesPage), VM.UserProfiles.Where(p => !p.IsEmpty).ToArray());
        var search = new Button { Content = "UserPage_FindTitle".Translate(), HorizontalAlignment = HorizontalAlignment.Center };
        search.Click += (s, e) => Frame.Navigate(typeof(TPlayer.Views.DLNewPage));
        Content = new ScrollViewer
        {
            Content = new StackPanel
            {
                Margin = new Thickness(24),
                Spacing = 16,
                Children =
                {
                    _activeProfile,
                    new TextBlock { Text = "UserPage_WhoIsWatching".Translate(), Style = Application.Current.Resources["TitleTextBlockStyle"] as Style, HorizontalAlignment = HorizontalAlignment.Center },
                    _profiles,
                    edit,
                    search,
                    _home,
                    new PhoneStorageControl(),
                },
            },
        };
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        Instance = this;
        IOC.Container.GetInstance<INavigation>().AppFrame = Frame;
        // Paired with the removal in OnNavigatedFrom, so each visit holds one subscription.
        ConstantValues.UserProfileChanged += UserProfileChanged;
        _home.Children.Clear();
        // A skeleton fills the home while LoadAsync is awaited and is cleared once data arrives.
        _home.Children.Add(new SkeletonHomeControl());
        await VM.LoadAsync();
        _profiles.Children.Clear();
        foreach (var profile in VM.UserProfiles)
            _profiles.Children.Add(new ProfileControl(profile));
        ShowActiveProfile();
        _home.Children.Clear();
        // HeroIMDbId is null when no spotlight has any id, and then no banner is shown.
        if (VM.HeroIMDbId != null)
            _home.Children.Add(new FlipPictureControl(new IMDbItem { IMDbId = VM.HeroIMDbId }) { Height = 230 });
        _home.Children.Add(new ExploreByTypeControl());
        _home.Children.Add(Row(VM.Spotlights, () => new SpotlightControl()));
        _home.Children.Add(Row(VM.Genres, () => new GenreControl()));
        foreach (var spotlight in VM.Spotlights)
        {
            var list = new HeaderdHListControl { HeaderText = spotlight.Title };
            var ids = UserPageViewModel.Ids(spotlight);
            // "See all" appears only when there are more ids than one page of the list.
            list.ShowSeeAll = ids.Length > list.PageSize;
            list.Items.AddRange(ids.Select(id => new IMDbItem { IMDbId = id }));
            // Called after the items are added, as on the playlist page.
            list.InitLoadMore();
            _home.Children.Add(list);
        }
        var collections = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 12 };
        foreach (var collection in VM.Collections)
            collections.Children.Add(new CoverCollectionControl(collection));
        _home.Children.Add(new ScrollViewer { Content = collections, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled, HorizontalScrollMode = ScrollMode.Enabled });
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        ConstantValues.UserProfileChanged -= UserProfileChanged;
    }

    void UserProfileChanged(object sender, EventArgs e) => ShowActiveProfile();

    void ShowActiveProfile()
    {
        // The badge shows the non-empty profile whose ID matches the saved ProfileID, and is
        // cleared when none matches.
        var active = VM.UserProfiles.FirstOrDefault(p => !p.IsEmpty && p.ID == AppGlobalSettings.ProfileID);
        _activeProfile.Content = active == null ? null : new NewProfileControl(active, 4, false, true, 48, 48);
    }

    /// <summary>A horizontal strip of playlist tiles, each given its playlist and the others.</summary>
    static ScrollViewer Row<T>(PlaylistSpotlight[] playlists, Func<T> create) where T : UIElement, IPlaylistSpotlightUpdater
    {
        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 12 };
        foreach (var playlist in playlists)
        {
            var tile = create();
            // Each tile gets its own playlist and the whole array, so it can offer the others too.
            tile.UpdatePlaylistSpotlight(playlist, playlists);
            row.Children.Add(tile);
        }
        return new ScrollViewer { Content = row, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled, HorizontalScrollMode = ScrollMode.Enabled };
    }
}

public class UserPageViewModel(MovieMetadataClient metadata) : ViewModelBase
{
    ProfileItem[] _userProfiles = [];

    /// <summary>The saved profiles (deleted ones left out, by ID), the active one marked, then the empty "add" slot.</summary>
    public ProfileItem[] UserProfiles { get => _userProfiles; private set => Set(ref _userProfiles, value); }

    public override async Task LoadAsync()
    {
        using var _ = MakeBusy();
        var values = await GlobalApp.Finder.GetValuesAsync(GlobalApp.Finder.UserProfileKey, true);
        // The pattern drops both null results and deleted profiles, and the rest are ordered by
        // ID.
        var profiles = values.Values.Select(v => v.FromJSONObject<ProfileItem>()).Where(p => p is { Deleted: false }).OrderBy(p => p.ID).ToList();
        // Exactly the profile matching the saved ProfileID is enabled; all others are turned off.
        foreach (var p in profiles) p.IsEnabled = p.ID == AppGlobalSettings.ProfileID;
        // The add slot always comes last, so even with no saved profiles the list has one entry.
        profiles.Add(new ProfileItem { IsEmpty = true, Name = "UserPage_AddProfile".Translate() });
        UserProfiles = profiles.ToArray();
        // Profiles are published before the home request, so the profile tiles do not depend on
        // the metadata call succeeding.
        try
        {
            var home = await metadata.GetAsync<MovieHome>("home");
            Spotlights = home?.Spotlights ?? [];
            // The "All movies" entry has no Items, so Ids returns an empty array for it.
            Genres = [new PlaylistSpotlight { Title = "PlaylistPage_AllMovies".Translate() }, .. home?.Genres ?? []];
            Collections = home?.Collections ?? [];
        }
        catch (Exception e)
        {
            // The error is tracked and swallowed, so the page still renders with the previous home
            // data.
            e.TrackError();
        }
    }

    PlaylistSpotlight[] _spotlights = [];
    /// <summary>The featured playlists of the movie home.</summary>
    public PlaylistSpotlight[] Spotlights { get => _spotlights; private set => Set(ref _spotlights, value); }

    PlaylistSpotlight[] _genres = [];
    /// <summary>The genres of the movie home, "All movies" first (a playlist with no items explores every title).</summary>
    public PlaylistSpotlight[] Genres { get => _genres; private set => Set(ref _genres, value); }

    CollectionItem[] _collections = [];
    /// <summary>The collections (film series) of the titles.</summary>
    public CollectionItem[] Collections { get => _collections; private set => Set(ref _collections, value); }

    /// <summary>The title of the banner: the first of the first spotlight.</summary>
    public string HeroIMDbId => Spotlights.Select(s => Ids(s).FirstOrDefault()).FirstOrDefault(id => id != null);

    /// <summary>
    /// A null Items gives an empty array; "a, b,,c" gives a, b and c. Duplicates are kept.
    /// </summary>
    public static string[] Ids(PlaylistSpotlight playlist) => (playlist.Items ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>
    /// The shape that the "home" document is read into.
    /// </summary>
    class MovieHome
    {
        public CollectionItem[] Collections { get; set; }

        public PlaylistSpotlight[] Spotlights { get; set; }

        public PlaylistSpotlight[] Genres { get; set; }
    }
}

public partial class KeyValueFinder
{
    /// <summary>The key prefix of the viewer profiles ("{UserProfileKey}_{ID}").</summary>
    public string UserProfileKey => "UserProfile";
}
