namespace WhisperUI;

/// <summary>The tile's part the PDF tools use: a click runs ClickCommand with ContextSource.</summary>
public partial class HeaderTile
{
    public static readonly DependencyProperty ContextSourceProperty = DependencyProperty.Register(nameof(ContextSource),
        typeof(object), typeof(HeaderTile), new PropertyMetadata(null, (d, e) => ((HeaderTile)d)._button.CommandParameter = e.NewValue));

    public object ContextSource { get => GetValue(ContextSourceProperty); set => SetValue(ContextSourceProperty, value); }
}
