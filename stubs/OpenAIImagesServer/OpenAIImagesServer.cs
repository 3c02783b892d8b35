// Stand-in for an OpenAI-compatible image and video generation service (images/generations, images/edits, videos),
// which cannot be had here. It answers with media computed from the request: a generated image is a gradient of the
// asked size whose colours come from the prompt; an edit is the sent image tinted by the prompt (both drawn as the
// Stable Diffusion stand-in draws them); a video is a clip of the asked size and length (ffmpeg), of the prompt's
// colour or of the sent image, done at once. Start it on the address of the ImageGenerationServerUrl setting.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using StableDiffusionStandIn;
using Newtonsoft.Json.Linq;

namespace OpenAIImagesStandIn;

public sealed class OpenAIImagesServer(string url) : WhisperUI.Stubs.LocalHttpServer(url)
{
    readonly Dictionary<string, byte[]> _videos = new();

    protected override Task AnswerAsync(HttpListenerContext context)
    {
        Answer(context);
        return Task.CompletedTask;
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
                // Only prompt and size are read; n, quality and response_format are ignored. So
                // one base64 image always comes back, where the OpenAI API can return several
                // images or URLs.
                var request = JObject.Parse(Encoding.UTF8.GetString(body.ToArray()));
                var size = ((string)request["size"] ?? "1024x1024").Split('x').Select(int.Parse).ToArray();
                image = StableDiffusionServer.Text2Image((string)request["prompt"], size[0], size[1]);
            }
            else if (context.Request.Url.AbsolutePath.EndsWith("/images/edits"))
            {
                var parts = Multipart(body.ToArray(), context.Request.ContentType);
                // Any mask part and any later image parts are ignored, and the strength is fixed
                // at 0.4. The images/edits endpoint uses the mask.
                image = StableDiffusionServer.Image2Image(Convert.ToBase64String(parts.First(p => p.Name.StartsWith("image")).Data),
                    Encoding.UTF8.GetString(parts.First(p => p.Name == "prompt").Data), 0.4);
            }
            else if (context.Request.Url.AbsolutePath.Contains("/videos"))
            {
                Video(context, body.ToArray());
                return;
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
            // Every failure, including a missing ffmpeg or a malformed size, gives 400. The OpenAI
            // API answers server-side failures with 5xx codes.
            response.StatusCode = 400;
            response.OutputStream.Write(Encoding.UTF8.GetBytes(new JObject { ["error"] = new JObject { ["message"] = e.Message } }.ToString()));
        }
    }

    /// <summary>POST videos makes the clip; GET videos/{id} tells it is done; GET videos/{id}/content gives it.</summary>
    void Video(HttpListenerContext context, byte[] body)
    {
        var response = context.Response;
        var segments = context.Request.Url.AbsolutePath.Split("/videos")[1].Trim('/').Split('/');
        if (context.Request.HttpMethod == "POST")
        {
            var parts = Multipart(body, context.Request.ContentType).ToDictionary(p => p.Name, p => p.Data);
            string Text(string name) => parts.TryGetValue(name, out var data) ? Encoding.UTF8.GetString(data) : null;
            var size = (Text("size") ?? "1280x720").Split('x');
            var folder = Directory.CreateTempSubdirectory("video").FullName;
            var output = Path.Combine(folder, "video.mp4");
            string[] input = parts.TryGetValue("input_reference", out var picture)
                ? ["-loop", "1", "-i", Save(Path.Combine(folder, "input.png"), picture)]
                : ["-f", "lavfi", "-i", $"color=c=0x{StableDiffusionServer.Colour(Text("prompt"), 0)[1..]}:s={size[0]}x{size[1]}"];
            var info = new System.Diagnostics.ProcessStartInfo("ffmpeg") { RedirectStandardError = true };
            string[] arguments = ["-y", .. input, "-t", Text("seconds") ?? "4", "-r", "8", "-vf", $"scale={size[0]}:{size[1]}", "-pix_fmt", "yuv420p", output];
            foreach (var argument in arguments) info.ArgumentList.Add(argument);
            using (var ffmpeg = System.Diagnostics.Process.Start(info))
            {
                ffmpeg.StandardError.ReadToEnd();
                ffmpeg.WaitForExit();
            }
            var id = "video_" + Guid.NewGuid().ToString("N");
            lock (_videos) _videos[id] = File.ReadAllBytes(output);
            Directory.Delete(folder, true);
            // The clip is already finished but reported as queued. The next GET of the id reports
            // completed at 100, with no in-progress state between.
            Json(response, new JObject { ["id"] = id, ["object"] = "video", ["status"] = "queued", ["progress"] = 0 });
            return;
        }
        byte[] video;
        // Any method but POST takes this path, so a DELETE only answers with the status and keeps
        // the clip. The OpenAI video API deletes it.
        lock (_videos) _videos.TryGetValue(segments[0], out video);
        if (video == null) response.StatusCode = 404;
        else if (segments.Length > 1 && segments[1] == "content")
        {
            response.ContentType = "video/mp4";
            response.OutputStream.Write(video);
        }
        else Json(response, new JObject { ["id"] = segments[0], ["object"] = "video", ["status"] = "completed", ["progress"] = 100 });
    }

    static string Save(string path, byte[] data)
    {
        File.WriteAllBytes(path, data);
        return path;
    }

    static void Json(HttpListenerResponse response, JObject json)
    {
        response.ContentType = "application/json";
        response.OutputStream.Write(Encoding.UTF8.GetBytes(json.ToString()));
    }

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

}
