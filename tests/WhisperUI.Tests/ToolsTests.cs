namespace WhisperUI.Tests;

public class SoftDeckTests
{
    [Fact]
    public void PageListsThePluginsToDragAndItsViewModelResolves()
    {
        var vm = IOC.Container.GetInstance<SoftDeckPageViewModel>();
        Assert.True(vm.RowsCount > 0 && vm.ColumnsCount > 0);

        var items = SoftDeckPage.CreateItems();
        Assert.Equal(new[] { "Close", "Open", "Powershell", "Website" }, items.Select(i => i.Name).Order());
        Assert.All(items, i => Assert.Equal("System", i.Catagory));
        Assert.Contains(items, i => i.Name == "Close" && i.EditorControl == nameof(SoftDeckPluginCloseControl));
    }

    [Fact]
    public void SavedButtonsAreReadBackWhateverTheCaseOfTheirKeys()
    {
        var plugin = new SoftDeckPluginItem { Name = "Close", Catagory = "System", EditorControl = nameof(SoftDeckPluginCloseControl) };
        var location = new SoftDeckLocation { RowIndex = 1, ColumnIndex = 2, RowsCount = 3, ColumnsCount = 4 };
        foreach (var saved in new[]
        {
            new { Id = "a", Title = "t", Link = "l", location, plugin }.ToJSONString(true, true),
            new { Id = "b", Title = "t", Link = "l", ForceQuit = true, Location = location, Plugin = plugin }.ToJSONString(true, true),
        })
        {
            var json = saved.TryFromJObject();
            var read = json.ToJSONString().FromJSONObject(new { Location = new SoftDeckLocation(), Plugin = new SoftDeckPluginItem() });
            Assert.Equal("0_1_2", read.Location.ToString());
            Assert.Equal(nameof(SoftDeckPluginCloseControl), read.Plugin.EditorControl);
            json.AddPropertyValue("IconPath", "/icons/x.png");
            Assert.Equal("/icons/x.png", json.ToJSONString(true, true).FromJObject().GetStringValue("iconpath"));
        }
        Assert.Null("not json".TryFromJObject());
    }
}

public class ConvertCaseTests
{
    static string Run(ConvertCasePageViewModel vm, SimpleCommand command, string text)
    {
        vm.InputText = text;
        command.Execute(null);
        return vm.InputText;
    }

    [Fact]
    public void EachCaseButtonConvertsTheText()
    {
        var vm = new ConvertCasePageViewModel();
        const string text = "the QUICK fox. is it OF the woods? yes";
        Assert.Equal("The quick fox. Is it of the woods? Yes", Run(vm, vm.SentenceCaseCommand, text));
        Assert.Equal("the quick fox. is it of the woods? yes", Run(vm, vm.LowerCaseCommand, text));
        Assert.Equal("THE QUICK FOX. IS IT OF THE WOODS? YES", Run(vm, vm.UpperCaseCommand, text));
        Assert.Equal("The Quick Fox. Is It Of The Woods? Yes", Run(vm, vm.CapitalizedCaseCommand, text));
        Assert.Equal("The Quick Fox. Is It of the Woods? Yes", Run(vm, vm.TitleCaseCommand, text));
        Assert.Equal("aBc. DeF", Run(vm, vm.AlternatingCaseCommand, "abc. def"));
        Assert.Equal("THE quick", Run(vm, vm.InverseCaseCommand, "the QUICK"));
        Assert.True(vm.CanCopyToClipboard);
        vm.ClearTextCommand.Execute(null);
        Assert.False(vm.CanCopyToClipboard);
    }

    [Fact]
    public void ReplaceTakesTheRegexThenClustersAndSingleWhitespace()
    {
        var vm = new ConvertCasePageViewModel { CustomReplaceText = @"^#\s*", CustomReplacementText = "" };
        Assert.Equal("a\nb  c\t\td", Run(vm, vm.ReplaceCharactersCommand, "# a\n#b  c\t\td"));

        vm = new ConvertCasePageViewModel { ReplaceNewlineClusters = true, ReplaceNewlines = true, NewlineReplacement = " | " };
        Assert.Equal("a | b | c", Run(vm, vm.ReplaceCharactersCommand, "a\r\n\r\nb\nc"));

        vm = new ConvertCasePageViewModel { ReplaceTabs = true, TabReplacement = "-", ReplaceSpaceClusters = true };
        Assert.Equal("a--b c", Run(vm, vm.ReplaceCharactersCommand, "a\t\tb    c"));

        vm = new ConvertCasePageViewModel { CustomReplaceText = "(", ReplaceSpaces = true, SpaceReplacement = "_" };
        Assert.Equal("x_(", Run(vm, vm.ReplaceCharactersCommand, "x ("));
    }
}

public class UTCNowTests
{
    [Fact]
    public async Task ClockShowsTheUtcTimeInEveryFormat()
    {
        var vm = IOC.Container.GetInstance<UTCNowPageViewModel>();
        await vm.LoadAsync();
        vm.StopTimer();
        Assert.False(string.IsNullOrEmpty(vm.DisplayTime));

        vm.Update(new DateTime(2024, 3, 5, 14, 7, 9, DateTimeKind.Utc));
        Assert.Equal("14:07:09", vm.DisplayTime);
        Assert.Equal("Tuesday, March 5, 2024", vm.DisplayDate);
        vm.Is24HourFormat = false;
        Assert.Equal("02:07:09 PM", vm.DisplayTime);
        var formats = vm.TimeFormats.ToDictionary(f => f.FormatName, f => f.FormatValue);
        Assert.Equal("2024-03-05T14:07:09Z", formats["ISO 8601"]);
        Assert.Equal("1709647629", formats["Unix timestamp"]);
        Assert.Equal("2024-W10", formats["ISO week"]);
        Assert.Contains("Unix timestamp: 1709647629", vm.AllFormatsText.Split(Environment.NewLine));
    }
}

/// <summary>A folder made for one test, deleted after it.</summary>
public sealed class TempFolder : IDisposable
{
    public string Path { get; } = Directory.CreateTempSubdirectory("whisperui-tools-").FullName;

