using System.Net;
using System.Net.Sockets;
using System.Text;

namespace WhisperUI;

/// <summary>The debug TCP server on 127.0.0.1 (port: IAppSettings.DebugTcpPort): each line a client sends is raised as
/// OnMessageReceived; BroadcastEvent sends a line to every connected client.</summary>
public class DebugTcpServer
{
    public static DebugTcpServer Instance { get; private set; }

    static Action<string> _onMessageReceived;
    readonly TcpListener _listener;
    readonly List<StreamWriter> _clients = new();

    /// <summary>A line from a client. The same handler added twice is called once.</summary>
    public static event Action<string> OnMessageReceived
    {
        add { if (_onMessageReceived?.GetInvocationList().Contains(value) != true) _onMessageReceived += value; }
        remove { _onMessageReceived -= value; }
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    DebugTcpServer(int port)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
    }

    /// <summary>Starts the one server (once).</summary>
    public static void StartGlobal()
    {
        if (Instance != null) return;
        var server = new DebugTcpServer(IOC.Container.GetInstance<IAppSettings>().DebugTcpPort);
        server._listener.Start();
        Instance = server;
        _ = Task.Run(server.AcceptAsync);
    }

    async Task AcceptAsync()
    {
        while (true)
        {
            var client = await _listener.AcceptTcpClientAsync();
            _ = Task.Run(() => ServeAsync(client));
        }
    }

    async Task ServeAsync(TcpClient client)
    {
        using var _ = client;
        var stream = client.GetStream();
        var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        lock (_clients) _clients.Add(writer);
        try
        {
            using var reader = new StreamReader(stream, Encoding.UTF8);
            while (await reader.ReadLineAsync() is { } line)
                if (line.Length > 0) _onMessageReceived?.Invoke(line);
        }
        catch (IOException)
        {
        }
        finally
        {
            lock (_clients) _clients.Remove(writer);
        }
    }

    /// <summary>Sends the line to every connected client.</summary>
    public void BroadcastEvent(string line)
    {
        lock (_clients)
            foreach (var client in _clients)
            {
                try { client.WriteLine(line); }
                catch (IOException) { }
            }
    }
}
