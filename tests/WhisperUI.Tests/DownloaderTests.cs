using System.IO.Compression;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using WhisperUI.Apps.Downloader;

namespace WhisperUI.Tests;

/// <summary>Serves fixed answers on 127.0.0.1 (the outside services' stand-in in these tests); records the queries.</summary>
sealed class LocalServer : WhisperUI.Stubs.LocalHttpServer
{
    public readonly Dictionary<string, (string Type, byte[] Body)> Files = new();
    public readonly List<string> Queries = new();
    public string Url { get; }
    /// <summary>Answers the paths that are not files (path, posted body).</summary>
    public Func<string, string, string> Handler;

    public LocalServer() : this($"http://127.0.0.1:{TestSetup.FreePort()}") { }

    LocalServer(string url) : base(url) => Url = url;

    protected override async Task AnswerAsync(HttpListenerContext c)
    {
        lock (Queries) Queries.Add(c.Request.Url.PathAndQuery);
        if (Files.TryGetValue(c.Request.Url.AbsolutePath, out var f))
        {
            c.Response.ContentType = f.Type;
            c.Response.ContentLength64 = f.Body.Length;
            if (c.Request.HttpMethod != "HEAD") await c.Response.OutputStream.WriteAsync(f.Body);
        }
        else if (Handler != null)
        {
            var form = await new StreamReader(c.Request.InputStream).ReadToEndAsync();
            var body = Encoding.UTF8.GetBytes(Handler(c.Request.Url.AbsolutePath, form));
            await c.Response.OutputStream.WriteAsync(body);
        }
        else c.Response.StatusCode = 404;
        c.Response.Close();
    }

    public void Add(string path, string type, string text) => Files[path] = (type, Encoding.UTF8.GetBytes(text));
}

public class DownloaderTests : IDisposable
{
    readonly string _folder = Directory.CreateTempSubdirectory("dl-tests").FullName;
    readonly LocalServer _server = new();
    static readonly byte[] Audio = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray();

    public DownloaderTests()
    {
        AppGlobalSettings.SaveLocationPath = _folder;
        _server.Files["/media/episode.mp3"] = ("audio/mpeg", Audio);
    }

    public void Dispose()
    {
        AppGlobalSettings.IsPodcastDLApp = false;
        _server.Dispose();
        Directory.Delete(_folder, true);
    }

    [Fact]
    public async Task YtDlpDownloadsAUrlIntoTheSaveFolder()
    {
        var vm = IOC.Container.GetInstance<YtDlpPageViewModel>();
        vm.QueryText = _server.Url + "/media/episode.mp3";
        vm.DownloadNowCommand.Execute(null);
        var item = vm.Messages.First();
        for (var i = 0; i < 300 && !item.Finished; i++) await Task.Delay(100);

        Assert.True(item.HasFile, item.Log);
        Assert.Equal(_folder, Path.GetDirectoryName(item.FilePath));
        Assert.Equal(Audio, File.ReadAllBytes(item.FilePath));
        Assert.Equal(100, item.ProgressValue);
        Assert.Same(vm, IOC.Container.GetInstance<YtDlpPageViewModel>()); // the status bar sums this list's speeds
        item.DeleteCommand.Execute(null);
        Assert.False(File.Exists(item.FilePath));
        Assert.DoesNotContain(item, vm.Messages);
    }

