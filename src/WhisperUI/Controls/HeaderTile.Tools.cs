using System.Windows.Input;

namespace WhisperUI;

/// <summary>A clickable tile: title and description; a click runs ClickCommand with ContextSource.</summary>
public partial class HeaderTile : UserControl
{
    public static readonly DependencyProperty ContextSourceProperty =
        DependencyProperty.Register(nameof(ContextSource), typeof(object), typeof(HeaderTile), new PropertyMetadata(null));

    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(nameof(Title), typeof(string), typeof(HeaderTile), new PropertyMetadata(null, EnsureContent));

    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register(nameof(Description), typeof(string), typeof(HeaderTile), new PropertyMetadata(null, EnsureContent));

    public static readonly DependencyProperty ClickCommandProperty =
        DependencyProperty.Register(nameof(ClickCommand), typeof(ICommand), typeof(HeaderTile), new PropertyMetadata(null));

    public object ContextSource { get => GetValue(ContextSourceProperty); set => SetValue(ContextSourceProperty, value); }

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

    public string Description { get => (string)GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }

    public ICommand ClickCommand { get => (ICommand)GetValue(ClickCommandProperty); set => SetValue(ClickCommandProperty, value); }

    /// <summary>A tile given no content of its own gets a button showing its title and description.</summary>
    static void EnsureContent(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var tile = (HeaderTile)d;
        if (tile.Content is Button { Tag: "HeaderTile" } existing)
        {
            ((TextBlock)((StackPanel)existing.Content).Children[0]).Text = tile.Title;
            ((TextBlock)((StackPanel)existing.Content).Children[1]).Text = tile.Description;
            return;
        }
        if (tile.Content != null) return;
        var button = new Button
        {
            Tag = "HeaderTile",
            Width = 220,
            MinHeight = 120,
            Padding = new Thickness(16),
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Top,
            Content = new StackPanel
            {
                Spacing = 6,
                Children =
                {
                    new TextBlock { Text = tile.Title, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold, FontSize = 16, TextWrapping = TextWrapping.Wrap },
                    new TextBlock { Text = tile.Description, Opacity = 0.75, TextWrapping = TextWrapping.Wrap },
                },
            },
        };
        button.Click += (s, a) => tile.ClickCommand?.Execute(tile.ContextSource);
        tile.Content = button;
    }
}
