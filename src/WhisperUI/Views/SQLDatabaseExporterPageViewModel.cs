using System.Collections.ObjectModel;
using System.Data.Common;
using System.Globalization;
using dalnefen.Toolkit14;
using Microsoft.Data.Sqlite;
using Microsoft.UI;
using MySqlConnector;
using Npgsql;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI;

/// <summary>A saved connection.</summary>
public class SQLConnectionProfile
{
    public string Name { get; set; }
    public int EngineIndex { get; set; }
    public string Host { get; set; }
    public string Port { get; set; }
    public string Database { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
}

/// <summary>Connects to SQLite, MySQL/MariaDB or PostgreSQL, lists the tables, and previews, copies or exports a
/// table or a custom SELECT as CSV or JSON; connections are kept as named profiles.</summary>
[Singleton]
public class SQLDatabaseExporterPageViewModel : ViewModelBase
{
    public static readonly string[] Engines = { "SQLite", "MySQL / MariaDB", "PostgreSQL" };
    const int PreviewRows = 100;

    readonly ICustomEvent _customEvent;
    string _connectionStatus, _profileName, _tableName, _customQuery, _rowCountText, _previewText, _profilesFile;
    bool _isConnectionSuccessful, _useCustomQuery, _includeHeaders = true, _prettyPrintJSON = true, _isCopySuccess, _showPreview;
    int _exportFormatIndex, _delimiterIndex;
    SQLConnectionProfile _selectedProfile;
    ObservableCollection<string> _availableTables = new();

    public SQLDatabaseExporterPageViewModel(ICustomEvent customEvent)
    {
        _customEvent = customEvent;
        UseLocalDispather = true;
        ProfilesFile = Path.Combine(SettingsStore.DataFolder, "sql-export-profiles.json");
        LoadTablesCommand = new SimpleCommand(async _ => await LoadTablesAsync());
        PreviewDataCommand = new SimpleCommand(async _ => await PreviewAsync());
        SaveProfileCommand = new SimpleCommand(_ => SaveProfile());
        DeleteProfileCommand = new SimpleCommand(_ => DeleteProfile());
        CopyToClipboardCommand = new SimpleCommand(async _ =>
        {
            var text = await Run(() => ExportAsync(null));
            if (text == null) return;
            var package = new DataPackage();
            package.SetText(text);
            Clipboard.SetContent(package);
            IsCopySuccess = true;
            await Task.Delay(TimeSpan.FromSeconds(2));
            IsCopySuccess = false;
        });
        ExportDataCommand = new SimpleCommand(async _ =>
        {
            var json = ExportFormatIndex == 1;
            var path = await GlobalApp.PickSavePathAsync((UseCustomQuery ? "query" : TableName).IfEmptyUse("export"), json ? "JSON" : "CSV", json ? ".json" : ".csv");
            if (path == null) return;
            var text = await Run(() => ExportAsync(null));
            if (text == null) return;
            await File.WriteAllTextAsync(path, text);
            ConnectionStatus = $"Exported to {path}";
        });
    }

    // Connection settings, edited in SQLExporterConnectionSettingsDialog.
    public int EngineIndex { get; set; }
    public string Host { get; set; } = "127.0.0.1";
    public string Port { get; set; }
    public string Database { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }

    public SimpleCommand LoadTablesCommand { get; }
    public SimpleCommand PreviewDataCommand { get; }
    public SimpleCommand ExportDataCommand { get; }
    public SimpleCommand CopyToClipboardCommand { get; }
    public SimpleCommand SaveProfileCommand { get; }
    public SimpleCommand DeleteProfileCommand { get; }

    public ObservableCollection<SQLConnectionProfile> Profiles { get; } = new();
    public ObservableCollection<string> AvailableTables { get => _availableTables; set => Set(ref _availableTables, value); }

    public string ConnectionStatus { get => _connectionStatus; set => Set(ref _connectionStatus, value); }
    public Brush ConnectionStatusColor => new SolidColorBrush(IsConnectionSuccessful ? Colors.SeaGreen : Colors.IndianRed);
    public string ConnectionDisplayText => $"{Engines[EngineIndex]}: {(EngineIndex == 0 ? Database : $"{Username}@{Host}:{Port}/{Database}")}";
    public string ProfileName { get => _profileName; set => Set(ref _profileName, value); }
    public string TableName { get => _tableName; set => Set(ref _tableName, value); }
    public string CustomQuery { get => _customQuery; set => Set(ref _customQuery, value); }
    public string RowCountText { get => _rowCountText; set => Set(ref _rowCountText, value); }
    public string PreviewText { get => _previewText; set => Set(ref _previewText, value); }
    public bool IncludeHeaders { get => _includeHeaders; set => Set(ref _includeHeaders, value); }
    public bool PrettyPrintJSON { get => _prettyPrintJSON; set => Set(ref _prettyPrintJSON, value); }
    public bool IsCopySuccess { get => _isCopySuccess; set => Set(ref _isCopySuccess, value); }
    public bool ShowPreview { get => _showPreview; set => Set(ref _showPreview, value); }
    public int DelimiterIndex { get => _delimiterIndex; set => Set(ref _delimiterIndex, value); }

