using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using Newtonsoft.Json;

namespace WhisperUI;

/// <summary>One block of a TTS project: a text, the speech made of it (ActiveFileName, Duration) and its place on the timeline.</summary>
public partial class TTSMessageBlock : ViewModelBase
{
    string _message;
    public string Message { get => _message; set => Set(ref _message, value); }

    string _activeFileName;
    public string ActiveFileName { get => _activeFileName; set => Set(ref _activeFileName, value); }

    TimeSpan _duration;
    public TimeSpan Duration { get => _duration; set => Set(ref _duration, value); }

    /// <summary>Where the user dragged the block, in pixels; 0 when it follows the block before it.</summary>
    double _translateX;
    public double TranslateX { get => _translateX; set => Set(ref _translateX, value); }

    /// <summary>When the block starts on the timeline.</summary>
    TimeSpan _tranformedStartTime;
    public TimeSpan TranformedStartTime { get => _tranformedStartTime; set => Set(ref _tranformedStartTime, value); }

    bool _selected;
    [JsonIgnore]
    public bool Selected { get => _selected; set => Set(ref _selected, value); }

    /// <summary>The block's start on the timeline, in pixels (set where it is arranged).</summary>
    [JsonIgnore]
    public double ArrangePosition { get; set; }

    /// <summary>Speaks Message with the chosen voice into a new WAV in the folder; false when there is no text or espeak-ng fails.</summary>
    public async Task<bool> GenerateAsync(string folder)
    {
        if (Message.IsEmptyItems()) return false;
        Directory.CreateDirectory(folder);
        var wav = await CLIToolBox.TextToSpeechAsync(Message, null, Path.Combine(folder, Guid.NewGuid().ToString("N") + ".wav"), FastTTSItem.ChosenVoice());
        if (wav == null) return false;
        Duration = CLIToolBox.WavDuration(wav);
        ActiveFileName = wav;
        return true;
    }
}

/// <summary>A tick of the timeline ruler, every half second.</summary>
public class HalfTick
{
    /// <summary>Pixels per second of the timeline.</summary>
    public static double TimelineScale { get; set; } = 50;

    public TimeSpan Time { get; set; }
}

/// <summary>A TTS project as saved: its name, timeline settings and blocks.</summary>
public class TTSProject : ViewModelBase
{
    string _name;
    public string Name { get => _name; set => Set(ref _name, value); }

    double _scale = 50;
    public double Scale { get => _scale; set => Set(ref _scale, value); }

    bool _autoArrange = true;
    public bool AutoArrange { get => _autoArrange; set => Set(ref _autoArrange, value); }

    public List<TTSMessageBlock> Blocks { get; set; } = new();
}

/// <summary>A project and the file it is saved in (TTSRootFolder/Projects/&lt;name&gt;/project.json, its speech beside it).</summary>
public class TTSProjectViewModel
{
    public TTSProject Project { get; set; }

    public static string ProjectsFolder => Path.Combine(FileSystemService.TTSRootFolder, "Projects");

    public string Folder => Path.Combine(ProjectsFolder, Apps.Downloader.SubhubPageItemViewModel.GetValidFileName(Project.Name));

    public string FilePath => Path.Combine(Folder, "project.json");

    public void Save(IEnumerable<TTSMessageBlock> blocks)
    {
        Project.Blocks = blocks.ToList();
        Directory.CreateDirectory(Folder);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(Project, Formatting.Indented));
    }

    public static TTSProjectViewModel Load(string file) => new() { Project = JsonConvert.DeserializeObject<TTSProject>(File.ReadAllText(file)) };

    /// <summary>The project saved last, or a new one.</summary>
    public static TTSProjectViewModel OpenLatest()
    {
        var latest = Directory.Exists(ProjectsFolder)
            ? Directory.GetFiles(ProjectsFolder, "project.json", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault()
            : null;
        return latest != null ? Load(latest) : new() { Project = new TTSProject { Name = "TTS_NewProject".Translate() } };
    }
}
