using System.Collections.ObjectModel;
using System.Net.Http;
using System.Xml.Linq;
using dalnefen.Toolkit14;
using Newtonsoft.Json.Linq;

namespace WhisperUI.Apps.Downloader;

/// <summary>Finds podcasts (the search service at AppGlobalSettings.PodcastSearchUrl, or a feed URL typed in),
/// lists their episodes; choosing an episode downloads it with the yt-dlp downloads.</summary>
public class PodcastExplorePageViewModel : ViewModelBase
{
    static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(30) };
    readonly YtDlpPageViewModel _downloads;

    public PodcastExplorePageViewModel(YtDlpPageViewModel downloads)
    {
        _downloads = downloads;
        DownloadNowCommand = new(async _ => await SearchAsync());
        CloseCommand = new(_ => { Messages.Clear(); QueryText = string.Empty; });
    }

    public Func<XamlRoot> GetXamlRootCallback;

    public ObservableCollection<YtDlpItemViewModel> Messages { get; } = new();

    string _queryText;
    public string QueryText { get => _queryText; set => Set(ref _queryText, value); }

    YtDlpItemViewModel _selectedItem;
    public YtDlpItemViewModel SelectedItem
    {
        get => _selectedItem;
        set
        {
            if (Set(ref _selectedItem, value) && value != null && !value.Finished) _ = _downloads.StartAsync(value);
        }
    }

    public SimpleCommand DownloadNowCommand { get; }
    public SimpleCommand CloseCommand { get; }

    /// <summary>Lists the episodes of the feed typed in, or of the podcasts the search finds.</summary>
    public async Task SearchAsync()
    {
        var query = QueryText?.Trim();
        if (query.IsEmptyItems()) return;
        using var _ = MakeBusy();
        Messages.Clear();
        try
        {
            var feeds = Uri.TryCreate(query, UriKind.Absolute, out var u) && u.Scheme.StartsWith("http")
                ? [query]
                : await SearchFeedsAsync(query);
            foreach (var feed in feeds)
                foreach (var episode in await ReadFeedAsync(feed))
                    Messages.Add(episode);
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or System.Xml.XmlException or Newtonsoft.Json.JsonException)
        {
            var root = GetXamlRootCallback?.Invoke();
            if (root != null) await WinUI3Helper.DisplayDialogAsync(root, query, e.Message);
        }
    }

    /// <summary>The feed URLs of the podcasts the search service finds (iTunes Search API answer shape).</summary>
    public static async Task<string[]> SearchFeedsAsync(string term)
    {
        var url = $"{AppGlobalSettings.PodcastSearchUrl}?media=podcast&limit=5&term={Uri.EscapeDataString(term)}";
        var answer = JObject.Parse(await Http.GetStringAsync(url));
        return answer["results"]?.Select(r => (string)r["feedUrl"]).Where(f => f.IsNotEmptyItems()).ToArray() ?? [];
    }

    /// <summary>The episodes of an RSS feed that have an audio or video enclosure.</summary>
    public async Task<List<YtDlpItemViewModel>> ReadFeedAsync(string feedUrl)
    {
        var rss = XDocument.Parse(await Http.GetStringAsync(feedUrl));
        XNamespace itunes = "http://www.itunes.com/dtds/podcast-1.0.dtd";
        var channel = rss.Root?.Element("channel");
        var podcast = (string)channel?.Element("title");
        var image = (string)channel?.Element(itunes + "image")?.Attribute("href") ?? (string)channel?.Element("image")?.Element("url");
        return channel?.Elements("item")
            .Where(i => i.Element("enclosure")?.Attribute("url") != null)
            .Select(i => new YtDlpItemViewModel(_downloads)
            {
                Url = (string)i.Element("enclosure").Attribute("url"),
                Title = (string)i.Element("title"),
                DisplayName = (string)i.Element("title"),
                PlaylistName = podcast,
                ImageUrl = (string)i.Element(itunes + "image")?.Attribute("href") ?? image,
            }).ToList() ?? [];
    }
}
