using System.Collections.ObjectModel;
using System.Net;
using ARSoft.Tools.Net;
using ARSoft.Tools.Net.Dns;
using dalnefen.Toolkit14;
using Microsoft.UI;
using PersonalVpnServer.Models;

namespace WhisperUI;

/// <summary>A small DNS server (ARSoft.Tools.Net): names of the local zones are answered with their address, the
/// rest is forwarded to the upstream servers (the setting, else the system's); queries are logged and counted.</summary>
[Singleton]
public class PersonalDNSServerPageViewModel : ViewModelBase
{
    const int MaxLog = 200;

    readonly IAppSettings _settings;
    readonly List<DnsQueryLog_Item> _log = new();
    DnsServer _server;
    DateTime _started;
    int _total, _local, _forwarded, _nxdomain;
    string _lookupName, _lookupResult, _newZoneName, _newZoneIp, _zonesFile;

    public PersonalDNSServerPageViewModel(IAppSettings settings)
    {
        _settings = settings;
        UseLocalDispather = true;
        ZonesFile = Path.Combine(SettingsStore.DataFolder, "dns-zones.json");
        StartServerCommand = new SimpleCommand(_ => Start());
        StopServerCommand = new SimpleCommand(_ => Stop());
        RefreshCommand = new SimpleCommand(_ => Refresh());
        LookupCommand = new SimpleCommand(async _ => await LookupAsync());
        AddZoneCommand = new SimpleCommand(_ => AddZone());
        RemoveZoneCommand = new SimpleCommand(p =>
        {
            if (p is not DnsZone_Item item) return;
            Zones.Remove(item);
            SaveZones();
        });
    }

    public SimpleCommand StartServerCommand { get; }
    public SimpleCommand StopServerCommand { get; }
    public SimpleCommand RefreshCommand { get; }
    public SimpleCommand LookupCommand { get; }
    public SimpleCommand AddZoneCommand { get; }
    public SimpleCommand RemoveZoneCommand { get; }

    public ObservableCollection<DnsZone_Item> Zones { get; } = new();
    public ObservableCollection<DnsQueryLog_Item> QueryLog { get; } = new();

    public string LookupName { get => _lookupName; set => Set(ref _lookupName, value); }
    public string LookupResult { get => _lookupResult; set => Set(ref _lookupResult, value); }
    public string NewZoneName { get => _newZoneName; set => Set(ref _newZoneName, value); }
    public string NewZoneIp { get => _newZoneIp; set => Set(ref _newZoneIp, value); }

    public string ListenAddress
    {
        get => _settings.PersonalDNSServerAddress;
        set { _settings.PersonalDNSServerAddress = value; RaisePropertyChanged(); }
    }

    public string ListenPort
    {
        get => _settings.PersonalDNSServerPort;
        set { _settings.PersonalDNSServerPort = value; RaisePropertyChanged(); }
    }

    public bool IsRunning => _server != null;
    public bool StartButtonVisible => !IsRunning;
    public bool StopButtonVisible => IsRunning;
    public string ServerStatusText => IsRunning ? $"Running on {ListenAddress}:{ListenPort}" : "Stopped";
    public Brush ServerStatusColor => new SolidColorBrush(IsRunning ? Colors.SeaGreen : Colors.Gray);

    public string StatUptime => IsRunning ? $"Uptime {DateTime.UtcNow - _started:hh\\:mm\\:ss}" : "Uptime -";
    public string StatTotal => $"Total {_total}";
    public string StatLocal => $"Local {_local}";
    public string StatForwarded => $"Forwarded {_forwarded}";
    public string StatNxdomain => $"NXDOMAIN {_nxdomain}";

    /// <summary>Where the zones are kept; setting it loads them.</summary>
    public string ZonesFile
    {
        get => _zonesFile;
        set
        {
            _zonesFile = value;
            Zones.Clear();
            if (File.Exists(value))
                foreach (var zone in File.ReadAllText(value).FromJSONObject<List<DnsZone_Item>>() ?? new()) Zones.Add(zone);
        }
    }

