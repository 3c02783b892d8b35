using System.ClientModel;
using System.Net.Http;
using OpenAI;
using OpenAI.Images;

namespace WhisperUI;

public partial interface IAppSettings
{
    /// <summary>The OpenAI-compatible image generation service.</summary>
    string ImageGenerationServerUrl { get; set; }

    string ImageGenerationApiKey { get; set; }

    string ImageGenerationModel { get; set; }
}

public partial class AppSettings
{
    public string ImageGenerationServerUrl { get => _store.Get(nameof(ImageGenerationServerUrl), "https://api.openai.com/v1"); set => _store.Set(nameof(ImageGenerationServerUrl), value); }

    public string ImageGenerationApiKey { get => _store.Get<string>(nameof(ImageGenerationApiKey)); set => _store.Set(nameof(ImageGenerationApiKey), value); }

    public string ImageGenerationModel { get => _store.Get(nameof(ImageGenerationModel), "gpt-image-1"); set => _store.Set(nameof(ImageGenerationModel), value); }
}

/// <summary>Images generated from a prompt, or an image edited by a prompt, through the OpenAI images API; PNG bytes.</summary>
[Singleton]
public class ImageGenerationClient(IAppSettings appSettings)
{
    static readonly HttpClient Http = new();

    ImageClient Client => new(appSettings.ImageGenerationModel, new ApiKeyCredential(appSettings.ImageGenerationApiKey.IfEmptyUse("none")),
        new OpenAIClientOptions { Endpoint = new Uri(appSettings.ImageGenerationServerUrl), NetworkTimeout = TimeSpan.FromMinutes(10) });

    static async Task<byte[]> BytesAsync(GeneratedImage image, CancellationToken token) =>
        image.ImageBytes?.ToArray() ?? await Http.GetByteArrayAsync(image.ImageUri, token);

    /// <summary>An image of the size ("1024x1024", "1536x1024", "1024x1536") from the prompt, at a quality ("low",
    /// "medium", "high"; null: the service's choice).</summary>
    public async Task<byte[]> GenerateAsync(string prompt, string size, CancellationToken token = default, string quality = null)
    {
        var dimensions = size.Split('x').Select(int.Parse).ToArray();
        var options = new ImageGenerationOptions { Size = new GeneratedImageSize(dimensions[0], dimensions[1]) };
        if (quality != null) options.Quality = new GeneratedImageQuality(quality);
        var result = await Client.GenerateImageAsync(prompt, options, token);
        return await BytesAsync(result.Value, token);
    }

    /// <summary>The image changed as the prompt says.</summary>
    public async Task<byte[]> EditAsync(byte[] image, string prompt, CancellationToken token = default)
    {
        using var stream = new MemoryStream(image);
        var result = await Client.GenerateImageEditAsync(stream, "image.png", prompt, new ImageEditOptions(), token);
        return await BytesAsync(result.Value, token);
    }
}
