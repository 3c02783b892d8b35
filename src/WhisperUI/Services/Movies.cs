using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using dalnefen.ScorpioPlayer.Core.NewPlayback;
using dalnefen.Toolkit14;
using MoviesFinder;

namespace WhisperUI;

public partial interface IAppSettings
{
    /// <summary>The base URL of the movie-metadata service (titles, people, search).</summary>
    string MovieMetadataUrl { get; set; }

    /// <summary>The base URL of the large season and title images (TMDb's image paths).</summary>
    string MovieImageUrl { get; set; }

    int ProfileID { get; set; }
}

public partial class AppSettings
{
    public string MovieMetadataUrl { get => _store.Get<string>(nameof(MovieMetadataUrl)); set => _store.Set(nameof(MovieMetadataUrl), value); }

    public string MovieImageUrl { get => _store.Get(nameof(MovieImageUrl), "https://image.tmdb.org/t/p/original"); set => _store.Set(nameof(MovieImageUrl), value); }

    public int ProfileID { get => _store.Get(nameof(ProfileID), 0); set => _store.Set(nameof(ProfileID), value); }
}

/// <summary>Calls the movie-metadata service at the URL of the settings; no URL or no such item gives null.</summary>
[Singleton]
public class MovieMetadataClient(IAppSettings settings)
{
    static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(20) };

    public async Task<T> GetAsync<T>(string path)
    {
        var baseUrl = settings.MovieMetadataUrl;
        if (string.IsNullOrEmpty(baseUrl)) return default;
        using var response = await Http.GetAsync($"{baseUrl.TrimEnd('/')}/{path}");
        if (response.StatusCode == HttpStatusCode.NotFound) return default;
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadAsStringAsync()).FromJSONObject<T>();
    }
}

/// <summary>Titles by IMDb id, fetched once from the metadata service and kept.</summary>
public class IMDbStore(MovieMetadataClient client) : IIMDbIItemStore<IMovieBasic>
{
    readonly ConcurrentDictionary<string, Task<IMovieBasic>> _items = new();

    public event EventHandler<TypedEventArgs<IMovieBasic>> ItemUpdated;

    public IMovieBasic TryRequestItem(string imdbId)
    {
        if (_items.TryGetValue(imdbId, out var task) && task.IsCompletedSuccessfully && task.Result != null) return task.Result;
        RequestItem(imdbId);
        return null;
    }

    public void RequestItem(string imdbId) => _ = RequestItemAsync(imdbId);

    public async Task<IMovieBasic> RequestItemAsync(string imdbId)
    {
        var added = false;
        var item = await _items.GetOrAdd(imdbId, id => { added = true; return FetchAsync(id); });
        if (item == null) _items.TryRemove(imdbId, out _);
        else if (added) ItemUpdated?.Invoke(this, new TypedEventArgs<IMovieBasic> { Value = item });
        return item;
    }

    async Task<IMovieBasic> FetchAsync(string imdbId)
    {
        try
        {
            IMovieBasic item = await client.GetAsync<MovieBasic>($"title/{Uri.EscapeDataString(imdbId)}");
            return item;
        }
        catch (Exception e)
        {
            XamarinExtension.WriteMessage(e.Message);
            return null;
        }
    }
}

/// <summary>Puts a title's name in the user's language where the metadata has it.</summary>
public class MovieLocalizer : IMovieLocalizer
{
    public void Localize(IMovieBasic item)
    {
        if (item is MovieBasic m && m.LocalTitles?.TryGetValue(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, out var title) == true)
            m.Title = title;
    }
}

/// <summary>A person (TMDb shaped): ID is the TMDb id; RelatedIMDbIds their titles.</summary>
public partial interface IPeopleDetail
{
    int ID { get; }

    string IMDbId { get; }

    string Name { get; }

    string Biography { get; }

    string ProfileUrl { get; }

    string[] RelatedIMDbIds { get; set; }
}

public partial class PeopleDetail : IPeopleDetail
{
    public int ID { get; set; }

    public string IMDbId { get; set; }

    public string Name { get; set; }

    public string Biography { get; set; }

    public string ProfileUrl { get; set; }

    public string[] RelatedIMDbIds { get; set; }
}

public partial interface ISPIMDbService
{
    /// <summary>A person by IMDb "nm..." id or TMDb id; null when unknown.</summary>
    Task<IPeopleDetail> GetPeopleDetailAsync(string id);
}

public class SPIMDbService(MovieMetadataClient client) : ISPIMDbService
{
    public async Task<IPeopleDetail> GetPeopleDetailAsync(string id) =>
        await client.GetAsync<PeopleDetail>($"person/{Uri.EscapeDataString(id)}");
}