    void SaveZones()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ZonesFile)!);
        File.WriteAllText(ZonesFile, Zones.ToList().ToJSONString(true, false));
    }

    void AddZone()
    {
        if (NewZoneName.IsEmptyItems() || !IPAddress.TryParse(NewZoneIp, out _))
        {
            LookupResult = "A zone needs a name and an IP address";
            return;
        }
        var name = NewZoneName.Trim().TrimEnd('.').ToLowerInvariant();
        Zones.Remove(Zones.FirstOrDefault(z => z.Name == name));
        Zones.Add(new DnsZone_Item { Name = name, Ip = NewZoneIp.Trim() });
        SaveZones();
        NewZoneName = NewZoneIp = string.Empty;
    }

    IEnumerable<IPAddress> Upstreams =>
        _settings.PersonalDNSServerUpstream.IsNotEmptyItems()
            ? _settings.PersonalDNSServerUpstream.Split(',', ';', ' ').Where(s => s.Length > 0).Select(IPAddress.Parse)
            : DnsClient.GetLocalConfiguredDnsServers();

    /// <summary>The answer to a question: from the local zones, else from upstream; Result tells which.</summary>
    public async Task<(List<DnsRecordBase> Answers, ReturnCode Code, string Result)> ResolveAsync(DnsQuestion question)
    {
        var name = question.Name.ToString().TrimEnd('.').ToLowerInvariant();
        var zone = Zones.ToList().FirstOrDefault(z => z.Name == name);
        if (zone != null && IPAddress.TryParse(zone.Ip, out var ip))
        {
            var answers = question.RecordType is RecordType.A or RecordType.Any && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                ? new List<DnsRecordBase> { new ARecord(question.Name, 60, ip) }
                : question.RecordType is RecordType.Aaaa or RecordType.Any && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6
                    ? new List<DnsRecordBase> { new AaaaRecord(question.Name, 60, ip) }
                    : new List<DnsRecordBase>();
            return (answers, ReturnCode.NoError, "Local");
        }
        try
        {
            var upstream = await new DnsClient(Upstreams.ToList(), 3000).ResolveAsync(question.Name, question.RecordType, question.RecordClass);
            if (upstream != null && upstream.ReturnCode == ReturnCode.NoError) return (upstream.AnswerRecords, ReturnCode.NoError, "Forwarded");
            return (new(), upstream?.ReturnCode ?? ReturnCode.ServerFailure, "NXDOMAIN");
        }
        catch (Exception e) when (e is System.Net.Sockets.SocketException or FormatException or OperationCanceledException)
        {
            return (new(), ReturnCode.ServerFailure, "NXDOMAIN");
        }
    }

    void Count(string client, DnsQuestion question, string result)
    {
        lock (_log)
        {
            _total++;
            if (result == "Local") _local++;
            else if (result == "Forwarded") _forwarded++;
            else _nxdomain++;
            _log.Insert(0, new DnsQueryLog_Item { Time = DateTime.UtcNow, Client = client, Name = question.Name.ToString().TrimEnd('.'), Type = question.RecordType.ToString().ToUpperInvariant(), Result = result });
            if (_log.Count > MaxLog) _log.RemoveAt(_log.Count - 1);
        }
        IOC.RunAtUI(Refresh);
    }

    /// <summary>Shows the latest log and counts.</summary>
    public void Refresh()
    {
        QueryLog.Clear();
        lock (_log) _log.ForEach(QueryLog.Add);
        foreach (var name in new[] { nameof(StatUptime), nameof(StatTotal), nameof(StatLocal), nameof(StatForwarded), nameof(StatNxdomain) })
            RaisePropertyChanged(name);
    }

    public async Task LookupAsync()
    {
        if (LookupName.IsEmptyItems()) return;
        DnsQuestion question;
        try
        {
            question = new DnsQuestion(DomainName.Parse(LookupName.Trim()), RecordType.A, RecordClass.INet);
        }
        catch (Exception e) when (e is ArgumentException or FormatException)
        {
            LookupResult = $"{LookupName}: {e.Message}";
            return;
        }
        var (answers, code, result) = await ResolveAsync(question);
        Count("lookup", question, result);
        LookupResult = answers.Count > 0 ? $"{result}: {string.Join(", ", answers.OfType<ARecord>().Select(a => a.Address))}" : $"{LookupName}: {code}";
    }

    public void Start()
    {
        if (_server != null) return;
        try
        {
            var endpoint = new IPEndPoint(IPAddress.Parse(ListenAddress), int.Parse(ListenPort));
            var server = new DnsServer(new UdpServerTransport(endpoint, 3000), new TcpServerTransport(endpoint, 3000, 30000));
            server.QueryReceived += async (sender, e) =>
            {
                if (e.Query is not DnsMessage query || query.Questions.Count == 0) return;
                var response = query.CreateResponseInstance();
                response.IsRecursionAllowed = true;
                foreach (var question in query.Questions)
                {
                    var (answers, code, result) = await ResolveAsync(question);
                    response.AnswerRecords.AddRange(answers);
                    response.ReturnCode = code;
                    Count((e.RemoteEndpoint as IPEndPoint)?.Address.ToString(), question, result);
                }
                e.Response = response;
            };
            server.Start();
            _server = server;
            _started = DateTime.UtcNow;
        }
        catch (Exception e) when (e is FormatException or OverflowException or ArgumentException or System.Net.Sockets.SocketException)
        {
            LookupResult = e.Message;
        }
        RaiseServerState();
    }

    public void Stop()
    {
        _server?.Stop();
        _server = null;
        RaiseServerState();
    }

    void RaiseServerState()
    {
        foreach (var name in new[] { nameof(IsRunning), nameof(StartButtonVisible), nameof(StopButtonVisible), nameof(ServerStatusText), nameof(ServerStatusColor), nameof(StatUptime) })
            RaisePropertyChanged(name);
    }
}
