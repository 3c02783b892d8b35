using dalnefen.ScorpioPlayer.Core.NewPlayback;

namespace dalnefen.Toolkit14;

/// <summary>A title's metadata as the covers show it (OMDb/TMDb shaped).</summary>
public partial interface IMovieBasic
{
    string IMDbId { get; }

    string Title { get; set; }

    string PosterUrl { get; }

    string PictureUrl { get; }

    string TagLine { get; }

    /// <summary>Rating source (IMDb, Rotten Tomatoes, Metacritic...) to its value.</summary>
    Dictionary<string, string> Ratings { get; }
}

/// <summary>A title's pictures: its poster and its wide picture (backdrop).</summary>
public partial interface IMovie
{
    string PosterUrl { get; }

    string PictureUrl { get; }
}

public partial class MovieBasic : IMovieBasic, IMovie
{
    public string IMDbId { get; set; }

    public string Title { get; set; }

    public string Year { get; set; }

    public string PosterUrl { get; set; }

    public string PictureUrl { get; set; }

    public string TagLine { get; set; }

    public Dictionary<string, string> Ratings { get; set; }

    /// <summary>The title in other languages: two-letter language code to title.</summary>
    public Dictionary<string, string> LocalTitles { get; set; }

    /// <summary>The user's sources that hold the title (ScorpioPlus, Chromecast, HighSpeed).</summary>
    public string[] Sources { get; set; }

    /// <summary>The directors, comma-separated (OMDb's "Director").</summary>
    public string Director { get; set; }

    [Newtonsoft.Json.JsonIgnore]
    public string[] Directors => (Director ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    public string Plot { get; set; }

    public string OriginalTitle { get; set; }

    /// <summary>The title's logo picture (PNG), base64.</summary>
    public string LogoBase64 { get; set; }

    /// <summary>The trailer's URL.</summary>
    public string Trailer { get; set; }

    /// <summary>The files of a film that can be played (the first is the best).</summary>
    public TheFile[] Files { get; set; }

    /// <summary>The seasons of a series.</summary>
    public SeasonItem[] Seasons { get; set; }

    public MoviesFinder.CastItem[] Casts { get; set; }

    /// <summary>Titles like this one.</summary>
    public string[] RelatedIMDbIds { get; set; }

    /// <summary>The collection the title belongs to.</summary>
    public CollectionItem Collection { get; set; }

    /// <summary>The services that stream the title.</summary>
    public string[] WatchProviders { get; set; }
}

/// <summary>A file of a title or an episode: where it is (a URL or a path), its name and size.</summary>
public partial class TheFile
{
    public string Name { get; set; }

    public string Url { get; set; }

    public long Size { get; set; }
}

/// <summary>A subtitle track.</summary>
public partial class TheTrack
{
    public string Language { get; set; }

    public string Url { get; set; }
}

/// <summary>A season of a series and its episodes.</summary>
public partial class SeasonItem
{
    public int Season { get; set; }

    public string PosterUrl { get; set; }

    public EpisodeItem[] Episodes { get; set; } = [];
}

/// <summary>An episode: Progress is the part watched (0..1); it can be played when it has a file.</summary>
public partial class EpisodeItem
{
    public int Season { get; set; }

    public int EpisodeIndex { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public string AirDate { get; set; }

    public string PictureUrl { get; set; }

    public double Progress { get; set; }

    public bool IsBusy { get; set; }

    public TheFile BestFile { get; set; }

    [Newtonsoft.Json.JsonIgnore]
    public bool CanPlay => BestFile != null;
}

/// <summary>A labelled value of a title's details.</summary>
public partial interface IInfoItem
{
    string Key { get; }

    string Value { get; }
}

public partial class InfoItem : IInfoItem
{
    public string Key { get; set; }

    public string Value { get; set; }
}

/// <summary>A collection of titles (a film series): its name and its titles' IMDb ids.</summary>
public partial interface ICollectionItem
{
    string Name { get; }

    string[] IMDbs { get; }
}

public partial class CollectionItem : ICollectionItem, MoviesFinder.IItem
{
    public string Name { get; set; }

    public string[] IMDbs { get; set; }

    public string Poster { get; set; }
}

/// <summary>A cache of items fetched by IMDb id; ItemUpdated tells when one arrives.</summary>
public partial interface IIMDbIItemStore<T>
{
    event EventHandler<TypedEventArgs<T>> ItemUpdated;

    /// <summary>The cached item, or null (then it is fetched and ItemUpdated raised).</summary>
    T TryRequestItem(string imdbId);

    void RequestItem(string imdbId);

    Task<T> RequestItemAsync(string imdbId);
}

/// <summary>Shows a title in the user's language.</summary>
public partial interface IMovieLocalizer
{
    void Localize(IMovieBasic item);
}

/// <summary>A tile that can be pointed at another title, resized, or given watching progress.</summary>
public partial interface IIMDbUpdater
{
    void UpdateIMDbID(string imdbId);

    void UpdateSize(int width, int height);

    void UpdateIContinue(IIMDbProgress item);
}

/// <summary>How far a title was watched: Value is the part watched (0..1).</summary>
public partial interface IIMDbProgress
{
    string IMDbId { get; }

    TimeSpan Duration { get; }

    double Value { get; }

    DateTime UpdatedAt { get; }
}

/// <summary>A control that shows a placeholder until its content is loaded.</summary>
public partial interface ISupportSkeletonMode
{
    bool IsSkeletonMode { get; set; }
}

public partial interface IPlaylistSpotlightUpdater
{
    void UpdatePlaylistSpotlight(PlaylistSpotlight item, PlaylistSpotlight[] parent);
}

/// <summary>A featured playlist: Items are its comma-separated IMDb ids.</summary>
public partial class PlaylistSpotlight
{
    public string Title { get; set; }

    public string Logo { get; set; }

    public string Items { get; set; }
}

public partial class IdValue
{
    public string Id { get; set; }

    public string Value { get; set; }
}

/// <summary>A named list of ids: Value holds them comma-separated.</summary>
public partial class IDGroup
{
    public string Key { get; set; }

    public string Value { get; set; }
}

/// <summary>A title with its labels (a playlist switcher's data).</summary>
public partial class bp<T1, T2>
{
    public bp(T1 title, T2 labels)
    {
        Title = title;
        Labels = labels;
    }

    public T1 Title { get; set; }

    public T2 Labels { get; set; }
}

/// <summary>A busy mark a view can show.</summary>
public partial interface IIndicator
{
    void Start();

    void Stop();
}

public partial class UIViewLazyerEventArgs : EventArgs
{
    /// <summary>The group of settings (a playlist) the view chose.</summary>
    public SetttingsGroup Group { get; set; }
}

/// <summary>A view that is created when it is first shown and tells when it is chosen.</summary>
public partial interface IUIViewLazyer
{
    string Id { get; }

    IIndicator Indicator { get; set; }

    UIElement CreateView { get; }

    event EventHandler<UIViewLazyerEventArgs> Selected;
}

/// <summary>A title's specifications as the metadata service gives them (OMDb shaped; "N/A" when unknown).</summary>
public partial class TitleSpecs
{
    public string Title { get; set; }

    public string OriginalTitle { get; set; }

    public string Plot { get; set; }

    public string Runtime { get; set; }

    public string Released { get; set; }

    public string Genre { get; set; }

    public string Rated { get; set; }

    public string Director { get; set; }

    public string Production { get; set; }

    public string BoxOffice { get; set; }

    public string Awards { get; set; }

    public string Actors { get; set; }
}
