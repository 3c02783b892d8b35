using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>A voice: a voice clone's WAV, or a speaker of the catalogue with its sample. Click plays it, Delete removes a clone's file.</summary>
public class TTSVoiceCloneViewModel : ViewModelBase
{
    public string Name { get; set; }

    public string Path { get; set; }

    /// <summary>The group the voice is shown in (a speaker's language).</summary>
    public string Folder { get; set; }

    /// <summary>An image file shown beside the voice; none for a clone.</summary>
    public string Icon { get; set; }

    /// <summary>The catalogue speaker, for a speaker.</summary>
    public SpeakerWAV SpeakerWAV { get; }

    /// <summary>Whether there is a sound to play.</summary>
    public bool HasPath => Path.IsNotEmptyItems();

    public SimpleCommand ClickCommand { get; }

    public SimpleCommand DeleteCommand { get; }

    public TTSVoiceCloneViewModel(string path, IMediaPlayerInstance player, Action<TTSVoiceCloneViewModel> deleted)
    {
        Path = path;
        Name = System.IO.Path.GetFileNameWithoutExtension(path);
        ClickCommand = new SimpleCommand(_ => player.Play(Path));
        DeleteCommand = new SimpleCommand(_ =>
        {
            player.Stop();
            File.Delete(Path);
            deleted?.Invoke(this);
        });
    }

    public TTSVoiceCloneViewModel(SpeakerWAV speaker, IMediaPlayerInstance player)
    {
        SpeakerWAV = speaker;
        Name = speaker.Name;
        Path = speaker.Path;
        Folder = (speaker.RuntimeObj as FastTTSItem)?.language;
        ClickCommand = new SimpleCommand(async _ =>
        {
            if (await speaker.EnsureSampleAsync() is { } sample) player.Play(sample);
        });
    }
}