    [Fact]
    public void YtDlpOutputLinesSetTitleProgressSpeedFileAndErrors()
    {
        var item = new YtDlpItemViewModel(new YtDlpPageViewModel());
        item.ReadLine("[info] A talk|https://img/x.jpg");
        Assert.Equal(("A talk", "https://img/x.jpg"), (item.DisplayName, item.ImageUrl));
        item.ReadLine("[info] No thumb|NA");
        Assert.Equal("https://img/x.jpg", item.ImageUrl);
        item.ReadLine("[progress] 250|NA|1000|2048.5");      // no total: the estimate counts
        Assert.Equal((25.0, 2048.5), (item.ProgressValue, item.BytesPerSeconds));
        item.ReadLine("[progress] 500|NA|NA|NA");            // nothing to measure by: progress stays, speed 0
        Assert.Equal((25.0, 0.0), (item.ProgressValue, item.BytesPerSeconds));
        item.ReadLine("ERROR: Unsupported URL");
        Assert.Equal("ERROR: Unsupported URL", item.Status);
        item.ReadLine("[file] /no/such/file.mp3");
        Assert.Equal(100, item.ProgressValue);
        Assert.False(item.HasFile);
        Assert.Contains("Unsupported URL", item.Log);
    }

    [Fact]
    public async Task YouTubeSearchListsTheResultsAndChoosingOneDownloadsIt()
    {
        // yt-dlp answers the search ("ytsearch20:") from this script, and downloads for real.
        var ytdlp = Path.Combine(_folder, "yt-dlp");
        File.WriteAllText(ytdlp, $"#!/bin/sh\ncase \"$*\" in *ytsearch20:talk*) echo '{_server.Url}/media/episode.mp3|A talk|NA'; echo 'NA|no url|NA';; *) exec yt-dlp \"$@\";; esac\n");
        File.SetUnixFileMode(ytdlp, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        AppGlobalSettings.YtDlpPath = ytdlp;
        try
        {
            var vm = IOC.Container.GetInstance<YoutubePageViewModel>();
            vm.QueryText = "talk";
            await vm.SearchAsync();
            var found = Assert.Single(vm.Messages);
            Assert.Equal(("A talk", null), (found.DisplayName, found.ImageUrl));

            vm.SelectedItem = found;
            for (var i = 0; i < 300 && !found.Finished; i++) await Task.Delay(100);
            Assert.Contains(found, IOC.Container.GetInstance<YtDlpPageViewModel>().Messages);
            Assert.Equal(Audio, File.ReadAllBytes(found.FilePath));
        }
        finally
        {
            AppGlobalSettings.YtDlpPath = "yt-dlp";
            IOC.Container.GetInstance<YtDlpPageViewModel>().Messages.Clear();
        }
    }

    [Fact]
    public async Task StatusBarShowsTheYtDlpSpeedsInUnitsAndTheDownloadManagersMessages()
    {
        var vm = IOC.Container.GetInstance<DLStatusBarControlViewModel>();
        ((DownloadManager)IOC.Container.GetInstance<IDownloadManager>()).Report("folder changed");
        Assert.Equal("folder changed", vm.Message);

        var list = IOC.Container.GetInstance<YtDlpPageViewModel>();
        list.Messages.Add(new YtDlpItemViewModel(list) { BytesPerSeconds = 1024 });
        list.Messages.Add(new YtDlpItemViewModel(list) { BytesPerSeconds = 512 });
        AppGlobalSettings.IsAudioGrabberProApp = true;   // one of the yt-dlp flavours
        try
        {
            vm.StartListen();   // every second: the sum of the yt-dlp list's speeds
            for (var i = 0; i < 50 && vm.ConnectionDownload == null; i++) await Task.Delay(100);
            Assert.Equal("1.5 KB/s", vm.ConnectionDownload);
            Assert.Equal("", vm.ConnectionUpload);   // nothing moving reads empty
        }
        finally
        {
            vm.StopListen();
            AppGlobalSettings.IsAudioGrabberProApp = false;
            list.Messages.Clear();
        }
        Assert.Equal(("512 B/s", "2 MB/s"), (512.0.PerSec(), (2.0 * 1024 * 1024).PerSec()));
    }

    [Fact]
    public async Task Aria2DownloadsAndListsTasksPerRoute()
    {
        var aria2 = (DownloadManager)IOC.Container.GetInstance<IDownloadManager>();
        await aria2.StartAsync();
        aria2.UpdateCurrentDirectory(_folder);
        for (var i = 0; i < 50 && (string)(await aria2.CallAsync("aria2.getGlobalOption"))["dir"] != _folder; i++) await Task.Delay(50);
        var downloading = IOC.Container.GetInstance<Aria2NgPageViewModel>();
        var stopped = IOC.Container.GetInstance<Aria2NgPageViewModel>();
        stopped.Route = "#!/stopped";
        downloading.QueryText = _server.Url + "/media/episode.mp3";
        var gid = await downloading.AddAsync();
        Assert.True(gid != null, downloading.Status);
        Aria2Task done = null;
        for (var i = 0; i < 100 && done?.State != "complete"; i++)
        {
            await Task.Delay(100);
            await stopped.LoadAsync();
            done = stopped.Items.FirstOrDefault(t => t.Gid == gid);
        }
        Assert.Equal(("episode.mp3", 100.0), (done.Name, done.Progress));
        Assert.Equal(Audio, File.ReadAllBytes(Path.Combine(_folder, "episode.mp3")));
        stopped.SelectedItem = done;
        stopped.RemoveCommand.Execute(null);
        for (var i = 0; i < 50 && stopped.Items.Any(t => t.Gid == gid); i++) await Task.Delay(100);
        Assert.DoesNotContain(stopped.Items, t => t.Gid == gid);
        Assert.Null(stopped.Status);
    }

    [Fact]
    public async Task Aria2ErrorAnswersAndTaskNamesFollowTheirRules()
    {
        var aria2 = (DownloadManager)IOC.Container.GetInstance<IDownloadManager>();
        await aria2.StartAsync();
        var e = await Assert.ThrowsAsync<HttpRequestException>(() => aria2.CallAsync("aria2.tellStatus", "0000000000000000"));
        Assert.Contains("0000000000000000", e.Message);

        var torrent = JToken.Parse("""{"gid":"1","status":"active","totalLength":"200","completedLength":"50","downloadSpeed":"0","bittorrent":{"info":{"name":"A show"}},"files":[{"path":"/d/x.mkv"}]}""");
        Assert.Equal(new Aria2Task("1", "A show", 25, "", "active"), Aria2NgPageViewModel.ToTask(torrent));
        var noPathYet = JToken.Parse("""{"gid":"2","status":"waiting","totalLength":"0","completedLength":"0","downloadSpeed":"2048","files":[{"path":"","uris":[{"uri":"http://h/f.iso"}]}]}""");
        Assert.Equal(new Aria2Task("2", "http://h/f.iso", 0, "2 KB/s", "waiting"), Aria2NgPageViewModel.ToTask(noPathYet));
    }

    void AddFeed()
    {
        _server.Add("/feed.xml", "application/rss+xml", $"""
            <rss xmlns:itunes="http://www.itunes.com/dtds/podcast-1.0.dtd"><channel><title>Show</title><itunes:image href="http://img/show.jpg"/>
            <item><title>Ep 1</title><enclosure url="{_server.Url}/media/episode.mp3" type="audio/mpeg"/></item>
            <item><title>Trailer page only</title><link>http://x</link></item>
            </channel></rss>
            """);
    }

    [Fact]
    public async Task PodcastSearchListsEpisodesAndChoosingOneDownloadsIt()
    {
        AddFeed();
        AppGlobalSettings.SetFlavour("PodcastDL");   // audio only: yt-dlp reads the episode with ffprobe, found on PATH
        var tone = Path.Combine(_folder, "tone.mp3");
        CLIToolBox.RunFFmpegAsync(["-f", "lavfi", "-i", "sine=duration=1", tone], TimeSpan.Zero, null, default).Wait();
        _server.Files["/media/episode.mp3"] = ("audio/mpeg", File.ReadAllBytes(tone));
        _server.Add("/search", "application/json", $$"""{"results":[{"collectionName":"Show","feedUrl":"{{_server.Url}}/feed.xml"}]}""");
        AppGlobalSettings.PodcastSearchUrl = _server.Url + "/search";
        var vm = IOC.Container.GetInstance<PodcastExplorePageViewModel>();
        vm.QueryText = "show name";
        await vm.SearchAsync();

        var episode = Assert.Single(vm.Messages);
        Assert.Equal(("Ep 1", "Show", "http://img/show.jpg"), (episode.Title, episode.PlaylistName, episode.ImageUrl));
        Assert.Contains(_server.Queries, q => q.StartsWith("/search?media=podcast") && q.Contains("term=show%20name"));
        vm.SelectedItem = episode;
        for (var i = 0; i < 300 && !episode.Finished; i++) await Task.Delay(100);
        Assert.True(episode.HasFile, episode.Log);
        Assert.Contains(episode, IOC.Container.GetInstance<YtDlpPageViewModel>().Messages);
        episode.DeleteCommand.Execute(null);
    }

    [Fact]
    public async Task PodcastFeedUrlIsReadWithoutSearching()
    {
        AddFeed();
        AppGlobalSettings.PodcastSearchUrl = _server.Url + "/no-search";
        var vm = IOC.Container.GetInstance<PodcastExplorePageViewModel>();
        vm.QueryText = _server.Url + "/feed.xml";
        await vm.SearchAsync();
        Assert.Single(vm.Messages);
        Assert.DoesNotContain(_server.Queries, q => q.StartsWith("/no-search"));
    }

    static byte[] Zip(params (string Name, string Text)[] entries)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var (name, text) in entries)
                using (var w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write(text);
        return ms.ToArray();
    }

