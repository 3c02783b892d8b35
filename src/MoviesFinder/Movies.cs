using System.ComponentModel;
using Newtonsoft.Json;

namespace MoviesFinder;

/// <summary>An entry of a list of covers (a title, a continue-watching item, a profile or a cast member).</summary>
public partial interface IItem { }

/// <summary>An item named by its IMDb id ("tt...").</summary>
public partial interface IIMDbItem : IItem
{
    string IMDbId { get; }
}

public partial class IMDbItem : IIMDbItem
{
    public string IMDbId { get; set; }
}

/// <summary>A title the user has started: how far (0..1) and how much time is left.</summary>
public partial interface IContinueItem : IIMDbItem
{
    double Progress { get; }

    TimeSpan Remaining { get; }
}

public partial class ContinueIMDbItem : IContinueItem
{
    public string IMDbId { get; set; }

    public TimeSpan Duration { get; set; }

    public double Progress { get; set; }

    public DateTime RecordUpdated { get; set; }

    public TimeSpan Remaining => Duration * (1 - Math.Clamp(Progress, 0, 1));
}

/// <summary>A viewer profile, kept as JSON in GlobalApp.Finder under "{UserProfileKey}_{ID}". ID -1: not saved yet.</summary>
public partial class ProfileItem : IItem, INotifyPropertyChanged
{
    public int ID { get; set; } = -1;

    string _name;
    public string Name
    {
        get => _name;
        set { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
    }

    public string Poster { get; set; }

    [JsonIgnore]
    public string CachedPoster => Poster;

    /// <summary>The "add a profile" slot of the profile list.</summary>
    public bool IsEmpty { get; set; }

    /// <summary>The active profile.</summary>
    [JsonIgnore]
    public bool IsEnabled { get; set; }

    public bool Deleted { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Tells the bindings that every member may have changed.</summary>
    public void Raise() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
}

/// <summary>A cast or crew member: IdOrName is an IMDb "nm..." id, a TMDb person id, or only a name.</summary>
public partial interface ICastItem : IItem
{
    string Name { get; }

    string CharacterOrRole { get; }

    string Birthday { get; }

    string Poster { get; }

    string IdOrName { get; }
}

public partial class CastItem : ICastItem
{
    public string Name { get; set; }

    public string CharacterOrRole { get; set; }

    public string Birthday { get; set; }

    public string Poster { get; set; }

    public string IdOrName { get; set; }
}

/// <summary>A page that takes its navigation parameter also when it is shown without a Frame.</summary>
public partial interface NativeNavigable
{
    void RaiseOnNavigatedTo(object e);
}

/// <summary>A list that shows its items page by page.</summary>
public partial interface IHasMoreItems
{
    void LoadMore();
}

/// <summary>A list that shows its first page when its items are in.</summary>
public partial interface IHasMoreItems2
{
    void InitLoadMore();
}

/// <summary>A page shown over a modal layer it can add to.</summary>
public partial interface HasModalParent
{
    UIElementCollection TheModalParent { get; set; }
}

public enum MessageTarget { Console, All }

public enum LogLevel { Info, Warning, Error }

/// <summary>A production company's or a collection's playlist, shown by its cover.</summary>
public partial class CollectionPlaylist : IItem
{
    public string Name { get; set; }

    public string Cover { get; set; }

    /// <summary>The comma-separated IMDb ids of its titles.</summary>
    public string Items { get; set; }
}
