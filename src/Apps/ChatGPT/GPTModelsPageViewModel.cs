namespace WhisperUI.Apps.WhisperUI;

/// <summary>The models page of the ChatGPT flavours: the same Whisper model tiles, loaded with LoadModelsAsync.</summary>
public class GPTModelsPageViewModel : global::WhisperUI.ModelsPageViewModel
{
    public Task LoadModelsAsync() => LoadAsync();
}
