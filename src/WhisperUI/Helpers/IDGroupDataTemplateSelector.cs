/*
 * Picks the XAML data template for an item: fixed string tokens map to control templates,
 * MessageItem objects get the chat bubble, TTSMessageBlock objects get the TTS bubble, and
 * everything else goes to the base selector. Templates come from the public properties, so any
 * left unassigned yields null.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI;

public class IDGroupDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate LogoDataTemplate { get; set; }
    public DataTemplate PlaylistDataTemplate { get; set; }
    public DataTemplate PromotePlaylistsDataTemplate { get; set; }
    public DataTemplate GridViewDataTemplate { get; set; }
    public DataTemplate ContinueDataTemplate { get; set; }

    public DataTemplate BoxDataTemplate { get; set; }
    public DataTemplate ChatBubble { get; set; }
    public DataTemplate TTSBubble { get; set; }

    public DataTemplate SpotlightDataTemplate { get; set; }
    public DataTemplate GenreDataTemplate { get; set; }
    public DataTemplate MovieNowPlaying { get; set; }
    public DataTemplate DLItemTemplate { get; set; }
    public DataTemplate VarControlTemplate { get; set; }
    public DataTemplate PreviewLabelControl { get; set; }
    public DataTemplate ConversationStyleControl { get; set; }
    public DataTemplate NoModelLoadedControl { get; set; }

    /// <summary>
    /// Checks run in a fixed order: string tokens, then MessageItem, then TTSMessageBlock. The
    /// first match wins.
    /// </summary>
    protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
    {
        // String comparisons are exact and case-sensitive, so "varcontrol" matches nothing and
        // falls through to the base call.
        if(item is string)
        {
            if ((string)item == "VarControl")
                return VarControlTemplate;
            if ((string)item == "PreviewLabelControl")
                return PreviewLabelControl;
            if ((string)item == "NoModelLoadedControl")
                return NoModelLoadedControl;
            if ((string)item == "ConversationStyleControl")
                return ConversationStyleControl;
            // The token "LogoControl" differs from its property name, LogoDataTemplate.
            if ((string)item == "LogoControl")
                return LogoDataTemplate;
        }
        if (item is MessageItem mi)
        {
            return ChatBubble;
        }
        if (item is TTSMessageBlock t)
        {
            return TTSBubble;
        }
        // Reached for null, unrecognised strings and every other type.
        return base.SelectTemplateCore(item, container);
    }
}
