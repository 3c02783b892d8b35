using Microsoft.UI.Xaml.Media;
using Windows.UI;

namespace WhisperUI;

/// <summary>A message of the AI tools' chats: the user's question, the AI's answer, or a note from the tool
/// (an error, a command's output). Shown with its icon, header and time.</summary>
public class AIChatMessage
{
    public AIChatMessage() { }

    public AIChatMessage(string role, string content)
    {
        Role = role;
        Content = content;
        Timestamp = DateTime.Now.ToString("t");
    }

    /// <summary>"user", "assistant" or "tool".</summary>
    public string Role { get; set; }

    public string Content { get; set; }

    public string Timestamp { get; set; }

    public bool IsUserMessage => Role == "user";

    public string Header => Extension.Translate(Role switch { "user" => "Chat_Header_User", "assistant" => "Chat_Header_AI", _ => "Chat_Header_Tool" });

    /// <summary>A Segoe Fluent Icons glyph: person, robot or info.</summary>
    public string Icon => Role switch { "user" => "\uE77B", "assistant" => "\uE99A", _ => "\uE946" };

    public Brush IconColor => new SolidColorBrush(Role switch
    {
        "user" => Color.FromArgb(255, 0, 120, 212),
        "assistant" => Color.FromArgb(255, 16, 124, 16),
        _ => Color.FromArgb(255, 202, 80, 16),
    });

    public Brush ContentColor => Role == "tool"
        ? new SolidColorBrush(Color.FromArgb(255, 128, 128, 128))
        : (Brush)Application.Current.Resources["TextFillColorPrimaryBrush"];

    /// <summary>A tool's output (a command's) is shown in a fixed-width font.</summary>
    public FontFamily FontFamily => new(Role == "tool" ? "Cascadia Mono, Consolas" : "Segoe UI Variable, Segoe UI");

    public double FontSize => Role == "tool" ? 13 : 14;
}
