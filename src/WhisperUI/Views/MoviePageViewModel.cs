using dalnefen.ScorpioPlayer.Core.Cast;
using dalnefen.Toolkit14;
using MoviesFinder;
using Newtonsoft.Json.Linq;

namespace WhisperUI;

/// <summary>
/// The title page's model (MovieDetailPage): the title's metadata from the metadata service, its seasons and
/// episodes, its files (played with the system's player, or sent to the user's device when casting is on, or
/// downloaded), the trailer, the watchlist (IMemCacheIDGroup) and the watched mark (GlobalApp.Finder).
/// </summary>
public class MoviePageViewModel(MovieMetadataClient metadata, IMemCacheIDGroup lists, TheFilePlayer player) : ViewModelBase
{
    public string IMDbId { get; private set; }

    MovieBasic _movieBasic;
    public MovieBasic MovieBasic { get => _movieBasic; private set => Set(ref _movieBasic, value); }

    MovieBasic _itemDetail;
    public MovieBasic ItemDetail { get => _itemDetail; private set => Set(ref _itemDetail, value); }

    TitleSpecs _item;
    /// <summary>The title's specifications (OMDb shaped).</summary>
    public TitleSpecs Item { get => _item; private set => Set(ref _item, value); }

    public TitleSpecs TitleSpecsItem => Item;

    /// <summary>The title as IMDb names it, where it differs from the one shown.</summary>
    public string IMDbTitle => ItemDetail?.OriginalTitle;

    public string Backdrop => MovieBasic?.PictureUrl;

    public string Poster => MovieBasic?.PosterUrl;

    string _thePoster;
    /// <summary>The picture shown big: the poster, the season's poster, or the wide picture.</summary>
    public string ThePoster { get => _thePoster; set => Set(ref _thePoster, value); }

    public string TagLineOrPlot => MovieBasic?.TagLine.IsNotEmptyItems() == true ? MovieBasic.TagLine : MovieBasic?.Plot;

    public string[] WatchProviderItems => MovieBasic?.WatchProviders ?? [];

    public IInfoItem[] InfoItems => Item == null ? [] :
        new (string Key, string Value)[]
        {
            ("TT_Runtime", Item.Runtime), ("TT_Released", Item.Released), ("TT_Genre", Item.Genre), ("TT_Rated", Item.Rated),
            ("TT_Production", Item.Production), ("TT_BoxOffice", Item.BoxOffice), ("TT_Awards", Item.Awards),
        }.Where(i => i.Value.IsNotEmptyItems() && i.Value != "N/A").Select(i => (IInfoItem)new InfoItem { Key = i.Key.Translate(), Value = i.Value }).ToArray();

    public CastItem[] PeoplesItems => MovieBasic?.Casts;

    /// <summary>The collection the title belongs to (Payload: its CollectionItem).</summary>
    public SelectionItem BelongsToCollection => MovieBasic?.Collection == null ? null : new SelectionItem { DisplayName = MovieBasic.Collection.Name, Payload = MovieBasic.Collection };

    /// <summary>The file of a film that is played (the first); a series plays its episodes' files.</summary>
    public TheFile BestFile => MovieBasic?.Files?.FirstOrDefault();

    public bool CanPlay => BestFile != null;

    public bool HasTrailer => MovieBasic?.Trailer.IsNotEmptyItems() == true;

    /// <summary>1 when the title is marked as watched, else 0.</summary>
    public double MovieProgress => GlobalApp.Finder.Watcheds.Any(w => w.P4 == IMDbId) ? 1 : 0;

    public double Progress => MovieProgress;

    SeasonItem _currentSeason;
    public SeasonItem CurrentSeason { get => _currentSeason; private set => Set(ref _currentSeason, value); }

    EpisodeItem _currentEpisode;
    public EpisodeItem CurrentEpisode { get => _currentEpisode; set => Set(ref _currentEpisode, value); }

    bool _isLiked;
    /// <summary>The title is on the user's watchlist.</summary>
    public bool IsLiked { get => _isLiked; private set => Set(ref _isLiked, value); }

    bool _isBusyTheFiles;
    public bool IsBusyTheFiles { get => _isBusyTheFiles; private set => Set(ref _isBusyTheFiles, value); }

    double _downloadProgress;
    public double DownloadProgress { get => _downloadProgress; private set => Set(ref _downloadProgress, value); }