    public bool IsConnectionSuccessful
    {
        get => _isConnectionSuccessful;
        set
        {
            if (Set(ref _isConnectionSuccessful, value)) RaisePropertyChanged(nameof(ConnectionStatusColor));
        }
    }

    public bool UseCustomQuery
    {
        get => _useCustomQuery;
        set
        {
            if (Set(ref _useCustomQuery, value)) RaisePropertyChanged(nameof(ShowCustomQuery));
        }
    }

    public bool ShowCustomQuery => UseCustomQuery;

    /// <summary>0 CSV, 1 JSON.</summary>
    public int ExportFormatIndex
    {
        get => _exportFormatIndex;
        set
        {
            if (!Set(ref _exportFormatIndex, value)) return;
            RaisePropertyChanged(nameof(ShowCSVOptions));
            RaisePropertyChanged(nameof(ShowJSONOptions));
        }
    }

    public bool ShowCSVOptions => ExportFormatIndex == 0;
    public bool ShowJSONOptions => ExportFormatIndex == 1;

    public SQLConnectionProfile SelectedProfile
    {
        get => _selectedProfile;
        set
        {
            if (!Set(ref _selectedProfile, value) || value == null) return;
            (ProfileName, EngineIndex, Host, Port, Database, Username, Password) =
                (value.Name, value.EngineIndex, value.Host, value.Port, value.Database, value.Username, value.Password);
            _ = ConnectAsync();
        }
    }

    /// <summary>Where the profiles are kept; setting it loads them.</summary>
    public string ProfilesFile
    {
        get => _profilesFile;
        set
        {
            _profilesFile = value;
            Profiles.Clear();
            if (File.Exists(value))
                foreach (var profile in File.ReadAllText(value).FromJSONObject<List<SQLConnectionProfile>>() ?? new()) Profiles.Add(profile);
        }
    }