    SubhubPageViewModel SubtitleService(string answer)
    {
        _server.Add("/api/subtitles", "application/json", answer);
        AppGlobalSettings.SubtitleSearchUrl = _server.Url + "/api/subtitles";
        AppGlobalSettings.SubtitleDownloadUrl = _server.Url;
        AppGlobalSettings.LanguageIso6392 = "fre";
        var vm = IOC.Container.GetInstance<SubhubPageViewModel>();
        File.WriteAllText(Path.Combine(_folder, "The.Movie.2020.mkv"), "");
        vm.SelectedMediaFilePath = Path.Combine(_folder, "The.Movie.2020.mkv");   // pasted in (a drop or Browse selects it the same way)
        return vm;
    }

    [Fact]
    public async Task SubtitlesForAMediaFileAreFoundAndSavedBesideIt()
    {
        _server.Files["/subtitle/1.zip"] = ("application/zip", Zip(("sub/a.srt", "1\n00:00:01,000 --> 00:00:02,000\nSalut\n"), ("readme.txt", "x")));
        var vm = SubtitleService("""{"status":true,"subtitles":[{"release_name":"The.Movie.2020.1080p","author":"ann","lang":"french","hi":true,"url":"/subtitle/1.zip"}]}""");
        Assert.Equal("The Movie 2020", vm.QueryText);
        await vm.SearchAsync();

        var item = Assert.Single(vm.Messages);
        Assert.Equal(("The.Movie.2020.1080p", "zip", "ann"), (item.DisplayName, item.ToFormat, item.Uploader));
        Assert.Equal(new[] { "french", "HI" }, item.TagValues);
        Assert.Contains(_server.Queries, q => q.Contains("film_name=The%20Movie%202020") && q.Contains("languages=FR"));
        var saved = await item.DownloadAsync();
        Assert.Equal(new[] { Path.Combine(_folder, "The.Movie.2020.srt") }, saved);
        Assert.Contains("Salut", File.ReadAllText(saved[0]));
    }

