/*
 * A minimal HTTP/1.1 server: a background loop accepts TCP connections and serves each on its own
 * task, reading the request head byte by byte up to the blank line, then a body of Content-Length
 * bytes, passing the parsed request to the single handler and writing its response with
 * "Connection: close". A response carries either a byte array or a stream, and the stream is
 * disposed once written. Start must be called after construction, and Dispose cancels the shared
 * token that ends the accept loop and pending reads and writes.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace WhisperUI;

/// <summary>An HTTP request as the app's servers see it.</summary>
public class MiniHttpRequest
{
    public string Method { get; init; }
    /// <summary>
    /// Percent-decoded and without the query, e.g. "/a%20b?x=1" gives Path "/a b" and Query "x=1";
    /// Query stays raw and is empty when there is no '?'.
    /// </summary>
    public string Path { get; init; }
    public string Query { get; init; }
    /// <summary>
    /// Names compare case-insensitively; when a header repeats, only its first value is kept.
    /// </summary>
    public Dictionary<string, string> Headers { get; init; }
    public string Body { get; init; }
    /// <summary>
    /// Null when the remote endpoint is not an IP endpoint.
    /// </summary>
    public string RemoteAddress { get; init; }
}

/// <summary>An answer: a status, a content type and a body (text, bytes or a file's stream).</summary>
public class MiniHttpResponse
{
    public int Status { get; init; } = 200;
    public string ContentType { get; init; } = "text/html; charset=utf-8";
    public byte[] Body { get; init; } = Array.Empty<byte>();
    /// <summary>
    /// When set, it is used instead of Body; its Length becomes Content-Length, so it must be
    /// seekable, and WriteAsync disposes it.
    /// </summary>
    public Stream Stream { get; init; }

    public static MiniHttpResponse Text(string text, string contentType = "text/html; charset=utf-8", int status = 200) =>
        new() { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };

    public static MiniHttpResponse NotFound() => Text("<h1>404 Not Found</h1>", status: 404);

    static readonly Dictionary<string, string> Types = new(StringComparer.OrdinalIgnoreCase)
    {
        [".html"] = "text/html; charset=utf-8", [".htm"] = "text/html; charset=utf-8", [".css"] = "text/css; charset=utf-8",
        [".js"] = "text/javascript; charset=utf-8", [".json"] = "application/json", [".txt"] = "text/plain; charset=utf-8",
        [".svg"] = "image/svg+xml", [".png"] = "image/png", [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".gif"] = "image/gif",
        [".webp"] = "image/webp", [".ico"] = "image/x-icon", [".mp4"] = "video/mp4", [".mp3"] = "audio/mpeg", [".pdf"] = "application/pdf",
    };

    /// <summary>
    /// The extension lookup ignores case, and unknown extensions get "application/octet-stream";
    /// the opened file stream belongs to the response.
    /// </summary>
    public static MiniHttpResponse File(string path) =>
        new() { ContentType = Types.GetValueOrDefault(System.IO.Path.GetExtension(path), "application/octet-stream"), Stream = System.IO.File.OpenRead(path) };
}

/// <summary>A small HTTP/1.1 server on a TcpListener (one request a connection): the app's web server and folder
/// shares run on it, at the address and port their settings name.</summary>
public sealed class MiniHttpServer : IDisposable
{
    readonly TcpListener _listener;
    readonly Func<MiniHttpRequest, Task<MiniHttpResponse>> _handler;
    readonly CancellationTokenSource _stop = new();

    public MiniHttpServer(IPAddress address, int port, Func<MiniHttpRequest, Task<MiniHttpResponse>> handler)
    {
        _listener = new TcpListener(address, port);
        _handler = handler;
    }

    /// <summary>
    /// After Start, this is the port the system picked when 0 was passed.
    /// </summary>
    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public void Start()
    {
        _listener.Start();
        // The accept loop is not awaited, so Start returns at once.
        _ = AcceptAsync();
    }

    public void Dispose()
    {
        _stop.Cancel();
        _listener.Stop();
    }

    async Task AcceptAsync()
    {
        try
        {
            // Each connection is served without awaiting, so a slow client does not hold up
            // further accepts.
            while (!_stop.IsCancellationRequested)
                _ = ServeAsync(await _listener.AcceptTcpClientAsync(_stop.Token));
        }
        catch (Exception e) when (e is SocketException or ObjectDisposedException or OperationCanceledException) { }
    }

    async Task ServeAsync(TcpClient client)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(_stop.Token);
                // The 30-second limit covers only reading the request; the handler and the write
                // use _stop alone.
                timeout.CancelAfter(TimeSpan.FromSeconds(30));
                var request = await ReadAsync(stream, client, timeout.Token);
                // Null means the client closed early, the head passed 64 KiB, or the request line
                // was malformed; the connection closes with no reply.
                if (request == null) return;
                MiniHttpResponse response;
                try { response = await _handler(request); }
                catch (Exception e) { response = MiniHttpResponse.Text(WebUtility.HtmlEncode(e.Message), "text/plain; charset=utf-8", 500); }
                await WriteAsync(stream, request, response, _stop.Token);
            }
            catch (Exception e) when (e is IOException or SocketException or OperationCanceledException or ObjectDisposedException) { }
        }
    }

    static async Task<MiniHttpRequest> ReadAsync(NetworkStream stream, TcpClient client, CancellationToken token)
    {
        var head = new List<byte>();
        var buffer = new byte[1];
        // Reading one byte at a time keeps the stream positioned exactly after the CRLFCRLF, so no
        // body bytes are consumed here.
        while (!(head.Count >= 4 && head[^4] == '\r' && head[^3] == '\n' && head[^2] == '\r' && head[^1] == '\n'))
        {
            if (await stream.ReadAsync(buffer, token) == 0 || head.Count > 64 * 1024) return null;
            head.Add(buffer[0]);
        }
        var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
        var parts = lines[0].Split(' ');
        // A request line needs method, target and version, as in "GET /a HTTP/1.1".
        if (parts.Length < 3) return null;
        var headers = lines.Skip(1).Where(l => l.Contains(':'))
            .GroupBy(l => l[..l.IndexOf(':')].Trim(), StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First()[(g.First().IndexOf(':') + 1)..].Trim(), StringComparer.OrdinalIgnoreCase);
        var body = Array.Empty<byte>();
        if (headers.TryGetValue("Content-Length", out var length) && int.TryParse(length, out var count) && count > 0)
        {
            // The read is capped at 16 << 20 = 16,777,216 bytes; a client closing before that
            // makes ReadExactlyAsync throw EndOfStreamException, an IOException that ServeAsync
            // swallows.
            body = new byte[Math.Min(count, 16 << 20)];
            await stream.ReadExactlyAsync(body, token);
        }
        var target = parts[1];
        var q = target.IndexOf('?');
        return new MiniHttpRequest
        {
            Method = parts[0].ToUpperInvariant(),
            Path = Uri.UnescapeDataString(q < 0 ? target : target[..q]),
            Query = q < 0 ? "" : target[(q + 1)..],
            Headers = headers,
            Body = Encoding.UTF8.GetString(body),
            RemoteAddress = (client.Client.RemoteEndPoint as IPEndPoint)?.Address.ToString(),
        };
    }

    static async Task WriteAsync(NetworkStream stream, MiniHttpRequest request, MiniHttpResponse response, CancellationToken token)
    {
        using var body = response.Stream;
        var length = body?.Length ?? response.Body.Length;
        // Other statuses still go out with their code, only with the reason "Error".
        var reason = response.Status switch { 200 => "OK", 404 => "Not Found", 403 => "Forbidden", 405 => "Method Not Allowed", _ => "Error" };
        var head = $"HTTP/1.1 {response.Status} {reason}\r\nContent-Type: {response.ContentType}\r\nContent-Length: {length}\r\nConnection: close\r\n\r\n";
        await stream.WriteAsync(Encoding.ASCII.GetBytes(head), token);
        // A HEAD reply keeps the real Content-Length but sends no body; the stream is still
        // disposed by the using.
        if (request.Method == "HEAD") return;
        if (body != null) await body.CopyToAsync(stream, token);
        else await stream.WriteAsync(response.Body, token);
    }
}
