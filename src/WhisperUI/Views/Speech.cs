/*
 * Holds a dialog helper with a single OK button, and HeaderTile, a tile built in code rather than
 * a template: a left-aligned button holding a stack of image, title, description and footer. Each
 * dependency property is made through the shared Register helper, whose changed callback copies
 * the new value onto the matching child element, so setting ClickCommand sets the button's command
 * and HideLink dims the button.
 */
using System.Windows.Input;

namespace WhisperUI;


public static partial class WinUI3Helper
{
    /// <summary>Shows a dialog with the title and content, closed with OK.</summary>
    public static async Task DisplayDialogAsync(XamlRoot xamlRoot, object title, object content)
    {
        // ContentDialog must be given a XamlRoot to show in WinUI 3; CloseButtonText gives it the
        // OK button, and ShowAsync completes once the dialog is closed.
        var dialog = new ContentDialog { XamlRoot = xamlRoot, Title = title, Content = content, CloseButtonText = "OK".Translate() };
        await dialog.ShowAsync();
    }
}

/// <summary>A hub tile: a title, a description, an image and a footer; clicking it runs ClickCommand.</summary>
public sealed partial class HeaderTile : UserControl
{
    readonly Button _button = new() { HorizontalAlignment = HorizontalAlignment.Stretch, HorizontalContentAlignment = HorizontalAlignment.Left, Padding = new Thickness(12) };
    /// <summary>
    /// The style is looked up once, at construction; with no current Application the style is null
    /// and the title keeps the default look.
    /// </summary>
    readonly TextBlock _title = new() { Style = Application.Current?.Resources["BaseTextBlockStyle"] as Style };
    readonly TextBlock _description = new() { Opacity = 0.7, TextWrapping = TextWrapping.Wrap };
    readonly ContentPresenter _source = new();
    readonly ContentPresenter _footer = new();

    public HeaderTile()
    {
        // The order of the children is the visual order from top to bottom.
        var text = new StackPanel { Spacing = 4 };
        text.Children.Add(_source);
        text.Children.Add(_title);
        text.Children.Add(_description);
        text.Children.Add(_footer);
        _button.Content = text;
        Content = _button;
    }

    /// <summary>
    /// Registers with a null default and a changed callback that casts the owner to HeaderTile and
    /// passes only the new value, so each property below fits in one line.
    /// </summary>
    static DependencyProperty Register(string name, Type type, Action<HeaderTile, object> changed) =>
        DependencyProperty.Register(name, type, typeof(HeaderTile), new PropertyMetadata(null, (d, e) => changed((HeaderTile)d, e.NewValue)));

    /// <summary>
    /// A null or non-string value clears the text instead of leaving the old one.
    /// </summary>
    public static readonly DependencyProperty TitleProperty = Register(nameof(Title), typeof(string), (t, v) => t._title.Text = v as string ?? "");
    public static readonly DependencyProperty DescriptionProperty = Register(nameof(Description), typeof(string), (t, v) => t._description.Text = v as string ?? "");
    public static readonly DependencyProperty ClickCommandProperty = Register(nameof(ClickCommand), typeof(ICommand), (t, v) => t._button.Command = v as ICommand);
    /// <summary>
    /// Only a boxed true dims the button to 0.6; false, null or any other value restores full
    /// opacity, and the button stays clickable either way.
    /// </summary>
    public static readonly DependencyProperty HideLinkProperty = Register(nameof(HideLink), typeof(object), (t, v) => t._button.Opacity = v is true ? 0.6 : 1);
    /// <summary>
    /// Source and Footer take any object through a ContentPresenter, so a string or a UI element
    /// both show.
    /// </summary>
    public static readonly DependencyProperty SourceProperty = Register(nameof(Source), typeof(object), (t, v) => t._source.Content = v);
    public static readonly DependencyProperty FooterProperty = Register(nameof(Footer), typeof(object), (t, v) => t._footer.Content = v);

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public string Description { get => (string)GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }
    public ICommand ClickCommand { get => (ICommand)GetValue(ClickCommandProperty); set => SetValue(ClickCommandProperty, value); }
    /// <summary>Shown dimmed (e.g. a model not downloaded yet).</summary>
    public bool HideLink { get => GetValue(HideLinkProperty) is true; set => SetValue(HideLinkProperty, value); }
    public object Source { get => GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
}