    [Fact]
    public async Task SubtitleFilesAreNamedByCountAndFormatAndRefusalsListNothing()
    {
        _server.Files["/subtitle/2.zip"] = ("application/zip", Zip(("en.srt", "a"), ("en.forced.srt", "b")));
        _server.Add("/subtitle/3.vtt", "text/vtt", "WEBVTT");
        var vm = SubtitleService("""{"status":true,"subtitles":[{"name":"two","url":"/subtitle/2.zip"},{"name":"one","url":"/subtitle/3.vtt"},{"name":"gone","url":"/subtitle/4.zip"}]}""");
        await vm.SearchAsync();
        Assert.Equal(
            new[] { Path.Combine(_folder, "The.Movie.2020.en.srt"), Path.Combine(_folder, "The.Movie.2020.en.forced.srt") },
            await vm.Messages[0].DownloadAsync());
        Assert.Equal(new[] { Path.Combine(_folder, "The.Movie.2020.vtt") }, await vm.Messages[1].DownloadAsync());
        Assert.Empty(await vm.Messages[2].DownloadAsync());
        Assert.Contains("404", vm.Messages[2].Status);

        _server.Add("/api/subtitles", "application/json", """{"status":false,"error":"bad key"}""");
        await vm.SearchAsync();
        Assert.Empty(vm.Messages);
    }

