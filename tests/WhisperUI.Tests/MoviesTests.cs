using System.Globalization;
using dalnefen.ScorpioPlayer.Core.IMDb;
using dalnefen.Toolkit14;
using MovieMetadataStandIn;
using MoviesFinder;
using Microsoft.UI.Xaml;
using WhisperUI.Helpers;

namespace WhisperUI.Tests;

/// <summary>The movie-metadata stand-in, started once with the tests' data; the settings point the app at it.</summary>
static class MovieData
{
    const string Json = """
    {
      "titles": [
        { "IMDbId": "tt0111161", "Title": "The Shawshank Redemption", "Year": "1994", "Genre": "Drama", "Actors": "Tim Robbins, Morgan Freeman",
          "Ratings": { "IMDb": "9.3/10", "Metacritic": "N/A" }, "Sources": [ "HighSpeed" ], "LocalTitles": { "fr": "Les Évadés" } },
        { "IMDbId": "tt0068646", "Title": "The Godfather", "Year": "1972", "Genre": "Crime, Drama", "Actors": "Marlon Brando, Al Pacino" },
        { "IMDbId": "tt0071562", "Title": "The Godfather Part II", "Year": "1974", "Genre": "Crime, Drama", "Actors": "Al Pacino, Robert De Niro" }
      ],
      "people": [
        { "ID": 1158, "IMDbId": "nm0000199", "Name": "Al Pacino", "Biography": "American actor." },
        { "ID": 192, "IMDbId": "nm0000151", "Name": "Morgan Freeman", "RelatedIMDbIds": [ "tt0111161" ] }
      ],
      "spotlights": [ { "Title": "The 70s", "Logo": "http://localhost/70s.png", "Items": "tt0068646,tt0071562" } ]
    }
    """;

    static readonly Lazy<MovieMetadataServer> Server = new(() => new MovieMetadataServer(Json));

    public static void Use()
    {
        App.RegisterServices();
        IOC.Container.GetInstance<IAppSettings>().MovieMetadataUrl = Server.Value.Url;
    }
}

public class MoviesTests
{
    public MoviesTests() => MovieData.Use();

    [Fact]
    public async Task CoverGetsItsTitleOnceFromTheMetadataServiceWithItsSources()
    {
        var store = IOC.Container.GetInstance<IIMDbIItemStore<IMovieBasic>>();
        var updates = new List<string>();
        store.ItemUpdated += (s, e) => updates.Add(e.Value.IMDbId);
        var item = await store.RequestItemAsync("tt0068646");
        Assert.Equal("The Godfather", item.Title);
        Assert.Same(item, await store.RequestItemAsync("tt0068646"));
        Assert.Same(item, store.TryRequestItem("tt0068646"));
        Assert.Equal(["tt0068646"], updates);

        Assert.Null(await store.RequestItemAsync("tt9999999"));
        Assert.Null(store.TryRequestItem("tt9999999"));

        await store.RequestItemAsync("tt0111161");
        var files = IOC.Container.GetInstance<ITheFileItemService>();
        Assert.True(files.IsInHighSpeed("tt0111161"));
        Assert.False(files.IsInChromecast("tt0111161"));
        Assert.False(files.IsInScorpioPlus("tt0068646"));
    }

