using System.ClientModel;
using OpenAI;
using OpenAI.Chat;

namespace WhisperUI;

// Partial pieces (brief rule 2) of the chat area's chat client (ILLMChatClient, LLMChatClient, ChatTurn), with only
// what the images area's ffmpeg assistants call: the whole reply to a conversation.

/// <summary>One turn of a conversation: its role ("system", "user" or "assistant"), text and image files.</summary>
public record ChatTurn(string Role, string Text, IReadOnlyList<string> ImagePaths = null);

/// <summary>The suite's one chat client: every AI page asks the LLM through it.</summary>
public partial interface ILLMChatClient
{
    /// <summary>The whole reply.</summary>
    Task<string> AskAsync(IReadOnlyList<ChatTurn> turns, CancellationToken cancellation = default);
}

/// <summary>Talks to an OpenAI-compatible endpoint whose URL, key and model are settings; with
/// AppGlobalSettings.UseLlamaCppServer, to the llama.cpp server's URL.</summary>
public partial class LLMChatClient(IAppSettings settings) : ILLMChatClient
{
    public async Task<string> AskAsync(IReadOnlyList<ChatTurn> turns, CancellationToken cancellation = default)
    {
        var endpoint = AppGlobalSettings.UseLlamaCppServer ? settings.LlamaCppServerUrl : settings.LLMEndpoint;
        var client = new ChatClient(settings.LLMModel, new ApiKeyCredential(settings.LLMApiKey.IfEmptyUse("none")),
            new OpenAIClientOptions { Endpoint = new Uri(endpoint) });
        ChatCompletion completion = await client.CompleteChatAsync(turns.Select(t => t.Role switch
        {
            "system" => (ChatMessage)new SystemChatMessage(t.Text),
            "assistant" => new AssistantChatMessage(t.Text),
            _ => new UserChatMessage(t.Text),
        }), cancellationToken: cancellation);
        return string.Concat(completion.Content.Select(c => c.Text));
    }
}
