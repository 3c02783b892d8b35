using dalnefen.Toolkit14;

namespace WhisperUI;

public class QuestionsPresetsControlViewModel : ViewModelBase
{
    public SimpleCommand EnabledAudioPlaybackConnectionCommand;
    public QuestionsPresetsControlViewModel(INavigation navigation)
    {
        InitCommands();
        Navigation = navigation;
    }

    private void InitCommands()
    {
        EnabledAudioPlaybackConnectionCommand = new SimpleCommand(async (_) =>
        {
        });
    }

    string _ConnectionState;
    public string ConnectionState
    {
        get => _ConnectionState;
        set => Set(nameof(ConnectionState), ref _ConnectionState, value);
    }

    string _ConnectionUpload;
    public string ConnectionUpload
    {
        get => _ConnectionUpload;
        set => Set(nameof(ConnectionUpload), ref _ConnectionUpload, value);
    }

    string _ConnectionDownload;
    public string ConnectionDownload
    {
        get => _ConnectionDownload;
        set => Set(nameof(ConnectionDownload), ref _ConnectionDownload, value);
    }

    string _Message;
    public string Message
    {
        get => _Message;
        set => Set(nameof(Message), ref _Message, value);
    }
    public INavigation Navigation { get; }

    /// <summary>The suggested questions shipped with the app (gptapis/presets.json).</summary>
    public async Task<List<ChatGPTPreset>> GetPresetsAsync()
    {
        var json = await File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, "gptapis", "presets.json"));
        return json.FromJSONObject<List<ChatGPTPreset>>();
    }

    public override async Task LoadAsync()
    {
        try
        {
        }
        finally
        {
            IsBusy = false;
        }
    }
}