    DbConnection CreateConnection() => EngineIndex switch
    {
        1 => new MySqlConnection(new MySqlConnectionStringBuilder
        {
            Server = Host, Port = uint.TryParse(Port, out var port) ? port : 3306, Database = Database, UserID = Username, Password = Password,
        }.ConnectionString),
        2 => new NpgsqlConnection(new NpgsqlConnectionStringBuilder
        {
            Host = Host, Port = int.TryParse(Port, out var port) ? port : 5432, Database = Database, Username = Username, Password = Password,
        }.ConnectionString),
        _ => new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Database, Mode = SqliteOpenMode.ReadOnly }.ConnectionString),
    };

    /// <summary>Runs the work busy; a database error becomes the status, and the result null.</summary>
    async Task<T> Run<T>(Func<Task<T>> work)
    {
        using var busy = MakeBusy();
        try
        {
            return await work();
        }
        catch (Exception e) when (e is DbException or InvalidOperationException or ArgumentException)
        {
            ConnectionStatus = e.Message;
            return default;
        }
    }

    /// <summary>Opens a connection with the settings; on success lists the tables.</summary>
    public async Task<bool> ConnectAsync()
    {
        using var op = _customEvent.StartOp("SQLDatabaseExporterPageViewModel_ConnectAsync");
        IsConnectionSuccessful = false;
        RaisePropertyChanged(nameof(ConnectionDisplayText));
        if (EngineIndex == 0 && !File.Exists(Database))
        {
            ConnectionStatus = $"No such database file: {Database}";
            return false;
        }
        var ok = await Run(async () =>
        {
            await using var connection = CreateConnection();
            await connection.OpenAsync();
            return true;
        });
        if (!ok) return false;
        IsConnectionSuccessful = true;
        ConnectionStatus = "Connected";
        await LoadTablesAsync();
        return true;
    }

    public async Task LoadTablesAsync()
    {
        var tables = await Run(async () =>
        {
            await using var connection = CreateConnection();
            await connection.OpenAsync();
            using var command = connection.CreateCommand();
            command.CommandText = EngineIndex switch
            {
                1 => "SELECT table_name FROM information_schema.tables WHERE table_schema = DATABASE() ORDER BY table_name",
                2 => "SELECT table_name FROM information_schema.tables WHERE table_schema = current_schema() ORDER BY table_name",
                _ => "SELECT name FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite_%' ORDER BY name",
            };
            var names = new List<string>();
            await using var reader = await command.ExecuteReaderAsync();
            while (await reader.ReadAsync()) names.Add(reader.GetString(0));
            return names;
        });
        if (tables == null) return;
        AvailableTables = new(tables);
        if (!tables.Contains(TableName)) TableName = tables.FirstOrDefault();
    }

    /// <summary>The SELECT that is exported: the custom one, or the whole table (its name quoted).</summary>
    public string Query => UseCustomQuery
        ? CustomQuery
        : EngineIndex == 1 ? $"SELECT * FROM `{TableName?.Replace("`", "``")}`" : $"SELECT * FROM \"{TableName?.Replace("\"", "\"\"")}\"";

    public async Task PreviewAsync()
    {
        var text = await Run(() => ExportAsync(PreviewRows));
        if (text == null) return;
        PreviewText = text;
        ShowPreview = true;
    }

    /// <summary>The rows of the query (at most maxRows) as CSV or JSON; RowCountText tells how many.</summary>
    public async Task<string> ExportAsync(int? maxRows)
    {
        if (string.IsNullOrWhiteSpace(UseCustomQuery ? CustomQuery : TableName)) throw new InvalidOperationException("Pick a table or write a query");
        using var op = _customEvent.StartOp("SQLDatabaseExporterPageViewModel_ExportAsync");
        await using var connection = CreateConnection();
        await connection.OpenAsync();
        using var command = connection.CreateCommand();
        command.CommandText = Query;
        await using var reader = await command.ExecuteReaderAsync();
        var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
        var rows = new List<object[]>();
        while ((maxRows == null || rows.Count < maxRows) && await reader.ReadAsync())
        {
            var values = new object[reader.FieldCount];
            reader.GetValues(values);
            rows.Add(values.Select(v => v is DBNull ? null : v).ToArray());
        }
        RowCountText = maxRows != null && rows.Count == maxRows ? $"First {rows.Count} rows" : $"{rows.Count} rows";
        return ExportFormatIndex == 1 ? ToJson(columns, rows) : ToCsv(columns, rows);
    }

    /// <summary>RFC 4180: a field holding the delimiter, a quote or a line break is quoted, its quotes doubled.</summary>
    string ToCsv(List<string> columns, List<object[]> rows)
    {
        var delimiter = DelimiterIndex switch { 1 => ";", 2 => "\t", _ => "," };
        string Field(object value)
        {
            var text = value switch
            {
                null => "",
                byte[] bytes => Convert.ToBase64String(bytes),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString(),
            };
            return text.IndexOfAny((delimiter + "\"\r\n").ToCharArray()) >= 0 ? $"\"{text.Replace("\"", "\"\"")}\"" : text;
        }
        var lines = rows.Select(r => string.Join(delimiter, r.Select(Field)));
        if (IncludeHeaders) lines = lines.Prepend(string.Join(delimiter, columns.Select(Field)));
        return string.Join("\r\n", lines) + "\r\n";
    }

    string ToJson(List<string> columns, List<object[]> rows)
    {
        var names = UniqueNames(columns);
        return rows.Select(r => names.Select((c, i) => (c, r[i])).ToDictionary(p => p.c, p => p.Item2))
            .ToList()
            .ToJSONString(PrettyPrintJSON, false);
    }

    /// <summary>The column names, a repeated one given a numeric suffix so each is distinct.</summary>
    static List<string> UniqueNames(List<string> columns)
    {
        var seen = new HashSet<string>();
        return columns.Select(c =>
        {
            var name = c;
            var n = 2;
            while (!seen.Add(name)) name = $"{c}_{n++}";
            return name;
        }).ToList();
    }

    void SaveProfile()
    {
        if (ProfileName.IsEmptyItems()) return;
        var profile = Profiles.FirstOrDefault(p => p.Name == ProfileName);
        if (profile == null) Profiles.Add(profile = new SQLConnectionProfile { Name = ProfileName });
        (profile.EngineIndex, profile.Host, profile.Port, profile.Database, profile.Username, profile.Password) =
            (EngineIndex, Host, Port, Database, Username, Password);
        SaveProfiles();
        ConnectionStatus = $"Saved profile {ProfileName}";
    }

    void DeleteProfile()
    {
        if (SelectedProfile == null) return;
        Profiles.Remove(SelectedProfile);
        SelectedProfile = null;
        SaveProfiles();
    }

    void SaveProfiles()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ProfilesFile)!);
        File.WriteAllText(ProfilesFile, Profiles.ToList().ToJSONString(true, false));
    }
}
