using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>A voice: a WAV sample that speech is generated in; Click plays it, Delete removes its file.</summary>
public class TTSVoiceCloneViewModel : ViewModelBase
{
    public string Name { get; set; }

    public string Path { get; set; }

    /// <summary>An image file shown beside the voice; none for a clone.</summary>
    public string Icon { get; set; }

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
}
