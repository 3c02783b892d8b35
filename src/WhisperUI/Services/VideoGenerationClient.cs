/*
 * Generates a video in three stages against the image-generation server's URL and API key. A
 * multipart POST creates the job, GET requests poll its status while it is queued or in_progress,
 * and a final GET downloads the content bytes. Every request passes through SendAsync, which turns
 * any non-success status into an HttpRequestException with the path, status and body.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;

namespace WhisperUI;

public partial interface IAppSettings
{
    string VideoGenerationModel { get; set; }
}

public partial class AppSettings
{
    public string VideoGenerationModel { get => _store.Get(nameof(VideoGenerationModel), "sora-2"); set => _store.Set(nameof(VideoGenerationModel), value); }
}

/// <summary>A video from a prompt (and a first image) through the OpenAI videos API of the image generation service:
/// create the job, wait until it is done, download the MP4.</summary>
[Singleton]
public class VideoGenerationClient(IAppSettings appSettings)
{
    static readonly HttpClient Http = new() { Timeout = TimeSpan.FromMinutes(10) };

    HttpRequestMessage Request(HttpMethod method, string route)
    {
        var request = new HttpRequestMessage(method, appSettings.ImageGenerationServerUrl.TrimEnd('/') + route);
        // An empty API key is sent as the bearer token "none", so an Authorization header is
        // always present.
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", appSettings.ImageGenerationApiKey.IfEmptyUse("none"));
        return request;
    }

    async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
    {
        var response = await Http.SendAsync(request, token);
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException($"{request.RequestUri.AbsolutePath}: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync(token)}");
        return response;
    }

    public async Task<byte[]> GenerateAsync(string prompt, byte[] image, string size, int seconds, Action<double> progress, CancellationToken token)
    {
        var form = new MultipartFormDataContent
        {
            { new StringContent(appSettings.VideoGenerationModel), "model" },
            { new StringContent(prompt), "prompt" },
            { new StringContent(size), "size" },
            { new StringContent(seconds.ToString()), "seconds" },
        };
        // The optional first image is attached as a PNG file part named input_reference.
        if (image != null) form.Add(new ByteArrayContent(image) { Headers = { ContentType = new MediaTypeHeaderValue("image/png") } }, "input_reference", "input.png");
        var create = Request(HttpMethod.Post, "/videos");
        create.Content = form;
        var job = JObject.Parse(await (await SendAsync(create, token)).Content.ReadAsStringAsync(token));
        var id = (string)job["id"];
        // Before each wait, the job's progress field is reported, or 0 when it is absent. The wait
        // is 0.2 s while queued and 2 s while in progress, and the token cancels both the delays
        // and the requests.
        while ((string)job["status"] is "queued" or "in_progress")
        {
            progress?.Invoke((double?)job["progress"] ?? 0);
            await Task.Delay(TimeSpan.FromSeconds(job["status"].ToString() == "queued" ? 0.2 : 2), token);
            job = JObject.Parse(await (await SendAsync(Request(HttpMethod.Get, $"/videos/{id}"), token)).Content.ReadAsStringAsync(token));
        }
        // Any final status other than completed throws, using the server's error message when it
        // gives one.
        if ((string)job["status"] != "completed") throw new InvalidOperationException((string)job["error"]?["message"] ?? $"The video {id} failed");
        return await (await SendAsync(Request(HttpMethod.Get, $"/videos/{id}/content"), token)).Content.ReadAsByteArrayAsync(token);
    }
}
