namespace WhisperUI;

public sealed partial class QuestionsPresetTile : UserControl
{
    public QuestionsPresetTile()
    {
        InitializeComponent();
    }

    public SimpleCommand ClickCommand
    {
        get => (SimpleCommand)GetValue(ClickCommandProperty);
        set => SetValue(ClickCommandProperty, value);
    }

    public static readonly DependencyProperty ClickCommandProperty =
        DependencyProperty.Register(nameof(ClickCommand), typeof(SimpleCommand), typeof(QuestionsPresetTile), new PropertyMetadata(null));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(nameof(Title), typeof(string), typeof(QuestionsPresetTile), new PropertyMetadata(null));

    public string BadgeString
    {
        get => (string)GetValue(BadgeStringProperty);
        set => SetValue(BadgeStringProperty, value);
    }

    public static readonly DependencyProperty BadgeStringProperty =
        DependencyProperty.Register(nameof(BadgeString), typeof(string), typeof(QuestionsPresetTile), new PropertyMetadata(null));

    public string Subtitle
    {
        get => (string)GetValue(SubtitleProperty);
        set => SetValue(SubtitleProperty, value);
    }

    public static readonly DependencyProperty SubtitleProperty =
        DependencyProperty.Register(nameof(Subtitle), typeof(string), typeof(QuestionsPresetTile), new PropertyMetadata(null));

    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register(nameof(Description), typeof(string), typeof(QuestionsPresetTile), new PropertyMetadata(null));

    public object Source
    {
        get => GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public static readonly DependencyProperty SourceProperty =
        DependencyProperty.Register(nameof(Source), typeof(object), typeof(QuestionsPresetTile), new PropertyMetadata(null));
}