    public string File(string relative, int bytes)
    {
        var path = System.IO.Path.Combine(Path, relative);
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
        System.IO.File.WriteAllBytes(path, new byte[bytes]);
        return path;
    }

    public void Dispose() => Directory.Delete(Path, true);
}

public class FastDiskAnalyzerTests : IDisposable
{
    [Fact]
    public async Task ScanListsFolderSizesLargestFilesAndTypesAndFollowsADelete()
    {
        using var temp = new TempFolder();
        temp.File("movies/a.mp4", 5000);
        var song = temp.File("music/b.mp3", 3000);
        temp.File("music/c.mp3", 1000);
        temp.File("notes.txt", 500);
        var vm = IOC.Container.GetInstance<FastDiskAnalyzerPageViewModel>();

        await vm.ScanAsync(temp.Path);
        Assert.Equal(new[] { "movies", "music", "notes.txt" }, vm.FolderItems.Select(i => i.Name));
        Assert.Equal(4000, vm.FolderItems[1].Size);
        Assert.Equal(new[] { "a.mp4", "b.mp3", "c.mp3", "notes.txt" }, vm.TopFiles.Select(f => f.FileName));
        Assert.Equal(new[] { ("Video", 5000L), ("Audio", 4000L), ("Documents", 500L) }, vm.FileTypeStats.Select(s => (s.Category, s.Size)));
        Assert.StartsWith("4 files", vm.TotalFilesDisplay);

        vm.SelectedFolderItem = vm.FolderItems[1];
        vm.OnItemDoubleTapped();
        Assert.Equal(new[] { "b.mp3", "c.mp3" }, vm.FolderItems.Select(i => i.Name));
        vm.SortBySizeCommand.Execute(null);
        Assert.Equal(new[] { "c.mp3", "b.mp3" }, vm.FolderItems.Select(i => i.Name));
        vm.NavigateUpCommand.Execute(null);
        Assert.Equal(temp.Path, vm.CurrentPathDisplay);

        vm.SearchText = "3";
        vm.OnSearchSubmitted();
        Assert.Equal(new[] { "c.mp3", "b.mp3" }, vm.FolderItems.Select(i => i.Name));
        vm.SearchText = "";
        vm.OnSearchSubmitted();

        File.Delete(song);
        vm.RefreshAfterDelete(song);
        Assert.Equal(6500, vm.CurrentFolder.Size);
        Assert.DoesNotContain(vm.TopFiles, f => f.FileName == "b.mp3");
        Assert.Contains("Audio", vm.BuildReport());
    }

    [Fact]
    public void SizesAreShownInTheirUnitAndTheTreemapFillsItsAreaInProportion()
    {
        Assert.Equal("512 B", DiskFolderItem.FormatBytes(512));
        Assert.Equal("1.5 KB", DiskFolderItem.FormatBytes(1536));
        Assert.Equal("3 GB", DiskFolderItem.FormatBytes(3L << 30));
        Assert.Equal(("Other", "#95A5A6"), FileTypeStat.CategoryOf("x.unknown"));

        var rects = TreemapControl.Squarify(new double[] { 6, 6, 4, 3, 2, 2, 1 }, new Windows.Foundation.Rect(0, 0, 600, 400));
        Assert.Equal(7, rects.Count);
        Assert.Equal(6.0 / 24 * 240000, rects[0].Width * rects[0].Height, 3);
        Assert.Equal(240000, rects.Sum(r => r.Width * r.Height), 3);
        Assert.All(rects, r => Assert.True(r.X >= 0 && r.Y >= 0 && r.X + r.Width <= 600.001 && r.Y + r.Height <= 400.001));
        Assert.All(TreemapControl.Squarify(new double[] { 0, 0 }, new Windows.Foundation.Rect(0, 0, 10, 10)), r => Assert.Equal(0, r.Width));
    }

    [Fact]
    public async Task DebugServerScansAPathSentOnLoopbackAndAnswers()
    {
        using var temp = new TempFolder();
        temp.File("a.bin", 10);
        var vm = IOC.Container.GetInstance<FastDiskAnalyzerPageViewModel>();
        vm.StartTcpDebugServer();
        using var client = new System.Net.Sockets.TcpClient();
        await client.ConnectAsync(System.Net.IPAddress.Loopback, DebugTcpServer.Instance.Port);
        var stream = client.GetStream();
        var writer = new StreamWriter(stream) { AutoFlush = true };
        var reader = new StreamReader(stream);
        await Task.Delay(100);
        await writer.WriteLineAsync(temp.Path);
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        string line;
        do line = await reader.ReadLineAsync(timeout.Token);
        while (!line.Contains(temp.Path.Replace("\\", "\\\\")));
        Assert.Contains("\"type\":\"done\"", line);
        Assert.Contains("\"files\":1", line);
    }

    public void Dispose() => DebugTcpServer.StopGlobal();
}

public class FastDiskBenchmarkTests
{
    [Fact]
    public async Task BenchmarkMeasuresEachRowAndLeavesNoFileBehindEvenWhenStopped()
    {
        using var temp = new TempFolder();
        var vm = IOC.Container.GetInstance<FastDiskBenchmarkPageViewModel>();
        vm.SelectedDrive = temp.Path;
        vm.SelectedSizeIndex = 0;
        vm.RandomTestTime = TimeSpan.FromMilliseconds(200);

        await vm.RunAsync();
        Assert.StartsWith("Done", vm.StatusText);
        Assert.All(vm.ResultRows, r => Assert.Matches(@"^\d+\.\d MB/s$", r.WriteMbps));
        Assert.All(vm.ResultRows, r => Assert.Matches(@"^\d+\.\d MB/s$", r.ReadMbps));
        Assert.Equal(100, vm.ProgressPercent);
        Assert.True(vm.IsNotRunning);
        Assert.Empty(Directory.GetFiles(temp.Path));

        var run = vm.RunAsync();
        vm.StopCommand.Execute(null);
        await run;
        Assert.Equal("Stopped", vm.StatusText);
        Assert.Empty(Directory.GetFiles(temp.Path));
    }
}

