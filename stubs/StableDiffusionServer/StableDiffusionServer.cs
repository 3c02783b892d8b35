// Stand-in for a Stable Diffusion / FaceFusion server (an AUTOMATIC1111-style web API with its face-swap route), which
// cannot be had here: a renderer is not rebuilt. It answers the routes the app calls with images computed from the
// request with Magick.NET: txt2img a gradient whose colours come from the prompt, img2img the image tinted by the
// prompt, extra-single-image the image resized (and sharpened when face restoration is asked), reactor/image the source
// face laid over the middle of the target. Start it on the address of the StableDiffusionServerUrl setting.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using ImageMagick;
using Newtonsoft.Json.Linq;

namespace StableDiffusionStandIn;

public sealed class StableDiffusionServer(string url) : WhisperUI.Stubs.LocalHttpServer(url)
{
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
            var request = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
            JObject answer = context.Request.Url.AbsolutePath switch
            {
                "/sdapi/v1/txt2img" => new JObject { ["images"] = new JArray(Enumerable.Range(0, (int?)request["batch_size"] ?? 1)
                    .Select(i => Text2Image((string)request["prompt"] + i, (int?)request["width"] ?? 512, (int?)request["height"] ?? 512))) },
                "/sdapi/v1/img2img" => new JObject { ["images"] = new JArray(Image2Image((string)request["init_images"][0], (string)request["prompt"],
                    (double?)request["denoising_strength"] ?? 0.75)) },
                "/sdapi/v1/extra-single-image" => new JObject { ["image"] = Extras((string)request["image"], (double?)request["upscaling_resize"] ?? 1,
                    ((double?)request["codeformer_visibility"] ?? 0) + ((double?)request["gfpgan_visibility"] ?? 0)) },
                "/reactor/image" => new JObject { ["image"] = SwapFace((string)request["source_image"], (string)request["target_image"]) },
                _ => null,
            };
            if (answer == null)
            {
                response.StatusCode = 404;
                return;
            }
            var bytes = Encoding.UTF8.GetBytes(answer.ToString());
            response.ContentType = "application/json";
            response.OutputStream.Write(bytes);
        }
        catch (Exception e)
        {
            response.StatusCode = 500;
            response.OutputStream.Write(Encoding.UTF8.GetBytes(new JObject { ["error"] = e.Message }.ToString()));
        }
    }

    static string Png(MagickImage image) => Convert.ToBase64String(image.ToByteArray(MagickFormat.Png));

    /// <summary>A colour taken from the text (the prompt), at a place of its hash.</summary>
    internal static string Colour(string text, int from) => "#" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text ?? "")), from, 3);

    /// <summary>A PNG (base64) of the size: a gradient between two colours of the prompt.</summary>
    internal static string Text2Image(string prompt, int width, int height)
    {
        using var image = new MagickImage($"gradient:{Colour(prompt, 0)}-{Colour(prompt, 3)}", new MagickReadSettings { Width = (uint)width, Height = (uint)height });
        return Png(image);
    }

    /// <summary>The image (base64) tinted by the prompt's colour, as strong as asked (0 to 1).</summary>
    internal static string Image2Image(string initImage, string prompt, double strength)
    {
        using var image = new MagickImage(Convert.FromBase64String(initImage));
        image.Colorize(new MagickColor(Colour(prompt, 0)), new Percentage(strength * 100));
        return Png(image);
    }

    static string Extras(string input, double resize, double restore)
    {
        using var image = new MagickImage(Convert.FromBase64String(input));
        image.FilterType = FilterType.Lanczos;
        image.Resize((uint)Math.Round(image.Width * resize), (uint)Math.Round(image.Height * resize));
        if (restore > 0)
        {
            image.Enhance();
            image.Sharpen();
        }
        return Png(image);
    }

    static string SwapFace(string source, string target)
    {
        using var face = new MagickImage(Convert.FromBase64String(source));
        using var image = new MagickImage(Convert.FromBase64String(target));
        var side = Math.Max(1, Math.Min(image.Width, image.Height) / 3);
        face.Resize(new MagickGeometry(side, side) { IgnoreAspectRatio = true });
        image.Composite(face, Gravity.Center, CompositeOperator.Over);
        return Png(image);
    }

}
