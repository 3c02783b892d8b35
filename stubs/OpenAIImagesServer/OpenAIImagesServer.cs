// Stand-in for an OpenAI-compatible image generation service (images/generations and images/edits), which cannot be
// had here. It answers with images computed from the request with Magick.NET: a generation is a gradient of the asked
// size whose colours come from the prompt; an edit is the sent image tinted by the prompt. Start it on the address of
// the ImageGenerationServerUrl setting.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using ImageMagick;
using Newtonsoft.Json.Linq;

namespace OpenAIImagesStandIn;

public sealed class OpenAIImagesServer : IDisposable
{
    readonly HttpListener _listener = new();

    /// <summary>Listens on the address, e.g. "http://127.0.0.1:8080/v1/".</summary>
    public OpenAIImagesServer(string url)
    {
        _listener.Prefixes.Add(url.TrimEnd('/') + "/");
        _listener.Start();
        _ = Task.Run(LoopAsync);
    }

    async Task LoopAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Answer(context));
        }
    }

    void Answer(HttpListenerContext context)
    {
        using var response = context.Response;
        try
        {
            using var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            string image;
            if (context.Request.Url.AbsolutePath.EndsWith("/images/generations"))
            {
                var request = JObject.Parse(Encoding.UTF8.GetString(body.ToArray()));
                var size = ((string)request["size"] ?? "1024x1024").Split('x').Select(uint.Parse).ToArray();
                using var generated = new MagickImage($"gradient:{Colour((string)request["prompt"], 0)}-{Colour((string)request["prompt"], 3)}",
                    new MagickReadSettings { Width = size[0], Height = size[1] });
                image = Convert.ToBase64String(generated.ToByteArray(MagickFormat.Png));
            }
            else if (context.Request.Url.AbsolutePath.EndsWith("/images/edits"))
            {
                var parts = Multipart(body.ToArray(), context.Request.ContentType);
                using var edited = new MagickImage(parts.First(p => p.Name.StartsWith("image")).Data);
                edited.Colorize(new MagickColor(Colour(Encoding.UTF8.GetString(parts.First(p => p.Name == "prompt").Data), 0)), new Percentage(40));
                image = Convert.ToBase64String(edited.ToByteArray(MagickFormat.Png));
            }
            else
            {
                response.StatusCode = 404;
                return;
            }
            var answer = new JObject { ["created"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["data"] = new JArray(new JObject { ["b64_json"] = image }) };
            response.ContentType = "application/json";
            response.OutputStream.Write(Encoding.UTF8.GetBytes(answer.ToString()));
        }
        catch (Exception e)
        {
            response.StatusCode = 400;
            response.OutputStream.Write(Encoding.UTF8.GetBytes(new JObject { ["error"] = new JObject { ["message"] = e.Message } }.ToString()));
        }
    }

    static string Colour(string text, int from) => "#" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text ?? "")), from, 3);

    /// <summary>The parts of a multipart/form-data body: their names and bytes.</summary>
    static List<(string Name, byte[] Data)> Multipart(byte[] body, string contentType)
    {
        var boundary = Encoding.ASCII.GetBytes("--" + Regex.Match(contentType, "boundary=\"?([^\";]+)").Groups[1].Value);
        var parts = new List<(string, byte[])>();
        var span = body.AsSpan();
        var start = span.IndexOf(boundary) + boundary.Length;
        while (start >= boundary.Length)
        {
            var next = span[start..].IndexOf(boundary);
            if (next < 0) break;
            var part = span.Slice(start, next);
            var headerEnd = part.IndexOf("\r\n\r\n"u8);
            if (headerEnd > 0)
            {
                var headers = Encoding.UTF8.GetString(part[..headerEnd]);
                var name = Regex.Match(headers, "name=\"?([^\";\r\n]+)").Groups[1].Value;
                parts.Add((name, part[(headerEnd + 4)..^2].ToArray()));
            }
            start += next + boundary.Length;
        }
        return parts;
    }

    public void Dispose() => _listener.Close();
}