public class OTPAuthenticatorTests
{
    // RFC 6238 appendix B: the SHA1 key "12345678901234567890" in Base32.
    const string RfcSecret = "GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ";

    [Fact]
    public void AddedAccountShowsItsCodeAndIsKeptSearchedEditedAndDeleted()
    {
        using var temp = new TempFolder();
        var vm = IOC.Container.GetInstance<DesktopOTPAuthenticatorPageViewModel>();
        vm.AccountsFile = Path.Combine(temp.Path, "accounts.json");
        vm.AddAccount("Example", "me@example.com", "gezd gnbv gy3t qojq gezd gnbv gy3t qojq", 8, 30, "SHA1");
        var item = Assert.Single(vm.Accounts);
        item.Update(DateTimeOffset.FromUnixTimeSeconds(59).UtcDateTime);
        Assert.Equal("9428 7082", item.FormattedCode);
        Assert.Equal("1s", item.CountdownText);
        Assert.Equal("E", item.Initial);

        vm.AddAccount("Other", "x", RfcSecret, 6, 30, "SHA256");
        vm.SearchText = "exam";
        Assert.Equal(new[] { "Example" }, vm.Accounts.Select(a => a.Issuer));
        vm.SearchText = "";

        item.Issuer = "Renamed";
        vm.SaveAfterEdit();
        vm.AccountsFile = vm.AccountsFile;
        Assert.Equal(new[] { "Renamed", "Other" }, vm.Accounts.Select(a => a.Issuer));

        vm.Accounts[1].DeleteCommand.Execute(null);
        vm.AccountsFile = vm.AccountsFile;
        Assert.Equal(new[] { "Renamed" }, vm.Accounts.Select(a => a.Issuer));
        Assert.True(vm.HasAccounts);
    }

    [Fact]
    public void ImportAndExportUseOtpauthLinksAndBadSecretsShowAnError()
    {
        using var temp = new TempFolder();
        var vm = IOC.Container.GetInstance<DesktopOTPAuthenticatorPageViewModel>();
        vm.AccountsFile = Path.Combine(temp.Path, "accounts.json");
        var text = $"otpauth://totp/ACME%20Co:john@example.com?secret={RfcSecret}&issuer=ACME%20Co&algorithm=SHA512&digits=8&period=60\nnot a link\notpauth://hotp/x?secret=AAAA";
        Assert.Equal(1, vm.Import(text));
        Assert.Equal(0, vm.Import(text));
        var item = Assert.Single(vm.Accounts);
        Assert.Equal(("ACME Co", "john@example.com", "SHA512", 8, 60), (item.Issuer, item.AccountName, item.Algorithm, item.Digits, item.Period));
        item.Update(DateTimeOffset.FromUnixTimeSeconds(59).UtcDateTime);
        Assert.Equal("0412 5165", item.FormattedCode); // HMAC-SHA512 of counter 0 (59 s / 60 s)

        var again = OTPAccountItem.FromUri(vm.Export());
        Assert.Equal((item.Issuer, item.AccountName, item.Secret, item.Period), (again.Issuer, again.AccountName, again.Secret, again.Period));

        vm.AddAccount("Bad", "b", "not base32 !", 6, 30, "SHA1");
        Assert.Equal("The secret is not valid Base32", vm.StatusText);
        Assert.Equal("Invalid secret", vm.Accounts.Last().FormattedCode);
    }
}

/// <summary>Debian's PostgreSQL: a cluster made in a temp folder, serving 127.0.0.1 for one test.</summary>
public sealed class PostgresServer : IDisposable
{
    readonly TempFolder _temp = new();
    readonly string _bin = Directory.GetDirectories("/usr/lib/postgresql").Order().Last() + "/bin";

    public int Port { get; }

    static void Run(string command)
    {
        using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("su", new[] { "postgres", "-s", "/bin/sh", "-c", command }) { RedirectStandardOutput = true, RedirectStandardError = true })!;
        var error = process.StandardError.ReadToEndAsync();
        process.StandardOutput.ReadToEnd();
        if (!process.WaitForExit(60000) || process.ExitCode != 0) throw new InvalidOperationException(command + ": " + error.Result);
    }

    public PostgresServer()
    {
        Port = TestSetup.FreePort();
        System.Diagnostics.Process.Start("chown", new[] { "postgres", _temp.Path })!.WaitForExit();
        var data = Path.Combine(_temp.Path, "data");
        Run($"{_bin}/initdb -A trust -U postgres -D {data}");
        Run($"{_bin}/pg_ctl -D {data} -w -l {_temp.Path}/log -o \"-p {Port} -k {_temp.Path} -c listen_addresses=127.0.0.1\" start");
    }

    public void Dispose()
    {
        Run($"{_bin}/pg_ctl -D {Path.Combine(_temp.Path, "data")} -w -m fast stop");
        _temp.Dispose();
    }
}

