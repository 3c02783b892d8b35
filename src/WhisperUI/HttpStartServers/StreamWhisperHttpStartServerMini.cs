using System.Net;
using System.Net.Sockets;
using CLIWrap.Common.WhisperNet.Whisper.net;
using Newtonsoft.Json.Linq;

namespace WhisperUI.HttpStartServers;

/// <summary>Transcribes sound as it arrives: a line is finished when a pause follows it; the line still being spoken is the live line.</summary>
public class StreamTranscriber
{
    static readonly int Pause = WhisperEngine.SampleRate / 2;
    readonly List<short> _buffer = new();

    public string Language { get; set; } = "auto";

    /// <summary>Adds 16 kHz mono 16-bit samples; returns the lines finished by them and the live line (null when silent).</summary>
    public (List<string> Lines, string Live) Feed(ReadOnlySpan<short> samples)
    {
        lock (_buffer)
        {
            _buffer.AddRange(samples.ToArray());
            var segments = WhisperEngine.Transcribe(_buffer.ToArray(), Language, false);
            var done = segments.Where(s => s.End.TotalSeconds * WhisperEngine.SampleRate <= _buffer.Count - Pause).ToList();
            if (done.Count > 0) _buffer.RemoveRange(0, Math.Min(_buffer.Count, (int)(done[^1].End.TotalSeconds * WhisperEngine.SampleRate)));
            return (done.Select(s => s.Text).ToList(), segments.Skip(done.Count).LastOrDefault()?.Text);
        }
    }

    public void Reset()
    {
        lock (_buffer) _buffer.Clear();
    }
}

/// <summary>The local streaming-Whisper server, on 127.0.0.1: a client POSTs 16 kHz mono 16-bit PCM to /stream as it
/// records and gets {"lines":[...],"live":...} back; POST /reset starts over. Finished lines and the live line are also
/// raised as events (LiveDictationPage shows them).</summary>
public class StreamWhisperHttpStartServerMini
{
    public static StreamWhisperHttpStartServerMini Instance { get; private set; }

    readonly HttpListener _listener = new();
    readonly StreamTranscriber _transcriber = new();

    public event EventHandler<IEnumerable<string>> LinesReceived;

    public event EventHandler<string> LiveLineReceived;

    /// <summary>http://127.0.0.1:port/</summary>
    public string Url { get; }

    StreamWhisperHttpStartServerMini(int port)
    {
        Url = $"http://127.0.0.1:{port}/";
        _listener.Prefixes.Add(Url);
    }

    /// <summary>Starts the one server (once) on the port, or a free one for 0.</summary>
    public static StreamWhisperHttpStartServerMini StartGlobal(int port)
    {
        if (Instance != null) return Instance;
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        var server = new StreamWhisperHttpStartServerMini(port);
        server._listener.Start();
        _ = Task.Run(server.ServeAsync);
        return Instance = server;
    }

    async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Handle(context));
        }
    }

    void Handle(HttpListenerContext context)
    {
        using var response = context.Response;
        response.KeepAlive = false; // one request a connection: HttpListener off Windows at times drops a reused one
        var path = context.Request.Url.AbsolutePath;
        if (context.Request.HttpMethod != "POST" || path is not ("/stream" or "/reset"))
        {
            response.StatusCode = 404;
            return;
        }
        var reply = new JObject();
        if (path == "/reset")
        {
            _transcriber.Reset();
        }
        else
        {
            using var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            var (lines, live) = _transcriber.Feed(System.Runtime.InteropServices.MemoryMarshal.Cast<byte, short>(body.ToArray().AsSpan(0, (int)body.Length & ~1)));
            if (lines.Count > 0) LinesReceived?.Invoke(this, lines);
            if (live != null) LiveLineReceived?.Invoke(this, live);
            reply["lines"] = new JArray(lines);
            reply["live"] = live;
        }
        var bytes = System.Text.Encoding.UTF8.GetBytes(reply.ToString());
        response.ContentType = "application/json";
        response.OutputStream.Write(bytes);
    }
}