/// <summary>Which of the user's sources hold a title, as the title's metadata lists them.</summary>
public partial interface ITheFileItemService
{
    bool IsInScorpioPlus(string imdbId);

    bool IsInChromecast(string imdbId);

    bool IsInHighSpeed(string imdbId);
}

public class TheFileItemService(IIMDbIItemStore<IMovieBasic> store) : ITheFileItemService
{
    public bool IsInScorpioPlus(string imdbId) => IsIn(imdbId, "ScorpioPlus");

    public bool IsInChromecast(string imdbId) => IsIn(imdbId, "Chromecast");

    public bool IsInHighSpeed(string imdbId) => IsIn(imdbId, "HighSpeed");

    bool IsIn(string imdbId, string source) => store.TryRequestItem(imdbId) is MovieBasic m && m.Sources?.Contains(source) == true;
}

/// <summary>The user's id lists kept in GlobalApp.Finder.</summary>
public partial interface IMemCacheIDGroup
{
    IDGroup MyWatchlist { get; set; }
}

public class MemCacheIDGroup : IMemCacheIDGroup
{
    public IDGroup MyWatchlist
    {
        get => GlobalApp.Finder.Get(nameof(MyWatchlist))?.FromJSONObject<IDGroup>();
        set => GlobalApp.Finder.Set(nameof(MyWatchlist), value?.ToJSONString());
    }
}

/// <summary>A command for another device of the user (it shows what this one shows).</summary>
public partial class DeviceCommand
{
    public string Command { get; set; }

    public string Payload { get; set; }

    public string UserId { get; set; }

    public int ProfileID { get; set; }
}

public partial interface IDeviceTunnel
{
    /// <summary>Posts the JSON command to the device, named by its URL.</summary>
    Task SendAsync(string device, string json);
}

public class DeviceTunnel : IDeviceTunnel
{
    static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

    public async Task SendAsync(string device, string json)
    {
        using var response = await Http.PostAsync(device, new StringContent(json, Encoding.UTF8, "application/json"));
        response.EnsureSuccessStatusCode();
    }
}

/// <summary>The signed-in user (the app keeps the user in IAppSettings.UserID).</summary>
public partial interface IUserManagement { }

public partial class UserManagement : IUserManagement { }





/// <summary>Plays a title's file, or downloads it.</summary>
[Singleton]
public class TheFilePlayer(IDeviceTunnel tunnel)
{
    static readonly HttpClient Http = new();

    /// <summary>Sends the file to the user's device when casting is on, else opens it with the system's player.</summary>
    public async Task PlayAsync(TheFile file)
    {
        if (AppGlobalSettings.CastToDevice && AppGlobalSettings.CurrentDevice.IsNotEmptyItems())
        {
            var command = new DeviceCommand { Command = "Play", Payload = file.Url, UserId = AppGlobalSettings.UserID, ProfileID = AppGlobalSettings.ProfileID };
            await tunnel.SendAsync(AppGlobalSettings.CurrentDevice, command.ToJSONString());
        }
        else
        {
            await GlobalApp.OpenFileAsync(file.Url);
        }
    }

    /// <summary>The folder files are downloaded to: the setting "MovieDownloadFolder", by default Downloads.</summary>
    public static string DownloadFolder => dalnefen.Toolkit.UrlService.Get("MovieDownloadFolder", "")
        .IfEmptyUse(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"));

    /// <summary>Copies the file (a URL or a path) into the download folder, reporting 0..1; gives its path.</summary>
    public async Task<string> DownloadAsync(TheFile file, IProgress<double> progress)
    {
        Directory.CreateDirectory(DownloadFolder);
        var isWeb = Uri.TryCreate(file.Url, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http");
        var target = Path.Combine(DownloadFolder, Path.GetFileName(file.Name.IfEmptyUse(isWeb ? uri.LocalPath : file.Url)));
        using var response = isWeb ? await Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead) : null;
        response?.EnsureSuccessStatusCode();
        await using var source = isWeb ? await response.Content.ReadAsStreamAsync() : File.OpenRead(uri?.IsFile == true ? uri.LocalPath : file.Url);
        var length = isWeb ? response.Content.Headers.ContentLength ?? file.Size : source.Length;
        await using var output = File.Create(target);
        var buffer = new byte[81920];
        long done = 0;
        int read;
        while ((read = await source.ReadAsync(buffer)) > 0)
        {
            await output.WriteAsync(buffer.AsMemory(0, read));
            done += read;
            if (length > 0) progress?.Report((double)done / length);
        }
        progress?.Report(1);
        return target;
    }
}