public class SQLDatabaseExporterTests
{
    static string MakeDatabase(TempFolder temp)
    {
        var path = Path.Combine(temp.Path, "shop.db");
        using var connection = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={path};Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = """"
            CREATE TABLE people (id INTEGER, name TEXT, note TEXT);
            INSERT INTO people VALUES (1, 'Ann', 'says "hi", then leaves'), (2, 'Bob', NULL), (3, 'Cy', 'x');
            CREATE TABLE "odd ""name""" (v INTEGER);
            """";
        command.ExecuteNonQuery();
        return path;
    }

    [Fact]
    public async Task ConnectsListsTablesAndExportsCsvJsonAndCustomQueries()
    {
        using var temp = new TempFolder();
        var vm = IOC.Container.GetInstance<SQLDatabaseExporterPageViewModel>();
        (vm.EngineIndex, vm.Database) = (0, MakeDatabase(temp));
        Assert.True(await vm.ConnectAsync());
        Assert.Equal(new[] { "odd \"name\"", "people" }, vm.AvailableTables);

        (vm.TableName, vm.UseCustomQuery) = ("people", false);
        vm.ExportFormatIndex = 0;
        vm.DelimiterIndex = 0;
        vm.IncludeHeaders = true;
        Assert.Equal("id,name,note\r\n1,Ann,\"says \"\"hi\"\", then leaves\"\r\n2,Bob,\r\n3,Cy,x\r\n", await vm.ExportAsync(null));
        Assert.Equal("3 rows", vm.RowCountText);

        vm.UseCustomQuery = true;
        vm.CustomQuery = "SELECT name, id * 10 AS tens FROM people WHERE note IS NOT NULL ORDER BY id";
        vm.ExportFormatIndex = 1;
        vm.PrettyPrintJSON = false;
        Assert.Equal("[{\"name\":\"Ann\",\"tens\":10},{\"name\":\"Cy\",\"tens\":30}]", await vm.ExportAsync(null));
        Assert.Equal("First 1 rows", (await vm.ExportAsync(1), vm.RowCountText).Item2);
        vm.CustomQuery = "SELECT a.name, b.name FROM people a JOIN people b ON b.id = a.id + 1 ORDER BY a.id";
        Assert.Equal("[{\"name\":\"Ann\",\"name_2\":\"Bob\"},{\"name\":\"Bob\",\"name_2\":\"Cy\"}]", await vm.ExportAsync(null));

        vm.UseCustomQuery = false;
        vm.TableName = "odd \"name\"";
        Assert.Equal("[]", await vm.ExportAsync(null));
        vm.UseCustomQuery = true;
    }

    [Fact]
    public async Task ExportsFromPostgreSqlOnLoopback()
    {
        using var postgres = new PostgresServer();
        await using (var connection = new Npgsql.NpgsqlConnection($"Host=127.0.0.1;Port={postgres.Port};Username=postgres;Database=postgres"))
        {
            await connection.OpenAsync();
            using var command = connection.CreateCommand();
            command.CommandText = "CREATE TABLE \"Order Lines\" (id int, item text, price numeric(6,2)); INSERT INTO \"Order Lines\" VALUES (1, 'tea; green', 3.50), (2, NULL, 10)";
            await command.ExecuteNonQueryAsync();
        }
        var vm = IOC.Container.GetInstance<SQLDatabaseExporterPageViewModel>();
        (vm.EngineIndex, vm.Host, vm.Port, vm.Database, vm.Username, vm.Password) = (2, "127.0.0.1", postgres.Port.ToString(), "postgres", "postgres", "");
        Assert.True(await vm.ConnectAsync());
        Assert.Equal("Order Lines", Assert.Single(vm.AvailableTables));
        (vm.UseCustomQuery, vm.TableName, vm.ExportFormatIndex, vm.DelimiterIndex, vm.IncludeHeaders) = (false, "Order Lines", 0, 1, true);
        Assert.Equal("id;item;price\r\n1;\"tea; green\";3.50\r\n2;;10.00\r\n", await vm.ExportAsync(null));
        Assert.Equal("PostgreSQL: postgres@127.0.0.1:" + postgres.Port + "/postgres", vm.ConnectionDisplayText);
    }

    [Fact]
    public async Task ErrorsBecomeTheStatusAndProfilesAreKept()
    {
        using var temp = new TempFolder();
        var vm = IOC.Container.GetInstance<SQLDatabaseExporterPageViewModel>();
        vm.ProfilesFile = Path.Combine(temp.Path, "profiles.json");
        (vm.EngineIndex, vm.Database) = (0, Path.Combine(temp.Path, "missing.db"));
        Assert.False(await vm.ConnectAsync());
        Assert.StartsWith("No such database file", vm.ConnectionStatus);

        (vm.EngineIndex, vm.Database, vm.UseCustomQuery, vm.CustomQuery) = (0, MakeDatabase(temp), true, "SELECT nope FROM people");
        Assert.True(await vm.ConnectAsync());
        await vm.PreviewAsync();
        Assert.Contains("no such column", vm.ConnectionStatus);
        Assert.False(vm.IsBusy);

        vm.ProfileName = "local";
        vm.SaveProfileCommand.Execute(null);
        vm.ProfilesFile = vm.ProfilesFile;
        vm.Database = null;
        vm.SelectedProfile = Assert.Single(vm.Profiles);
        Assert.EndsWith("shop.db", vm.Database);
        vm.DeleteProfileCommand.Execute(null);
        vm.ProfilesFile = vm.ProfilesFile;
        Assert.Empty(vm.Profiles);
    }
}

/// <summary>Sets app settings for one test and puts the old values back after it.</summary>
public sealed class SettingsScope : IDisposable
{
    readonly List<Action> _restore = new();
    readonly IAppSettings _settings = IOC.Container.GetInstance<IAppSettings>();

    public SettingsScope Set<T>(System.Linq.Expressions.Expression<Func<IAppSettings, T>> property, T value)
    {
        var info = (System.Reflection.PropertyInfo)((System.Linq.Expressions.MemberExpression)property.Body).Member;
        var old = info.GetValue(_settings);
        _restore.Add(() => info.SetValue(_settings, old));
        info.SetValue(_settings, value);
        return this;
    }

    public void Dispose() => _restore.ForEach(r => r());
}

public class PersonalWebServerTests
{
    /// <summary>The status line's code of a GET sent as it is written (an HttpClient would tidy "..").</summary>
    public static async Task<int> RawGetStatus(int port, string target)
    {
        using var client = new System.Net.Sockets.TcpClient();
        await client.ConnectAsync(System.Net.IPAddress.Loopback, port);
        var stream = client.GetStream();
        await stream.WriteAsync(System.Text.Encoding.ASCII.GetBytes($"GET {target} HTTP/1.1\r\nHost: x\r\n\r\n"));
        var line = await new StreamReader(stream).ReadLineAsync();
        return int.Parse(line.Split(' ')[1]);
    }

    [Fact]
    public async Task ServesTheSampleSiteAndRunsItsServerScriptOnLoopback()
    {
        using var temp = new TempFolder();
        using var settings = new SettingsScope()
            .Set(s => s.PersonalWebServerRoot, temp.Path).Set(s => s.PersonalWebServerAddress, "127.0.0.1").Set(s => s.PersonalWebServerPort, "0");
        var vm = IOC.Container.GetInstance<PersonalWebServerPageViewModel>();
        vm.CreateSample();
        Assert.Equal("1 server scripts", vm.ScriptCount);
        vm.StartServerCommand.Execute(null);
        try
        {
            Assert.True(vm.StopButtonVisible);
            using var http = new HttpClient { BaseAddress = new Uri(vm.ServerUrl), Timeout = TimeSpan.FromSeconds(10) };
            Assert.Contains("It works", await http.GetStringAsync("/"));
            var json = Newtonsoft.Json.Linq.JObject.Parse(await http.GetStringAsync("/api/time?name=ann"));
            Assert.Equal(("ann", "GET"), ((string)json["name"], (string)json["method"]));
            Assert.Equal("text/css", (await http.GetAsync("/style.css")).Content.Headers.ContentType.MediaType);
            Assert.Equal(System.Net.HttpStatusCode.NotFound, (await http.GetAsync("/nope.html")).StatusCode);
            File.WriteAllText(Path.Combine(temp.Path, "bad.server.js"), "throw new Error('broken script')");
            var port = new Uri(vm.ServerUrl).Port;
            Assert.Equal((403, 403, 200), (await RawGetStatus(port, "/../outside.txt"), await RawGetStatus(port, "/api/%2e%2e/%2e%2e/x"), await RawGetStatus(port, "/style.css")));
            var bad = await http.GetAsync("/bad");
            Assert.Equal(500, (int)bad.StatusCode);
            Assert.Contains("broken script", await bad.Content.ReadAsStringAsync());
        }
        finally
        {
            vm.Stop();
        }
        Assert.True(vm.StartButtonVisible);
    }
}

public class PersonalDNSServerTests
{
    /// <summary>A DNS query for an A record, as a client sends it over UDP.</summary>
    static byte[] Query(string name) =>
        new byte[] { 0x12, 0x34, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0 }
            .Concat(name.Split('.').SelectMany(l => new[] { (byte)l.Length }.Concat(System.Text.Encoding.ASCII.GetBytes(l))))
            .Concat(new byte[] { 0, 0, 1, 0, 1 }).ToArray();

    [Fact]
    public async Task AnswersLocalZonesOverUdpOnLoopbackAndLogsAndCountsQueries()
    {
        using var temp = new TempFolder();
        int port;
        using (var probe = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
            port = ((System.Net.IPEndPoint)probe.Client.LocalEndPoint).Port;
        using var settings = new SettingsScope()
            .Set(s => s.PersonalDNSServerAddress, "127.0.0.1").Set(s => s.PersonalDNSServerPort, port.ToString()).Set(s => s.PersonalDNSServerUpstream, "127.0.0.1");
        var vm = IOC.Container.GetInstance<PersonalDNSServerPageViewModel>();
        vm.ZonesFile = Path.Combine(temp.Path, "zones.json");
        (vm.NewZoneName, vm.NewZoneIp) = ("Printer.Home.", "192.0.2.7");
        vm.AddZoneCommand.Execute(null);
        (vm.NewZoneName, vm.NewZoneIp) = ("bad", "not an ip");
        vm.AddZoneCommand.Execute(null);
        vm.ZonesFile = vm.ZonesFile;
        Assert.Equal("printer.home", Assert.Single(vm.Zones).Name);

        vm.LookupName = "printer.home";
        await vm.LookupAsync();
        Assert.Equal("Local: 192.0.2.7", vm.LookupResult);
        vm.LookupName = new string('a', 64) + ".home";
        await vm.LookupAsync();
        Assert.StartsWith(vm.LookupName + ": ", vm.LookupResult);

        vm.Start();
        try
        {
            Assert.True(vm.IsRunning);
            using var client = new System.Net.Sockets.UdpClient();
            client.Connect(System.Net.IPAddress.Loopback, port);
            await client.SendAsync(Query("printer.home"));
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            var answer = (await client.ReceiveAsync(timeout.Token)).Buffer;
            Assert.Equal((0x12, 0x34), (answer[0], answer[1]));
            Assert.Equal(1, answer[7]);
            Assert.Equal(new byte[] { 192, 0, 2, 7 }, answer[^4..]);

            await client.SendAsync(Query("nothing.invalid"));
            answer = (await client.ReceiveAsync(timeout.Token)).Buffer;
            Assert.Equal(0, answer[7]);
            await Task.Delay(100);
            vm.Refresh();
            Assert.Equal(("Total 3", "Local 2", "NXDOMAIN 1"), (vm.StatTotal, vm.StatLocal, vm.StatNxdomain));
            Assert.Equal(new[] { "nothing.invalid", "printer.home", "printer.home" }, vm.QueryLog.Select(l => l.Name));
        }
        finally
        {
            vm.Stop();
        }
        vm.RemoveZoneCommand.Execute(vm.Zones[0]);
        Assert.Empty(vm.Zones);
    }
}

/// <summary>Debian's dovecot serving one IMAP account (ann/secret) on 127.0.0.1, for one test.</summary>
public sealed class DovecotServer : IDisposable
{
    readonly TempFolder _temp = new();
    readonly System.Diagnostics.Process _process;

    public int Port { get; }

    public DovecotServer(params string[] messages)
    {
        Port = TestSetup.FreePort();
        var t = _temp.Path;
        for (int i = 0; i < messages.Length; i++) _temp.File($"home/ann/Maildir/cur/{i + 1}.msg:2,S", 0);
        for (int i = 0; i < messages.Length; i++) File.WriteAllText(Path.Combine(t, $"home/ann/Maildir/cur/{i + 1}.msg:2,S"), messages[i].ReplaceLineEndings("\r\n"));
        Directory.CreateDirectory(Path.Combine(t, "home/ann/Maildir/new"));
        Directory.CreateDirectory(Path.Combine(t, "home/ann/Maildir/tmp"));
        File.WriteAllText(Path.Combine(t, "passwd"), "ann:{PLAIN}secret::::::\n");
        File.WriteAllText(Path.Combine(t, "dovecot.conf"), $$"""
            base_dir = {{t}}/run
            state_dir = {{t}}/state
            log_path = {{t}}/dovecot.log
            protocols = imap
            listen = 127.0.0.1
            ssl = no
            disable_plaintext_auth = no
            auth_mechanisms = plain login
            auth_failure_delay = 0
            default_internal_user = nobody
            default_login_user = nobody
            service imap-login {
              inet_listener imap {
                address = 127.0.0.1
                port = {{Port}}
              }
              inet_listener imaps {
                port = 0
              }
            }
            passdb {
              driver = passwd-file
              args = {{t}}/passwd
            }
            userdb {
              driver = static
              args = uid=nobody gid=nogroup home={{t}}/home/%u mail=maildir:{{t}}/home/%u/Maildir
            }
            """);
        System.Diagnostics.Process.Start("chown", new[] { "-R", "nobody:nogroup", Path.Combine(t, "home") })!.WaitForExit();
        System.Diagnostics.Process.Start("chmod", new[] { "755", t })!.WaitForExit();
        _process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dovecot", new[] { "-F", "-c", Path.Combine(t, "dovecot.conf") }) { RedirectStandardError = true });
        for (var started = DateTime.UtcNow; DateTime.UtcNow - started < TimeSpan.FromSeconds(10); Thread.Sleep(100))
        {
            try
            {
                using var client = new System.Net.Sockets.TcpClient("127.0.0.1", Port);
                return;
            }
            catch (System.Net.Sockets.SocketException) { }
        }
        throw new InvalidOperationException("dovecot did not start: " + File.ReadAllText(Path.Combine(t, "dovecot.log")));
    }

    public void Dispose()
    {
        _process.Kill(entireProcessTree: true);
        _process.WaitForExit(5000);
        for (int i = 0; ; i++)
        {
            try { _temp.Dispose(); return; }
            catch (IOException) when (i < 20) { Thread.Sleep(100); }
        }
    }
}

public class EmailExporterTests
{
    const string Report = """
        From: Bob <bob@example.com>
        To: ann@example.com
        Subject: Quarterly report
        Date: Tue, 05 Mar 2024 10:00:00 +0000
        MIME-Version: 1.0
        Content-Type: multipart/mixed; boundary="b1"

        --b1
        Content-Type: text/plain; charset=utf-8

        Numbers are up.
        --b1
        Content-Type: text/csv; name="q1.csv"
        Content-Disposition: attachment; filename="q1.csv"

        a,b
        1,2
        --b1--
        """;

    const string Lunch = """
        From: Cy <cy@example.com>
        To: ann@example.com
        Subject: Lunch?
        Date: Wed, 06 Mar 2024 12:00:00 +0000
        Content-Type: text/html; charset=utf-8

        <p>Noon at <b>the usual place</b></p>
        """;

    [Fact]
    public async Task ConnectsToImapListsSearchesAndExportsWithAttachments()
    {
        using var dovecot = new DovecotServer(Report, Lunch);
        using var output = new TempFolder();
        var vm = IOC.Container.GetInstance<EmailExporterPageViewModel>();
        var closedPort = TestSetup.FreePort();
        (vm.Host, vm.Port, vm.UseSsl, vm.Username, vm.Password) = ("", closedPort, false, "ann", "secret");
        Assert.False(await vm.ConnectAsync());   // an empty host is refused in the status line too
        Assert.Contains("host", vm.StatusMessage, StringComparison.OrdinalIgnoreCase);
        vm.Host = "127.0.0.1";
        Assert.False(await vm.ConnectAsync());
        Assert.Contains("refused", vm.StatusMessage, StringComparison.OrdinalIgnoreCase);
        vm.Port = dovecot.Port;

        Assert.True(await vm.ConnectAsync());
        Assert.Contains("INBOX", vm.Folders);
        vm.SelectedFolder = "INBOX";
        vm.SearchEmailsCommand.Execute(null);
        for (int i = 0; i < 50 && vm.Emails.Count < 2; i++) await Task.Delay(100);
        Assert.Equal(new[] { "Lunch?", "Quarterly report" }, vm.Emails.Select(e => e.Subject));

        vm.SearchText = "report";
        vm.SearchEmailsCommand.Execute(null);
        for (int i = 0; i < 50 && vm.Emails.Count != 1; i++) await Task.Delay(100);
        var report = Assert.Single(vm.Emails);
        vm.SelectedEmail = report;
        for (int i = 0; i < 50 && vm.PreviewText == null; i++) await Task.Delay(100);
        Assert.Contains("Numbers are up.", vm.PreviewText);

        (vm.OutputFolder, vm.FormatIndex, vm.IncludeAttachments) = (output.Path, 1, true);
        var files = await vm.ExportAsync(new[] { report });
        Assert.Equal(2, files.Count);
        Assert.Contains("Subject: Quarterly report", File.ReadAllText(files[0]));
        Assert.Equal("a,b\r\n1,2", File.ReadAllText(files[1]).Trim());

        vm.SearchText = null;
        (vm.UseDateRange, vm.StartDate, vm.EndDate, vm.FormatIndex) = (true, new DateTimeOffset(2024, 3, 6, 0, 0, 0, TimeSpan.Zero), null, 0);
        vm.StatusMessage = null;
        vm.ExportAllCommand.Execute(null);
        for (int i = 0; i < 50 && vm.StatusMessage?.StartsWith("Exported 1 messages") != true; i++) await Task.Delay(100);
        Assert.StartsWith("Exported 1 messages", vm.StatusMessage);
        Assert.Contains("<b>the usual place</b>", File.ReadAllText(Directory.GetFiles(output.Path, "*.html").Single()));
    }
}

public class PDFToolsTests
{
    static string MakePdf(TempFolder temp, string name, params string[] pages)
    {
        var builder = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();
        var font = builder.AddStandard14Font(UglyToad.PdfPig.Fonts.Standard14Fonts.Standard14Font.Helvetica);
        foreach (var text in pages)
            builder.AddPage(UglyToad.PdfPig.Content.PageSize.A4).AddText(text, 12, new UglyToad.PdfPig.Core.PdfPoint(50, 700), font);
        var path = Path.Combine(temp.Path, name);
        File.WriteAllBytes(path, builder.Build());
        return path;
    }

    static List<string> PageTexts(string file)
    {
        using var document = UglyToad.PdfPig.PdfDocument.Open(file);
        return document.GetPages().Select(p => p.Text).ToList();
    }

    [Fact]
    public void TilesListTheToolsAndTheyCombineSplitAndExtractText()
    {
        var vm = IOC.Container.GetInstance<PDFHomePageViewModel>();
        Assert.Equal(new[] { "PDF_Combine", "PDF_Split", "PDF_ExtractText" }, vm.ToolsOf(null).Select(t => t.ID));
        Assert.Equal(new[] { "PDF_ExtractText" }, vm.ToolsOf("Convert").Select(t => t.ID));
        Assert.True(vm.Tools[0].CombineFiles);
        Assert.IsAssignableFrom(typeof(HeaderTile).GetProperty(nameof(HeaderTile.ClickCommand)).PropertyType, vm.Tools[0].Command);   // the tile's x:Bind
        Assert.Equal("Combine PDFs", new WhisperUI.Helpers.FuncConverter().Convert(vm.Tools[0].DisplayName, typeof(string), "ITranslateConverter_", ""));

        using var temp = new TempFolder();
        var a = MakePdf(temp, "a.pdf", "Alpha");
        var b = MakePdf(temp, "b.pdf", "Beta", "Gamma");
        var combined = PDFHomePageViewModel.Combine(new[] { a, b }, Path.Combine(temp.Path, "combined.pdf"));
        Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, PageTexts(combined));

        var pages = PDFHomePageViewModel.Split(combined, temp.Path);
        Assert.Equal(new[] { "combined-1.pdf", "combined-2.pdf", "combined-3.pdf" }, pages.Select(Path.GetFileName));
        Assert.Equal(new[] { "Gamma" }, PageTexts(pages[2]));

        var text = File.ReadAllText(PDFHomePageViewModel.ExtractText(b, temp.Path));
        Assert.Contains("Beta", text);
        Assert.Contains("Gamma", text);
        File.WriteAllText(Path.Combine(temp.Path, "broken.pdf"), "not a pdf");
        Assert.Throws<UglyToad.PdfPig.Core.PdfDocumentFormatException>(() => PDFHomePageViewModel.Split(Path.Combine(temp.Path, "broken.pdf"), temp.Path));
    }
}

public class IxrevikSettingsTests
{
    [Fact]
    public void SettingsAreKeptInTheUserProfileAndReadBackWithTheProjectFile()
    {
        using var temp = new TempFolder();
        IxrevikInterop.DataFolder = temp.Path;
        File.WriteAllText(Path.Combine(temp.Path, "user.conf"), "# mine\nmodel=old\ncustom=kept\n");
        var vm = new IxrevikCodeSettingsV2DialogViewModel();
        Assert.Equal(("old", true, 0), (vm.Model, vm.ShowOpenAISettings, vm.SelectedRuntimeIndex));

        vm.SelectedProviderIndex = 3;
        (vm.Model, vm.ModelFilePath, vm.GpuLayers, vm.SafeMode, vm.StartupDirectory, vm.SelectedRuntimeIndex) = ("qwen", "/models/q.gguf", "20", false, temp.Path, 2);
        vm.SaveProviderToProfile();
        File.WriteAllText(vm.ProjectFilePath, "model=project-model\n");

        var again = new IxrevikCodeSettingsV2DialogViewModel();
        Assert.True(again.ShowLocalLLMSettings);
        Assert.Equal(("project-model", "/models/q.gguf", "20", false, "Vulkan"), (again.Model, again.ModelFilePath, again.GpuLayers, again.SafeMode, again.RuntimeOptions[again.SelectedRuntimeIndex]));
        var profile = File.ReadAllLines(vm.UserFilePath);
        Assert.Equal("# mine", profile[0]);
        Assert.Contains("custom=kept", profile);
        Assert.Single(profile, l => l.StartsWith("model="));
        Assert.Equal(Microsoft.UI.Xaml.Visibility.Visible, again.ClaudeDisconnectedVisibility);
    }
}

public class NotepadTests
{
    [Fact]
    public async Task EditorTextIsKeptInTheWorkspaceAndTheStatusBarDrivesTheEditor()
    {
        using var temp = new TempFolder();
        using var settings = new SettingsScope().Set(s => s.NotepadWordWrap, true).Set(s => s.NotepadWorkspaceFolder, temp.Path);
        var notepad = IOC.Container.GetInstance<NotepadPageViewModel>();
        var sent = new List<Newtonsoft.Json.Linq.JObject>();
        notepad.PostJson = json => sent.Add(Newtonsoft.Json.Linq.JObject.Parse(json));
        var bar = IOC.Container.GetInstance<NPStatusBarControlViewModel>();

        var group = await SettingsService.LocalSettings.GetFoldGroupAsync();
        await bar.LoadWorkspace(group.Folders.OfType<SingleFolder>().Single(f => f.IsDefault));
        Assert.Equal(("setText", ""), ((string)sent[^1]["type"], (string)sent[^1]["text"]));

        notepad.OnEditorMessage("""{"type":"changed","text":"first line\nsecond"}""");
        Assert.Equal("first line\nsecond", File.ReadAllText(Path.Combine(temp.Path, "notepad.txt")));
        notepad.OnEditorMessage("""{"type":"ready"}""");
        Assert.Equal(new[] { "wordWrap", "setText" }, sent.TakeLast(2).Select(m => (string)m["type"]));
        Assert.Equal("first line\nsecond", (string)sent[^1]["text"]);

        notepad.OnEditorMessage("""{"type":"status","language":"csharp","line":2,"column":7,"length":17}""");
        Assert.Equal(("csharp", "Ln 2, Col 7   17 characters"), (bar.CurrentLanguage, bar.Message));
        Assert.Equal("C#", new WhisperUI.Helpers.FuncConverter().Convert(bar.CurrentLanguage, typeof(string), "MonacoLangugeConverter_", ""));

        bar.WordWrapCommand.Execute(null);
        Assert.False(bar.NotepadWordWrap);
        Assert.False((bool)sent[^1]["on"]);
        bar.SelectLanguage("json");
        Assert.Equal(("language", "json"), ((string)sent[^1]["type"], (string)sent[^1]["language"]));

        notepad.WebView2Hub.PostMessageCallback("dropped file text");
        Assert.Equal("dropped file text", (string)sent[^1]["text"]);
        Assert.Equal("dropped file text", File.ReadAllText(Path.Combine(temp.Path, "notepad.txt")));
        notepad.OnEditorMessage("not json");
    }
}

public class LanShareTests
{
    [Fact]
    public async Task SharesTheFolderAndTheExtraFoldersOverHttpOnLoopback()
    {
        using var temp = new TempFolder();
        temp.File("shared/readme.txt", 0);
        File.WriteAllText(Path.Combine(temp.Path, "shared", "readme.txt"), "hello lan");
        temp.File("extra/photos/a.jpg", 3);
        temp.File("shared-secret/key.txt", 1);
        var store = IOC.Container.GetInstance<SettingsStore>();
        var old = (BasePath: store.Get<string>("HTTPShareBasePath"), ListenIP: store.Get<string>("HTTPShareListenIP"), Port: store.Get("HTTPSharePort", 8090), Paths: IPersistSettings.Paths);
        var vm = IOC.Container.GetInstance<HTTPControlViewModel>();
        var bar = IOC.Container.GetInstance<MessageBarControlViewModel>();
        var lan = IOC.Container.GetInstance<TCPIPControlViewModel>();
        var lanOld = (lan.BasePath, lan.ListenIP, lan.Port);
        try
        {
            (vm.BasePath, vm.ListenIP, vm.Port) = (Path.Combine(temp.Path, "shared"), "127.0.0.1", 0);
            IPersistSettings.AddPath("extra", Path.Combine(temp.Path, "extra"));
            Assert.True(vm.HasBasePath);
            Assert.NotEqual(vm.BasePath, lan.BasePath);
            vm.StartCommand.Execute(null);
            Assert.True(vm.IsRunnning);
            using var http = new HttpClient { BaseAddress = new Uri(vm.Url), Timeout = TimeSpan.FromSeconds(10) };
            var top = await http.GetStringAsync("/");
            Assert.Contains("readme.txt", top);
            Assert.Contains("href=\"/extra/\"", top);
            Assert.Equal("hello lan", await http.GetStringAsync("/readme.txt"));
            Assert.EndsWith("GET /readme.txt", bar.Message);
            Assert.Contains("a.jpg", await http.GetStringAsync("/extra/photos/"));
            Assert.Equal(3, (await http.GetByteArrayAsync("/extra/photos/a.jpg")).Length);
            Assert.Equal(System.Net.HttpStatusCode.NotFound, (await http.GetAsync("/nope")).StatusCode);
            Assert.Equal(System.Net.HttpStatusCode.MethodNotAllowed, (await http.PostAsync("/", new StringContent("x"))).StatusCode);
            Assert.Equal(403, await PersonalWebServerTests.RawGetStatus(vm.Port, "/extra/../../outside"));
            Assert.Equal(403, await PersonalWebServerTests.RawGetStatus(vm.Port, "/../shared-secret/key.txt"));

            (lan.BasePath, lan.ListenIP, lan.Port) = (vm.BasePath, "127.0.0.1", 0);   // the TCP/IP share serves its own folder only
            lan.StartCommand.Execute(null);
            using var tcp = new HttpClient { BaseAddress = new Uri(lan.Url), Timeout = TimeSpan.FromSeconds(10) };
            Assert.DoesNotContain("extra", await tcp.GetStringAsync("/"));
            Assert.Equal(System.Net.HttpStatusCode.NotFound, (await tcp.GetAsync("/extra/photos/a.jpg")).StatusCode);

            IPersistSettings.RemovePath(Path.Combine(temp.Path, "extra"));
            Assert.DoesNotContain("extra", await http.GetStringAsync("/"));
        }
        finally
        {
            vm.Stop();
            lan.Stop();
            (vm.BasePath, vm.ListenIP, vm.Port) = (old.BasePath, old.ListenIP, old.Port);
            (lan.BasePath, lan.ListenIP, lan.Port) = lanOld;
            store.Set("HTTPPaths", old.Paths);
        }
        Assert.False(vm.IsRunnning);
    }

    [Fact]
    public async Task MorePathsListsTheExtraFoldersThatExistAndRemovesOne()
    {
        using var temp = new TempFolder();
        temp.File("music/a.mp3", 1);
        temp.File("docs/b.txt", 1);
        var old = IPersistSettings.Paths;
        try
        {
            foreach (var name in new[] { "music", "docs", "gone" })
                IPersistSettings.AddPath(name, Path.Combine(temp.Path, name));
            var vm = IOC.Container.GetInstance<PathsControlViewModel>();
            await vm.LoadAsync();
            Assert.Equal([Path.Combine(temp.Path, "music"), Path.Combine(temp.Path, "docs")], vm.Items.Where(p => p.StartsWith(temp.Path)));
            vm.RemovePath(Path.Combine(temp.Path, "music"));
            Assert.DoesNotContain(Path.Combine(temp.Path, "music"), vm.Items);
            Assert.DoesNotContain(Path.Combine(temp.Path, "music"), IPersistSettings.Paths.Values);
            Assert.Contains(Path.Combine(temp.Path, "docs"), IOC.Container.GetInstance<ISMSAppSettings>().HTTPPaths.Values);
        }
        finally
        {
            IOC.Container.GetInstance<SettingsStore>().Set("HTTPPaths", old);
        }
    }
}