    [Fact]
    public void TitleIsShownInTheUsersLanguageWhereTheMetadataHasIt()
    {
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            var localizer = IOC.Container.GetInstance<IMovieLocalizer>();
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            var french = new MovieBasic { Title = "The Shawshank Redemption", LocalTitles = new() { ["fr"] = "Les Évadés" } };
            localizer.Localize(french);
            Assert.Equal("Les Évadés", french.Title);
            var other = new MovieBasic { Title = "The Godfather" };
            localizer.Localize(other);
            Assert.Equal("The Godfather", other.Title);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public async Task PersonPageLoadsThePersonAndFindsTheirTitlesByNameWhenNoneAreListed()
    {
        var vm = IOC.Container.GetInstance<PersonPageViewModel>();
        vm.IMDbId = "nm0000199";
        await vm.LoadAsync();
        Assert.Equal("American actor.", vm.ItemDetail.Biography);
        Assert.Equal(["tt0068646", "tt0071562"], vm.ItemDetail.RelatedIMDbIds);
        Assert.False(vm.IsBusy);

        var byTmdbId = IOC.Container.GetInstance<PersonPageViewModel>();
        byTmdbId.IMDbId = "192";
        await byTmdbId.LoadAsync();
        Assert.Equal(["tt0111161"], byTmdbId.ItemDetail.RelatedIMDbIds);

        var unknown = IOC.Container.GetInstance<PersonPageViewModel>();
        unknown.IMDbId = "nm9999999";
        await unknown.LoadAsync();
        Assert.Null(unknown.ItemDetail);
        Assert.False(unknown.IsBusy);
    }

    [Fact]
    public async Task PersonPageIsSentToTheCastDeviceOnlyWhenCastingIsOn()
    {
        using var device = new System.Net.HttpListener();
        var url = $"http://localhost:{TestSetup.FreePort()}/";
        device.Prefixes.Add(url);
        device.Start();
        var received = device.GetContextAsync();
        try
        {
            AppGlobalSettings.CurrentDevice = url;
            AppGlobalSettings.CastToDevice = false;
            var quiet = IOC.Container.GetInstance<PersonPageViewModel>();
            quiet.IMDbId = "nm0000151";
            await quiet.LoadAsync();
            Assert.False(received.IsCompleted);

            AppGlobalSettings.CastToDevice = true;
            AppGlobalSettings.ProfileID = 4;
            var cast = IOC.Container.GetInstance<PersonPageViewModel>();
            cast.IMDbId = "nm0000151";
            var loading = cast.LoadAsync();
            var context = await received.WaitAsync(TimeSpan.FromSeconds(10));
            var command = new StreamReader(context.Request.InputStream).ReadToEnd().FromJSONObject<DeviceCommand>();
            context.Response.Close();
            await loading;
            Assert.Equal("PersonPage", command.Command);
            Assert.Equal(4, command.ProfileID);
            Assert.Equal("Morgan Freeman", command.Payload.FromJSONObject<PeopleDetail>().Name);
        }
        finally
        {
            AppGlobalSettings.CastToDevice = false;
            AppGlobalSettings.CurrentDevice = null;
        }
    }

    [Fact]
    public async Task CastSearchFindsTheTitlesOfANameAndNothingWhenTheServiceFails()
    {
        Assert.Equal(["tt0068646", "tt0071562"], await IMDbService.TryScorpioSearchMultipleIdAsync("pacino"));
        Assert.Empty(await IMDbService.TryScorpioSearchMultipleIdAsync("Nobody Known"));
        var settings = IOC.Container.GetInstance<IAppSettings>();
        settings.MovieMetadataUrl = "http://localhost:1/";
        Assert.Empty(await IMDbService.TryScorpioSearchMultipleIdAsync("pacino"));
        settings.MovieMetadataUrl = "";
        Assert.Empty(await IMDbService.TryScorpioSearchMultipleIdAsync("pacino"));
    }

    [Fact]
    public async Task PlaylistShowsAllMoviesOrTheIdsOfItsPlaylistAndSwitchesBetweenPlaylists()
    {
        var all = IOC.Container.GetInstance<PlaylistPageViewModel>();
        all.PlaylistType = "Movies";
        await all.LoadAsync();
        Assert.Equal(["tt0111161", "tt0068646", "tt0071562"], all.Items.Select(i => i.IMDbId));

        var group = IOC.Container.GetInstance<PlaylistPageViewModel>();
        group.PlaylistType = "SourceGroup";
        group.Playlists = [new IDGroup { Key = "Drama", Value = "tt0111161, tt0068646,tt0111161," }, new IDGroup { Key = "Crime", Value = "tt0071562" }];
        group.CurrentPlaylist = group.Playlists[0];
        await group.LoadAsync();
        Assert.Equal(["tt0111161", "tt0068646"], group.Items.Select(i => i.IMDbId));
        await group.SwitchToAsync(group.Playlists[1]);
        Assert.Equal("Crime", group.CurrentPlaylist.Key);
        Assert.Equal(["tt0071562"], group.Items.Select(i => i.IMDbId));
        await group.SwitchToAsync(new IDGroup { Key = "All movies" });
        Assert.Equal(["tt0111161", "tt0068646", "tt0071562"], group.Items.Select(i => i.IMDbId));
    }

    [Fact]
    public async Task ProfilesListsTheSavedProfilesMarksTheActiveOneAndEndsWithTheAddSlot()
    {
        var finder = GlobalApp.Finder;
        foreach (var key in (await finder.GetValuesAsync(finder.UserProfileKey, true)).Keys) await finder.DeleteAsync(key);
        await finder.SetValueAsync($"{finder.UserProfileKey}_1", new ProfileItem { ID = 1, Name = "Kids", Poster = "p1" }.ToJSONString());
        await finder.SetValueAsync($"{finder.UserProfileKey}_0", new ProfileItem { ID = 0, Name = "Me", Poster = "p0" }.ToJSONString());
        await finder.SetValueAsync($"{finder.UserProfileKey}_2", new ProfileItem { ID = 2, Name = "Gone", Deleted = true }.ToJSONString());
        AppGlobalSettings.ProfileID = 1;

        var vm = IOC.Container.GetInstance<UserPageViewModel>();
        await vm.LoadAsync();
        Assert.Equal(["Me", "Kids"], vm.UserProfiles.Where(p => !p.IsEmpty).Select(p => p.Name));
        Assert.Equal([false, true], vm.UserProfiles.Where(p => !p.IsEmpty).Select(p => p.IsEnabled));
        Assert.True(vm.UserProfiles.Last().IsEmpty);
    }

    [Fact]
    public async Task MovieHomeShowsTheSpotlightsAndAllMoviesThenAPlaylistPerGenre()
    {
        var vm = IOC.Container.GetInstance<UserPageViewModel>();
        await vm.LoadAsync();
        Assert.Equal("tt0068646,tt0071562", vm.Spotlights.Single(s => s.Title == "The 70s").Items);
        Assert.Equal(["All movies", "Crime", "Drama"], vm.Genres.Select(g => g.Title));
        Assert.True(vm.Genres[0].Items.IsEmptyItems());
        Assert.Equal("tt0111161,tt0068646,tt0071562", vm.Genres[2].Items);
    }

    [Fact]
    public void ChosenAvatarGoesToTheProfileBeingEditedOrStartsANewOne()
    {
        var edited = new ProfileItem { ID = 3, Name = "Me", Poster = "old.png" };
        ExploreAvatarPage._ProfileItem = edited;
        Assert.Same(edited, ExploreAvatarPage.ChooseAvatar("icons/7.png"));
        Assert.Equal("icons/7.png", edited.Poster);

        ExploreAvatarPage._ProfileItem = null;
        var created = ExploreAvatarPage.ChooseAvatar("icons/8.png");
        Assert.Equal(-1, created.ID);
        Assert.Equal("icons/8.png", created.Poster);
    }

    [Fact]
    public async Task PinPageUnlocksOnlyThroughWindowsHello()
    {
        Assert.NotNull(IOC.Container.GetInstance<PinPageViewModel>().CustomEvent);
        Assert.False(await PasswordHello.Services.MicrosoftPassportHelper.MicrosoftPassportAvailableCheckAsync());
        Assert.False(await PasswordHello.Services.MicrosoftPassportHelper.CreatePassportKeyAsync());
    }

    [Fact]
    public void StorageBarCountsTheAppFolderWithItsSubfoldersAndTheDrive()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            File.WriteAllBytes(Path.Combine(folder, "a.bin"), new byte[10]);
            File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "sub")).FullName, "b.bin"), new byte[20]);
            var (total, free, app) = PhoneStorageControl.Measure(folder);
            Assert.Equal(30, app);
            Assert.InRange(free, 0, total);
            Assert.Equal(0, PhoneStorageControl.Measure(Path.Combine(folder, "none")).App);
            Assert.Equal("Free 1.5 KB", new FuncConverter().Convert(1536d, typeof(string), "StorageSizeConverter_Free", ""));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void CoverConvertersShowProgressTimeLeftRatingsAndSavedProfilesOnly()
    {
        var converter = new FuncConverter();
        object Convert(object value, string parameter) => converter.Convert(value, typeof(object), parameter, "");
        Assert.Equal(25.0, Convert(0.25, "ProgressValueConverter_"));
        Assert.Equal(100.0, Convert(1.5, "ProgressValueConverter_"));
        Assert.Equal(Visibility.Collapsed, Convert(-1, "StringIsVisibilityConverter_-1"));
        Assert.Equal(Visibility.Visible, Convert(4, "StringIsVisibilityConverter_-1"));
        Assert.Equal("Season 2", Convert("2", "SeasonStringConverter_"));
        Assert.Equal("Extras", Convert("Extras", "SeasonStringConverter_"));

        var watched = new ContinueIMDbItem { Duration = TimeSpan.FromMinutes(120), Progress = 0.75 };
        Assert.Equal(TimeSpan.FromMinutes(30), watched.Remaining);
        Assert.Equal("30 minutes left", Convert(watched.Remaining, "TimeSpanHumanizeConverter_"));
        Assert.Equal(TimeSpan.Zero, new ContinueIMDbItem { Duration = TimeSpan.FromMinutes(90), Progress = 1.2 }.Remaining);

        var movie = new MovieBasic { Year = "1994", Ratings = new() { ["IMDb"] = "9.3/10", ["Metacritic"] = "N/A" } };
        Assert.Equal("1994 · 9.3/10", Convert(movie, "MovieBasicToInfoBarConverter_"));
        Assert.Equal([("IMDb", "9.3/10")], MovieBasicToRatingsConverter.Ratings(movie));
        Assert.Equal("1972", Convert(new MovieBasic { Year = "1972" }, "MovieBasicToInfoBarConverter_"));
    }

    /// <summary>A series and a film with all their details, served by a stand-in of their own.</summary>
    static readonly Lazy<MovieMetadataServer> Catalogue = new(() => new MovieMetadataServer("""
    {
      "titles": [
        { "IMDbId": "tt0903747", "Title": "Breaking Bad", "Type": "series", "OriginalTitle": "Breaking Bad", "Director": "Vince Gilligan, Michelle MacLaren",
          "Actors": "Bryan Cranston", "Plot": "A teacher turns to crime.", "Runtime": "49 min", "Awards": "N/A", "Genre": "Crime",
          "PosterUrl": "http://localhost/poster.jpg", "PictureUrl": "http://localhost/wide.jpg", "RelatedIMDbIds": [ "tt0068646" ],
          "Casts": [ { "Name": "Bryan Cranston", "CharacterOrRole": "Walter White", "IdOrName": "nm0186505" } ],
          "Collection": { "Name": "Breaking Bad universe", "IMDbs": [ "tt0903747", "tt3032476" ] },
          "Seasons": [
            { "Season": 1, "PosterUrl": "/s1.jpg", "Episodes": [ { "EpisodeIndex": 1, "Title": "Pilot", "BestFile": { "Name": "s1e1.mkv", "Url": "http://localhost/s1e1.mkv" } } ] },
            { "Season": 2, "PosterUrl": "/s2.jpg", "Episodes": [ { "EpisodeIndex": 1, "Title": "Seven Thirty-Seven" } ] } ] },
        { "IMDbId": "tt0068646", "Title": "The Godfather", "Type": "movie", "TagLine": "An offer you can't refuse.", "Plot": "A crime family.", "Trailer": "http://localhost/trailer.mp4",
          "Files": [ { "Name": "godfather.mkv", "Url": "http://localhost/godfather.mkv" } ] }
      ],
      "spotlights": [ { "Title": "Crime stories", "Items": "tt0903747,tt0068646" } ]
    }
    """));

    static MoviePageViewModel TitlePage()
    {
        IOC.Container.GetInstance<IAppSettings>().MovieMetadataUrl = Catalogue.Value.Url;
        return IOC.Container.GetInstance<MoviePageViewModel>();
    }

    [Fact]
    public async Task TitlePageLoadsTheTitleWithItsSeasonsCastCollectionAndDetails()
    {
        var vm = TitlePage();
        var changed = new List<string>();
        vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
        await vm.LoadAsync("tt0903747");
        Assert.Equal("Completed", changed.Last());
        Assert.Equal(["Vince Gilligan", "Michelle MacLaren"], vm.MovieBasic.Directors);
        Assert.Equal("A teacher turns to crime.", vm.TagLineOrPlot);
        Assert.Equal("http://localhost/poster.jpg", vm.ThePoster);
        Assert.Equal(["Runtime", "Genre"], vm.InfoItems.Select(i => i.Key));
        Assert.Equal("Walter White", vm.PeoplesItems.Single().CharacterOrRole);
        Assert.Equal(["tt0903747", "tt3032476"], ((ICollectionItem)vm.BelongsToCollection.Payload).IMDbs);
        Assert.False(vm.CanPlay);
        Assert.False(vm.HasTrailer);

        Assert.Equal(1, vm.CurrentSeason.Season);
        Assert.True(vm.CurrentSeason.Episodes[0].CanPlay);
        vm.ChangeSeasonCommand.Execute(null);
        Assert.Equal(2, vm.CurrentSeason.Season);
        Assert.False(vm.CurrentSeason.Episodes[0].CanPlay);
        vm.ChangeSeasonCommand.Execute(null);
        Assert.Equal(1, vm.CurrentSeason.Season);

        var film = TitlePage();
        await film.LoadAsync("tt0068646");
        Assert.Equal("An offer you can't refuse.", film.TagLineOrPlot);
        Assert.True(film.CanPlay);
        Assert.True(film.HasTrailer);
        Assert.Null(film.CurrentSeason);
        Assert.Null(film.BelongsToCollection);

        var unknown = TitlePage();
        await unknown.LoadAsync("tt0000000");
        Assert.Null(unknown.MovieBasic);
        Assert.False(unknown.IsBusy);
    }

    [Fact]
    public async Task MovieHomeHasABannerTitleTheCollectionsAndExploresSeriesAndOriginalsByType()
    {
        TitlePage();
        var home = IOC.Container.GetInstance<UserPageViewModel>();
        await home.LoadAsync();
        Assert.Equal("tt0903747", home.HeroIMDbId);
        Assert.Equal(["tt0903747", "tt3032476"], home.Collections.Single().IMDbs);

        var series = IOC.Container.GetInstance<PlaylistPageViewModel>();
        series.PlaylistType = "Series";
        await series.LoadAsync();
        Assert.Equal(["tt0903747"], series.Items.Select(i => i.IMDbId));
        Assert.Equal("Series", series.CurrentPlaylist.Key);
        var originals = IOC.Container.GetInstance<PlaylistPageViewModel>();
        originals.PlaylistType = "Original";
        await originals.LoadAsync();
        Assert.Empty(originals.Items);
    }

    [Fact]
    public async Task TitleSearchSuggestsTheNamesOfTheTitlesFoundAndFindsTheirIds()
    {
        Assert.Equal(["The Shawshank Redemption"], await IMDbService.TryGetSuggestAsync("robbins"));
        Assert.Empty(await IMDbService.TryGetSuggestAsync("Nobody Known"));
        var search = IOC.Container.GetInstance<TPlayer.Views.DLNewPageViewModel>();
        Assert.Equal(["tt0111161"], await search.FindAsync(" shawshank "));
        Assert.False(search.IsBusy);
    }

    [Fact]
    public async Task TitleGoesOnAndOffTheWatchlistAndIsMarkedWatchedByItsFinderKey()
    {
        var vm = TitlePage();
        await vm.LoadAsync("tt0068646");
        var before = vm.IsLiked;
        await vm.ToggleLiledAsync();
        Assert.NotEqual(before, vm.IsLiked);
        var again = TitlePage();
        await again.LoadAsync("tt0068646");
        Assert.Equal(vm.IsLiked, again.IsLiked);
        await again.ToggleLiledAsync();
        Assert.Equal(before, again.IsLiked);

        var finder = GlobalApp.Finder;
        var key = finder.WatchedKeyFull("tt0068646", 0, 0);
        try
        {
            var at = new DateTime(2026, 1, 2, 3, 4, 5);
            await finder.SetValueAsync(key, at.ToBinary().ToString());
            var mark = finder.Watcheds.Single(w => w.P4 == "tt0068646");
            Assert.Equal(at, mark.P1);
            Assert.Equal(1, vm.MovieProgress);
            await finder.DeleteAsync(finder.WatchedKeyDeleteFull("tt0068646", 0, 0));
            Assert.Equal(0, vm.MovieProgress);
        }
        finally
        {
            await finder.DeleteAsync(key);
        }
    }

    [Fact]
    public async Task FileButtonsDownloadTheFileIntoTheDownloadFolderAndPlayOnTheCastDevice()
    {
        var settings = IOC.Container.GetInstance<SettingsStore>();
        var folder = Directory.CreateTempSubdirectory().FullName;
        var movie = Path.Combine(folder, "movie.mkv");
        File.WriteAllBytes(movie, new byte[200_000]);
        settings.Set("MovieDownloadFolder", Path.Combine(folder, "downloads"));
        using var device = new System.Net.HttpListener();
        var url = $"http://localhost:{TestSetup.FreePort()}/";
        device.Prefixes.Add(url);
        device.Start();
        try
        {
            var buttons = IOC.Container.GetInstance<PlaybackButtonControlViewModel>();
            buttons.Item = new TheFile { Name = "Film.mkv", Url = movie };
            Assert.True(buttons.CanPlay);
            var saved = await buttons.DownloadAsync();
            Assert.Equal(Path.Combine(folder, "downloads", "Film.mkv"), saved);
            Assert.Equal(200_000, new FileInfo(saved).Length);

            buttons.Item = new TheFile { Url = Path.Combine(folder, "none.mkv") };
            Assert.Null(await buttons.DownloadAsync());

            buttons.Item = new TheFile { Url = url + "films/web.mkv" };
            var fetching = buttons.DownloadAsync();
            var request = await device.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(10));
            request.Response.ContentLength64 = 1000;
            request.Response.OutputStream.Write(new byte[1000]);
            request.Response.Close();
            Assert.Equal(Path.Combine(folder, "downloads", "web.mkv"), await fetching);
            Assert.Equal(1000, new FileInfo(await fetching).Length);

            AppGlobalSettings.CurrentDevice = url;
            AppGlobalSettings.CastToDevice = true;
            var playing = IOC.Container.GetInstance<TheFilePlayer>().PlayAsync(new TheFile { Url = "http://localhost/godfather.mkv" });
            var context = await device.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(10));
            var command = new StreamReader(context.Request.InputStream).ReadToEnd().FromJSONObject<DeviceCommand>();
            context.Response.Close();
            await playing;
            Assert.Equal("Play", command.Command);
            Assert.Equal("http://localhost/godfather.mkv", command.Payload);
        }
        finally
        {
            AppGlobalSettings.CastToDevice = false;
            AppGlobalSettings.CurrentDevice = null;
            settings.Set("MovieDownloadFolder", "");
        }
    }

    [Fact]
    public void TitlePageConvertersTellPlayFromResumeAndHideUnknownValues()
    {
        var converter = new FuncConverter();
        object Convert(object value, string parameter) => converter.Convert(value, typeof(object), parameter, "");
        Assert.Equal("Play", Convert(0d, "DoubleToTextConverter_Play-Resume"));
        Assert.Equal("Resume", Convert(0.4, "DoubleToTextConverter_Play-Resume"));
        Assert.Equal("Play", Convert(1d, "DoubleToTextConverter_Play-Resume"));
        Assert.Equal("\uF78C", Convert(true, "GlyphConverter_F78C-E710"));
        Assert.Equal("\uE710", Convert(false, "GlyphConverter_F78C-E710"));
        Assert.Equal("3. Pilot", Convert(new EpisodeItem { EpisodeIndex = 3, Title = "Pilot" }, "EpisodeNumberTitleConverter_"));
        Assert.Equal("", Convert("N/A", "TaglineConverter_"));
        Assert.Equal(Visibility.Collapsed, new NAToVisibilityConverter().Convert(new[] { "N/A" }, null, null, ""));
        Assert.Equal(Visibility.Visible, new NAToVisibilityConverter().Convert(new[] { "Vince Gilligan" }, null, null, ""));
        Assert.Equal("Director: Vince Gilligan", IMDbMetaStringToTextBlockConverter.Lines(new TitleSpecs { Director = "Vince Gilligan", Actors = "N/A" }));
    }
}
