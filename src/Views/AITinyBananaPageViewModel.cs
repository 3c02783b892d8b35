/*
 * Turns a prompt into an image, or edits the user's input image with the prompt, through
 * ImageGenerationClient, and stores the result in a new temp PNG. Prompt, input, output and
 * cancellation state live in ImagePromptViewModelBase.
 */
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>An image from a prompt, or the input image edited by the prompt, through the image generation service.</summary>
public class AITinyBananaPageViewModel : ImagePromptViewModelBase
{
    readonly ImageGenerationClient client;
    readonly ICustomEvent customEvent;

    public AITinyBananaPageViewModel(ImageGenerationClient client, ICustomEvent customEvent)
    {
        this.client = client;
        this.customEvent = customEvent;
        // A string command parameter takes precedence over PromptText.
        GenerateCommand = new SimpleCommand(async p => await GenerateAsync(p as string ?? PromptText));
        // Reset cancels any running request and clears the images, prompt and status.
        ResetCommand = new SimpleCommand(_ => { _cts?.Cancel(); InputImagePath = GeneratedImagePath = null; PromptText = StatusText = ""; });
    }

    public SimpleCommand GenerateCommand { get; }
    public SimpleCommand ResetCommand { get; }

    /// <summary>Generates from the prompt (editing the input image, when there is one) into a temp PNG.</summary>
    public async Task GenerateAsync(string prompt)
    {
        // A second request while busy, or an empty prompt, is ignored.
        if (IsBusy || prompt.IsEmptyItems()) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("AITinyBananaPageViewModel_Generate");
        _cts = new CancellationTokenSource();
        RelativeProgress?.Start();
        StatusText = HasInputImage ? "Editing..." : "Generating...";
        try
        {
            // With an input image, the prompt edits it. Otherwise a new 1024x1024 image is
            // generated.
            var image = HasInputImage
                ? await client.EditAsync(await File.ReadAllBytesAsync(InputImagePath), prompt, _cts.Token)
                : await client.GenerateAsync(prompt, "1024x1024", _cts.Token);
            // Each run writes to a new temp file, so earlier results are not overwritten.
            var path = "png".GetTmpFileWithExtension();
            await File.WriteAllBytesAsync(path, image);
            GeneratedImagePath = path;
            StatusText = "";
        }
        catch (Exception e)
        {
            StatusText = e is OperationCanceledException ? "Cancelled" : e.Message;
        }
        finally
        {
            RelativeProgress?.Stop();
        }
    }
}
