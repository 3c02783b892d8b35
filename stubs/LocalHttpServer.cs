// Shared by the stand-in servers of stubs/ (outside services that cannot be had here): an HttpListener on an address
// of this machine that hands each request to the server's answer, one request a connection (HttpListener's
// keep-alive here at times drops a reused connection mid-request).
using System.Net;
using System.Net.Sockets;

namespace WhisperUI.Stubs;

public abstract class LocalHttpServer : IDisposable
{
    readonly HttpListener _listener = new();

    /// <summary>Listens on the address, e.g. "http://127.0.0.1:7860/".</summary>
    protected LocalHttpServer(string url)
    {
        _listener.Prefixes.Add(url.TrimEnd('/') + "/");
        _listener.Start();
        _ = Task.Run(LoopAsync);
    }

    /// <summary>An address on a port of this machine that is free now.</summary>
    protected static string FreeUrl()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return $"http://localhost:{port}/";
    }

    protected abstract Task AnswerAsync(HttpListenerContext context);

    async Task LoopAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            context.Response.KeepAlive = false;
            _ = Task.Run(async () =>
            {
                try { await AnswerAsync(context); }
                catch (Exception) { context.Response.Abort(); }
            });
        }
    }

    public void Dispose() => _listener.Close();
}
