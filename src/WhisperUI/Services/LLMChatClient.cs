using System.ClientModel;
using System.Runtime.CompilerServices;
using OpenAI;
using OpenAI.Chat;

namespace WhisperUI;

/// <summary>One turn of a conversation: its role ("system", "user" or "assistant"), text and image files.</summary>
public record ChatTurn(string Role, string Text, IReadOnlyList<string> ImagePaths = null);

/// <summary>The suite's one chat client: every AI page asks the LLM through it.</summary>
public partial interface ILLMChatClient
{
    /// <summary>The reply, piece by piece as the server sends it.</summary>
    IAsyncEnumerable<string> StreamAsync(IReadOnlyList<ChatTurn> turns, CancellationToken cancellation = default);

    /// <summary>The whole reply.</summary>
    Task<string> AskAsync(IReadOnlyList<ChatTurn> turns, CancellationToken cancellation = default);
}

/// <summary>Talks to an OpenAI-compatible endpoint whose URL, key and model are settings; with
/// AppGlobalSettings.UseLlamaCppServer, to the llama.cpp server's URL.</summary>
public partial class LLMChatClient(IAppSettings settings) : ILLMChatClient
{
    ChatClient CreateClient()
    {
        var endpoint = AppGlobalSettings.UseLlamaCppServer ? settings.LlamaCppServerUrl : settings.LLMEndpoint;
        return new ChatClient(settings.LLMModel, new ApiKeyCredential(settings.LLMApiKey.IfEmptyUse("none")),
            new OpenAIClientOptions { Endpoint = new Uri(endpoint) });
    }

    /// <summary>The temperature of the conversation style chosen, if any.</summary>
    ChatCompletionOptions Options() => new() { Temperature = settings.LLMTemperature };

    public async IAsyncEnumerable<string> StreamAsync(IReadOnlyList<ChatTurn> turns, [EnumeratorCancellation] CancellationToken cancellation = default)
    {
        var updates = CreateClient().CompleteChatStreamingAsync(turns.Select(ToMessage), Options(), cancellation);
        await foreach (var update in updates)
            foreach (var part in update.ContentUpdate)
                if (part.Text.IsNotEmptyItems()) yield return part.Text;
    }

    public async Task<string> AskAsync(IReadOnlyList<ChatTurn> turns, CancellationToken cancellation = default)
    {
        ChatCompletion completion = await CreateClient().CompleteChatAsync(turns.Select(ToMessage), Options(), cancellation);
        return string.Concat(completion.Content.Select(c => c.Text));
    }

    /// <summary>The OpenAI message of a turn; a user turn with images becomes a vision message.</summary>
    public static ChatMessage ToMessage(ChatTurn turn)
    {
        switch (turn.Role)
        {
            case "system": return new SystemChatMessage(turn.Text);
            case "assistant": return new AssistantChatMessage(turn.Text);
        }
        var parts = new List<ChatMessageContentPart> { ChatMessageContentPart.CreateTextPart(turn.Text ?? "") };
        foreach (var path in turn.ImagePaths ?? [])
            parts.Add(ChatMessageContentPart.CreateImagePart(BinaryData.FromBytes(File.ReadAllBytes(path)), ImageMediaType(path)));
        return new UserChatMessage(parts);
    }

    static string ImageMediaType(string path) => Path.GetExtension(path).ToLowerInvariant() switch
    {
        ".png" => "image/png",
        ".gif" => "image/gif",
        ".webp" => "image/webp",
        ".bmp" => "image/bmp",
        _ => "image/jpeg",
    };
}

/// <summary>Pieces of LLM replies.</summary>
public static class LLMText
{
    /// <summary>The content of the reply's first ``` code block (without its language tag), else the whole reply.</summary>
    public static string ExtractCode(string reply)
    {
        var start = reply.IndexOf("```", StringComparison.Ordinal);
        if (start < 0) return reply.Trim();
        var body = reply.IndexOf('\n', start);
        var end = body < 0 ? -1 : reply.IndexOf("```", body, StringComparison.Ordinal);
        return body < 0 ? reply.Trim() : (end < 0 ? reply[(body + 1)..] : reply[(body + 1)..end]).Trim();
    }
}
