using WhisperUI;

namespace Platform.Shared.Views;

/// <summary>A message of AssistantMaxChatPage.</summary>
public class AssistantMaxChatMessage(string role, string content) : AIChatMessage(role, content);