    public Action MoreCallback { get; set; }

    public SimpleCommand MoreCommand => new(_ => MoreCallback?.Invoke());

    /// <summary>Plays the film's file; the parameter "download" downloads it instead.</summary>
    public SimpleCommand PlaybackCommand => new(async p =>
    {
        try
        {
            if (BestFile == null) return;
            if (p as string == "download") await DownloadAsync(BestFile);
            else await PlayAsync(BestFile);
        }
        catch (Exception e)
        {
            e.TrackError();
        }
    });

    public SimpleCommand PlaybackTrailerCommand => new(async _ =>
    {
        if (HasTrailer) await PlayAsync(new TheFile { Name = MovieBasic.Title, Url = MovieBasic.Trailer });
    });

    public SimpleCommand ToggleWatchlistCommand => new(async _ => await ToggleLiledAsync());

    /// <summary>Shows the next season (after the last, the first).</summary>
    public SimpleCommand ChangeSeasonCommand => new(_ =>
    {
        var seasons = MovieBasic?.Seasons;
        if (seasons.IsEmptyItems()) return;
        CurrentSeason = seasons[(Array.IndexOf(seasons, CurrentSeason) + 1) % seasons.Length];
        RaisePropertyChanged(nameof(Poster));
    });

    public GoogleTV GoogleTV { get; } = new();

    public CastManager CastManager { get; } = new();

    /// <summary>The controls of the page that show this model.</summary>
    public PageAccessor PageAccessor { get; } = new();

    /// <summary>Loads the title; "Completed" is raised when it is in.</summary>
    public async Task LoadAsync(string imdbId)
    {
        IMDbId = imdbId;
        using (MakeBusy())
        {
            var json = await metadata.GetAsync<JObject>($"title/{Uri.EscapeDataString(imdbId)}");
            if (json == null) return;
            MovieBasic = json.ToObject<MovieBasic>();
            Item = json.ToObject<TitleSpecs>();
            ItemDetail = MovieBasic;
            ThePoster = Poster;
            CurrentSeason = MovieBasic.Seasons?.FirstOrDefault();
            IsLiked = WatchlistIds().Contains(imdbId);
            foreach (var name in new[] { nameof(TitleSpecsItem), nameof(IMDbTitle), nameof(Backdrop), nameof(Poster), nameof(TagLineOrPlot), nameof(WatchProviderItems), nameof(InfoItems),
                nameof(PeoplesItems), nameof(BelongsToCollection), nameof(CanPlay), nameof(HasTrailer), nameof(MovieProgress), nameof(Progress) })
                RaisePropertyChanged(name);
        }
        RaisePropertyChanged("Completed");
    }

    string[] WatchlistIds() => (lists.MyWatchlist?.Value ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);

    /// <summary>Puts the title on the watchlist, or takes it off.</summary>
    public Task ToggleLiledAsync()
    {
        IsBusyTheFiles = true;
        var ids = WatchlistIds().ToList();
        if (!ids.Remove(IMDbId)) ids.Add(IMDbId);
        lists.MyWatchlist = new IDGroup { Key = nameof(IMemCacheIDGroup.MyWatchlist), Value = string.Join(",", ids) };
        IsLiked = ids.Contains(IMDbId);
        IsBusyTheFiles = false;
        return Task.CompletedTask;
    }

    /// <summary>Plays the episode's file.</summary>
    public async void EpisodeItemSelected(EpisodeItem item, FrameworkElement source)
    {
        CurrentEpisode = item;
        if (item.BestFile == null) return;
        try
        {
            await PlayAsync(item.BestFile);
        }
        catch (Exception e)
        {
            e.TrackError();
        }
    }

    public Task PlayAsync(TheFile file) => player.PlayAsync(file);

    public Task<string> DownloadAsync(TheFile file) => player.DownloadAsync(file, new Progress<double>(p => DownloadProgress = p));
}

/// <summary>The page that shows a model, so that the model can reach its controls.</summary>
public partial class PageAccessor
{
    public MovieDetailPageAccessor CurrentMovieDetailPage { get; } = new();
}

public partial class MovieDetailPageAccessor
{
    public Button PlayButton { get; set; }

    public Button SeasonButton { get; set; }

    public Page ThePage { get; set; }
}
