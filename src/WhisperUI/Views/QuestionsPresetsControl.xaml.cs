using WhisperUI.Helpers;

namespace WhisperUI;

public sealed partial class QuestionsPresetsControl : UserControl
{
    private SimpleCommand PresetClickCommand;
    private ParallaxGalleryControl.ParallaxGallery ParallaxGalleryInstance;
    /// <summary>Given the prompt of the preset the user clicks.</summary>
    public Action<string> PresetSelected { get; set; }

    private QuestionsPresetsControlViewModel VM = IOC.Container.GetInstance<QuestionsPresetsControlViewModel>();

    public QuestionsPresetsControl()
    {
        PresetClickCommand = new SimpleCommand(async c =>
        {
            if (c is ChatGPTPreset chatGPTPreset && (await GPTCommon.GetCurrentModelGPTPathAsync()).IsNotEmptyItems())
            {
                PresetSelected?.Invoke(chatGPTPreset.prompt);
            }
        });
        this.InitializeComponent();
        Loaded += QuestionsPresetsControl_Loaded;
    }

    private async void QuestionsPresetsControl_Loaded(object sender, RoutedEventArgs e)
    {
        root.Children.Clear();
        var presets = await VM.GetPresetsAsync();

        var stackPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(4),
            Spacing = 8
        };
        foreach (var tile in presets.Select(CreateTile))
        {
            stackPanel.Children.Add(tile);
        }
        root.Children.Add(stackPanel);
    }

    private QuestionsPresetTile CreateTile(ChatGPTPreset c)
    {
        return new QuestionsPresetTile()
        {
            Description = c.desciption.Translate(),
            DataContext = c,
            Title = c.title.Translate(),
            ClickCommand = PresetClickCommand,
            Source = new FuncConverter().Convert(c.icon, null, "IconFileToImageConverter_", null)
        };
    }
}