    [Fact]
    public async Task FrpcRunsWithTheConfigAndItsOutputReachesTheStatusBar()
    {
        var frpc = Path.Combine(_folder, "frpc");
        File.WriteAllText(frpc, "#!/bin/sh\necho \"start proxy with $2\"\n");
        File.SetUnixFileMode(frpc, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        AppGlobalSettings.FrpcPath = frpc;
        var status = IOC.Container.GetInstance<DLStatusBarControlViewModel>();
        var vm = IOC.Container.GetInstance<FRPUIPageViewModel>();
        vm.QueryText = "/etc/frpc.toml";
        Assert.Equal(0, await vm.RunAsync());
        Assert.Equal("start proxy with /etc/frpc.toml", status.Message);

        AppGlobalSettings.FrpcPath = Path.Combine(_folder, "missing");
        Assert.Equal(-1, await vm.RunAsync());
        Assert.Contains("missing", vm.Output.Last());
    }

    /// <summary>A Download Station stand-in: one account, tasks kept in a list.</summary>
    DownloadStationForSynologyPageViewModel SynologyStandIn(List<JObject> tasks)
    {
        _server.Handler = (path, body) =>
        {
            var f = System.Web.HttpUtility.ParseQueryString(body);
            if (path == "/webapi/auth.cgi")
                return f["method"] == "logout" || (f["account"] == "admin" && f["passwd"] == "pw")
                    ? """{"success":true,"data":{"sid":"S1"}}""" : """{"success":false,"error":{"code":400}}""";
            if (f["_sid"] != "S1") return """{"success":false,"error":{"code":119}}""";
            var task = tasks.FirstOrDefault(t => (string)t["id"] == f["id"]);
            switch (f["method"])
            {
                case "create": tasks.Add(JObject.FromObject(new { id = $"dbid_{tasks.Count + 1}", title = f["uri"].Split('/').Last(), size = 1000, status = "downloading",
                    additional = new { transfer = new { size_downloaded = 250, speed_download = 2048 } } })); break;
                case "pause": task["status"] = "paused"; break;
                case "resume": task["status"] = "downloading"; break;
                case "delete": tasks.Remove(task); break;
            }
            return new JObject { ["success"] = true, ["data"] = new JObject { ["tasks"] = new JArray(tasks), ["total"] = tasks.Count } }.ToString();
        };
        var address = new Uri(_server.Url);
        return new DownloadStationForSynologyPageViewModel(new SettingsStore())
        {
            Protocol = "http", NasAddress = address.Host, Port = address.Port.ToString(), Username = "admin", Password = "pw",
        };
    }

    [Fact]
    public async Task DownloadStationConnectsAddsPausesResumesAndDeletesTasks()
    {
        var tasks = new List<JObject>();
        var vm = SynologyStandIn(tasks);
        vm.ConnectCommand.Execute(null);
        for (var i = 0; i < 50 && !vm.IsConnected; i++) await Task.Delay(50);
        Assert.True(vm.HasNoDownloads);
        vm.DownloadUrl = "http://files/big.iso";
        await vm.AddAsync();

        var task = Assert.Single(vm.Downloads);
        Assert.Equal(("big.iso", "downloading", 25.0, "2 KB/s", 1), (task.Title, task.Status, task.Progress, vm.TotalDownloadSpeed, vm.ActiveDownloadsCount));
        vm.PauseResumeCommand.Execute(task);
        for (var i = 0; i < 50 && vm.Downloads.Single().Status != "paused"; i++) await Task.Delay(50);
        vm.PauseResumeCommand.Execute(vm.Downloads.Single());
        for (var i = 0; i < 50 && vm.Downloads.Single().Status != "downloading"; i++) await Task.Delay(50);
        vm.DeleteDownloadCommand.Execute(vm.Downloads.Single());
        for (var i = 0; i < 50 && !vm.HasNoDownloads; i++) await Task.Delay(50);
        Assert.Empty(tasks);
        await vm.DisconnectAsync();
        Assert.False(vm.IsConnected);
        vm.StopRefreshTimer();
    }

    [Fact]
    public async Task DownloadStationRefusalsShowTheirCodeAndKeepTheListEmpty()
    {
        var vm = SynologyStandIn(new List<JObject>());
        vm.Password = "wrong";
        Assert.False(await vm.ConnectAsync());
        Assert.Equal("Synology error 400", vm.StatusMessage);
        vm.DownloadUrl = "http://files/x";
        await vm.AddAsync();   // not connected: nothing is sent
        Assert.DoesNotContain(_server.Queries, q => q.Contains("task.cgi"));
    }

    static byte[] BEncode(object v) => v switch
    {
        long n => Encoding.ASCII.GetBytes($"i{n}e"),
        int n => Encoding.ASCII.GetBytes($"i{n}e"),
        string t => BEncode(Encoding.UTF8.GetBytes(t)),
        byte[] b => [.. Encoding.ASCII.GetBytes($"{b.Length}:"), .. b],
        System.Collections.IDictionary d => [(byte)'d', .. d.Keys.Cast<string>().Order(StringComparer.Ordinal).SelectMany(k => BEncode(k).Concat(BEncode(d[k]))), (byte)'e'],
        System.Collections.IEnumerable l => [(byte)'l', .. l.Cast<object>().SelectMany(BEncode), (byte)'e'],
        _ => throw new ArgumentException(),
    };

    /// <summary>A .torrent of one file (16 KB pieces) whose data is in the save folder (all of it or only the first piece).</summary>
    string TorrentOf(string name, byte[] data, bool onlyFirstPiece = false)
    {
        const int piece = 16384;
        var hashes = data.Chunk(piece).SelectMany(c => System.Security.Cryptography.SHA1.HashData(c)).ToArray();
        var torrent = Path.Combine(_folder, name + ".torrent");
        File.WriteAllBytes(torrent, BEncode(new Dictionary<string, object>
        {
            ["announce"] = "http://tracker.local/announce",
            ["info"] = new Dictionary<string, object> { ["name"] = name, ["length"] = (long)data.Length, ["piece length"] = (long)piece, ["pieces"] = hashes },
        }));
        File.WriteAllBytes(Path.Combine(_folder, name), onlyFirstPiece ? [.. data[..piece], .. new byte[data.Length - piece]] : data);
        return torrent;
    }

    [Fact]
    public async Task TorrentAddedFromAFileIsCheckedListedAndDetailed()
    {
        var torrents = IOC.Container.GetInstance<TPlayer.Apps.Downloader.TorrentService>();
        var add = IOC.Container.GetInstance<TPlayer.Views.DLAddNewPageViewModel>();
        add.FilePath = TorrentOf("complete.bin", Audio);
        Assert.Equal("Torrent file", add.TypeFileLabel);
        Assert.True(await add.AddAsync(start: true));

        var item = torrents.Items.Single(i => i.Name == "complete.bin");
        Assert.Equal(("Seeding", 100.0, "11"), (item.State, item.Progress, item.Bits));
        Assert.Equal("http://tracker.local/announce", item.Trackers);
        var list = IOC.Container.GetInstance<TPlayer.Views.DLItemsPageViewModel>();
        list.Number = 1;
        await list.LoadAsync();
        Assert.Contains(item, list.Items);

        var detail = IOC.Container.GetInstance<TPlayer.Views.DLItemDetailPageViewModel>();
        detail.SelectedItem = item;
        var file = Assert.Single(detail.Files);
        Assert.Equal((_folder, "100 %", "19.5 KB", "1 files"), (detail.DownloadDir, detail.Progress, detail.Size, detail.Count));
        Assert.Equal(("complete.bin", 100.0, Path.Combine(_folder, "complete.bin")), (file.Name, file.Progress, file.FullPath));
        var fileRow = new TPlayer.Controls.DLItemFileControlViewModel { SelectedItem = file };
        Assert.Equal(("19.5 KB", "100 %"), (fileRow.Size, fileRow.Progress));

        list.SelectedItems = [item];
        list.StopCommand.Execute(null);
        Assert.Equal("Stopped", item.State);
        list.DeleteCommand.Execute(null);
        Assert.DoesNotContain(item, torrents.Items);
    }

    [Fact]
    public async Task TorrentListsFilterAndSortAndPartialDataShowsInTheBits()
    {
        var torrents = IOC.Container.GetInstance<TPlayer.Apps.Downloader.TorrentService>();
        var partial = await torrents.AddAsync(TorrentOf("partial.bin", Audio, onlyFirstPiece: true), start: true);
        var later = await torrents.AddAsync(TorrentOf("later-a.bin", Audio[..1000]), start: false);
        Assert.Equal(("Downloading", 50.0, "10"), (partial.State, partial.Progress, partial.Bits));
        Assert.Equal(("Stopped", 0.0), (later.State, later.Progress));
        var row = new TPlayer.Controls.DLItemControlViewModel { SelectedItem = partial };
        var raised = new List<string>();
        row.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
        await row.LoadAsync();   // each refresh re-reads the item itself too: its pieces bar and progress bar follow
        Assert.Equal(("50 %", "19.5 KB", "1 files"), (row.Progress, row.Size, row.Count));
        Assert.Contains(nameof(row.SelectedItem), raised);

        var list = IOC.Container.GetInstance<TPlayer.Views.DLItemsPageViewModel>();
        list.Number = 2;
        await list.LoadAsync();
        Assert.Contains(later, list.Items);
        Assert.DoesNotContain(partial, list.Items);
        list.Number = 0;
        list.SelectSortCommand.Execute("ByFileSize");
        Assert.True(list.Items.IndexOf(partial) < list.Items.IndexOf(later));
        list.SelectSortCommand.Execute("ByFileName");
        Assert.True(list.Items.IndexOf(later) < list.Items.IndexOf(partial));
        list.SelectedItems = [partial];
        list.PauseCommand.Execute(null);
        Assert.Equal("Paused", partial.State);

        await Assert.ThrowsAsync<InvalidOperationException>(() => torrents.AddAsync(Path.Combine(_folder, "partial.bin.torrent"), false));
        await torrents.RemoveAsync(partial);
        await torrents.RemoveAsync(later);
    }

    [Fact]
    public async Task MagnetLinksAreReadAndWhatIsNotATorrentIsRefused()
    {
        var torrents = IOC.Container.GetInstance<TPlayer.Apps.Downloader.TorrentService>();
        var add = IOC.Container.GetInstance<TPlayer.Views.DLAddNewPageViewModel>();
        add.QueryText = "magnet:?xt=urn:btih:0123456789ABCDEF0123456789ABCDEF01234567&dn=My+Show&tr=udp%3A%2F%2Ft1%3A80&tr=http%3A%2F%2Ft2%2Fa";
        Assert.Equal("Magnet link", add.TypeFileLabel);
        Assert.True(await add.AddAsync(start: true));
        var magnet = torrents.Items.Single(i => i.Name == "My Show");
        Assert.Equal(("0123456789ABCDEF0123456789ABCDEF01234567", "Metadata", 0), (magnet.InfoHash, magnet.State, magnet.Count));
        Assert.Equal("udp://t1:80/" + Environment.NewLine + "http://t2/a", magnet.Trackers);

        var notTorrent = Path.Combine(_folder, "notes.txt");
        File.WriteAllText(notTorrent, "hello");
        add.FilePath = notTorrent;
        Assert.False(await add.AddAsync(start: false));
        Assert.NotNull(add.Status);
        File.Delete(notTorrent);   // the chosen file is gone when a download button is pressed
        Assert.False(await add.AddAsync(start: false));
        Assert.Contains("notes.txt", add.Status);
        add.FilePath = null;
        add.QueryText = "magnet:?dn=no-hash";
        Assert.False(await add.AddAsync(start: false));
        await torrents.RemoveAsync(magnet);
    }

    const string WhisperJson = """{"transcription":[{"offsets":{"from":0,"to":1500},"text":" Hello"},{"offsets":{"from":61500,"to":3723004},"text":" world "}]}""";

    [Fact]
    public async Task EditorConvertsWhisperJsonToSrtAndSavesIt()
    {
        var vm = new WhisperUI.Apps.WhisperUI.EditorPageViewModel { SuggestFile = "talk" };
        var text = WhisperJson;
        vm.GetTextCallback = () => text;
        vm.SetTextCallback = t => text = t;
        var path = await vm.ConvertAsync();
        var srt = "1\n00:00:00,000 --> 00:00:01,500\nHello\n\n2\n00:01:01,500 --> 01:02:03,004\nworld\n\n".Replace("\n", Environment.NewLine);
        Assert.Equal((Path.Combine(_folder, "talk.srt"), srt, srt), (path, text, File.ReadAllText(path)));
        Assert.Equal("plain text", WhisperUI.Apps.WhisperUI.EditorPageViewModel.ToSrt("plain text"));
        Assert.Equal("{\"other\":1}", WhisperUI.Apps.WhisperUI.EditorPageViewModel.ToSrt("{\"other\":1}"));
    }

    [Fact]
    public async Task EditorTranslatesThroughTheChatServiceAndShowsItsErrors()
    {
        string asked = null;
        _server.Handler = (path, body) =>
        {
            asked = body;
            return JObject.Parse(body)["model"]?.ToString() == "m1"
                ? new JObject { ["choices"] = new JArray(new JObject { ["message"] = new JObject { ["content"] = "Bonjour" } }) }.ToString()
                : """{"error":{"message":"unknown model"}}""";
        };
        AppGlobalSettings.TranslateUrl = _server.Url + "/v1/chat/completions";
        AppGlobalSettings.TranslateModel = "m1";
        AppGlobalSettings.TranslateLanguage = "French";
        var text = "Hello";
        var vm = new WhisperUI.Apps.WhisperUI.EditorPageViewModel { GetTextCallback = () => text, SetTextCallback = t => text = t };
        await vm.TranslateAsync();
        Assert.Equal("Bonjour", text);
        Assert.Contains("into French", asked);

        AppGlobalSettings.TranslateModel = "m2";
        await vm.TranslateAsync();
        Assert.Equal(("Bonjour", "unknown model"), (text, vm.Status));
    }
}
