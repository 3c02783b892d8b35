/*
 * Wraps the image server's JSON web API behind one POST helper. Each public method builds a JSON
 * body with base64-encoded images and posts it to a fixed route under the configured server URL.
 * It then decodes the base64 image or images in the reply. Any failure status becomes an
 * HttpRequestException that carries the route, the status code and the reply body.
 */
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;

namespace WhisperUI;

public partial interface IAppSettings
{
    /// <summary>The Stable Diffusion / FaceFusion server (an AUTOMATIC1111-style web API).</summary>
    string StableDiffusionServerUrl { get; set; }
}

public partial class AppSettings
{
    public string StableDiffusionServerUrl
    {
        get => _store.Get(nameof(StableDiffusionServerUrl), "http://127.0.0.1:7860");
        set => _store.Set(nameof(StableDiffusionServerUrl), value);
    }
}

/// <summary>The Stable Diffusion server's web API: images from a prompt, face swap, face restoration and upscaling.
/// Images go and come as PNG bytes.</summary>
[Singleton]
public class StableDiffusionClient(IAppSettings appSettings)
{
    /// <summary>
    /// One client is shared by all instances; the 30-minute timeout allows for long generations,
    /// and a cancelled token ends a request sooner.
    /// </summary>
    static readonly HttpClient Http = new() { Timeout = TimeSpan.FromMinutes(30) };

    async Task<JObject> PostAsync(string route, JObject body, CancellationToken token)
    {
        using var response = await Http.PostAsync(appSettings.StableDiffusionServerUrl.TrimEnd('/') + route,
            new StringContent(body.ToString(), Encoding.UTF8, "application/json"), token);
        // The body is read before the status check so that the error message can include the
        // server's reply.
        var text = await response.Content.ReadAsStringAsync(token);
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException($"{route}: {(int)response.StatusCode} {text}");
        return JObject.Parse(text);
    }

    static string Base64(byte[] image) => Convert.ToBase64String(image);

    public async Task<List<byte[]>> Text2ImageAsync(string prompt, string negativePrompt, int width, int height, int count = 1, CancellationToken token = default)
    {
        // A null negative prompt is sent as an empty string, steps is fixed at 25, and batch_size
        // asks for count images.
        var answer = await PostAsync("/sdapi/v1/txt2img", new JObject
        {
            ["prompt"] = prompt, ["negative_prompt"] = negativePrompt ?? "", ["width"] = width, ["height"] = height, ["batch_size"] = count, ["steps"] = 25,
        }, token);
        // Each entry of "images" is a base64 string; a reply without that array throws here.
        return answer["images"].Select(i => Convert.FromBase64String((string)i)).ToList();
    }

    /// <summary>Images from the prompt, starting from the image.</summary>
    public async Task<List<byte[]>> Image2ImageAsync(byte[] image, string prompt, string negativePrompt, CancellationToken token = default)
    {
        // The starting image goes as a one-element init_images array, and denoising_strength is
        // fixed at 0.6.
        var answer = await PostAsync("/sdapi/v1/img2img", new JObject
        {
            ["init_images"] = new JArray(Base64(image)), ["prompt"] = prompt, ["negative_prompt"] = negativePrompt ?? "", ["denoising_strength"] = 0.6,
        }, token);
        return answer["images"].Select(i => Convert.FromBase64String((string)i)).ToList();
    }

    /// <summary>The target image with the face of the source image.</summary>
    public async Task<byte[]> SwapFaceAsync(byte[] source, byte[] target, CancellationToken token = default)
    {
        var answer = await PostAsync("/reactor/image", new JObject { ["source_image"] = Base64(source), ["target_image"] = Base64(target) }, token);
        return Convert.FromBase64String((string)answer["image"]);
    }

    /// <summary>The image enlarged by the factor, its faces restored when asked.</summary>
    public async Task<byte[]> ExtrasAsync(byte[] image, double upscale, bool restoreFaces, CancellationToken token = default)
    {
        // upscaling_resize is the scale factor, so 2 doubles width and height;
        // codeformer_visibility 1 turns face restoration fully on and 0 turns it off.
        var answer = await PostAsync("/sdapi/v1/extra-single-image", new JObject
        {
            ["image"] = Base64(image), ["upscaling_resize"] = upscale, ["codeformer_visibility"] = restoreFaces ? 1 : 0,
        }, token);
        return Convert.FromBase64String((string)answer["image"]);
    }
}
