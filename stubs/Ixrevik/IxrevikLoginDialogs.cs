// Stand-ins for the Claude and Codex sign-in dialogs of the "ixrevik code" agent: sign-in services are not rebuilt,
// so each dialog only says that the sign-in is not available and leaves the profile signed out.
namespace WhisperUI;

public class IxrevikCodeClaudeLoginDialog : ContentDialog
{
    public IxrevikCodeClaudeLoginDialog()
    {
        Title = "Claude sign-in";
        Content = "Signing in to Claude is not available in this build. Use an API key with the OpenAI-compatible provider, or a local model.";
        CloseButtonText = "OK";
    }
}

public class IxrevikCodeCodexLoginDialog : ContentDialog
{
    public IxrevikCodeCodexLoginDialog()
    {
        Title = "Codex sign-in";
        Content = "Signing in to Codex is not available in this build. Use an API key with the OpenAI-compatible provider, or a local model.";
        CloseButtonText = "OK";
    }
}
