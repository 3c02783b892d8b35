using Newtonsoft.Json;

namespace WhisperUI;

/// <summary>A text-to-speech model of the speaker catalogue (SpeechData/speakers.json, fields as in a Piper .onnx.json):
/// an espeak-ng voice and its speakers (espeak-ng variants).</summary>
public class FastTTSItem
{
    public string name { get; set; }
    public string language { get; set; }
    public string voice { get; set; }
    public int num_speakers { get; set; }
    public List<string> speakers { get; set; } = new();

    static readonly string CatalogueFile = Path.Combine(AppContext.BaseDirectory, "SpeechData", "speakers.json");

    public static List<FastTTSItem> Catalogue() => JsonConvert.DeserializeObject<List<FastTTSItem>>(File.ReadAllText(CatalogueFile));

    /// <summary>The model's speakers; each speaks with the espeak-ng voice "voice+variant".</summary>
    public List<SpeakerWAV> Speakers() => speakers.Select((s, i) => new SpeakerWAV(this, num_speakers > 1 ? $"{name} #{i}" : name, $"{voice}+{s}")).ToList();

    /// <summary>The espeak-ng voice of the chosen model and speaker sample (AppGlobalSettings.TTSFastTTSItem,
    /// TTSFastTTSItemSpeakerFilePath); "en" when none is chosen.</summary>
    public static string ChosenVoice()
    {
        var item = AppGlobalSettings.TTSFastTTSItem.IsNotEmptyItems() ? Catalogue().FirstOrDefault(c => c.name == AppGlobalSettings.TTSFastTTSItem) : null;
        var speakers = item?.Speakers();
        return speakers?.FirstOrDefault(s => s.Path == AppGlobalSettings.TTSFastTTSItemSpeakerFilePath)?.Voice ?? speakers?.FirstOrDefault()?.Voice ?? "en";
    }
}

/// <summary>A speaker: its espeak-ng voice, the sample WAV it says its name into, and the model it belongs to.</summary>
public class SpeakerWAV
{
    public SpeakerWAV(FastTTSItem item, string name, string voice)
    {
        RuntimeObj = item;
        Name = name;
        Voice = voice;
    }

    public string Name { get; }
    public string Voice { get; }
    public object RuntimeObj { get; }

    public string Path => System.IO.Path.Combine(FileSystemService.TTSRootFolder, "Speakers", Apps.Downloader.SubhubPageItemViewModel.GetValidFileName(Name) + ".wav");

    /// <summary>Makes the sample when it is missing; returns its path, or null when espeak-ng fails.</summary>
    public async Task<string> EnsureSampleAsync()
    {
        if (File.Exists(Path)) return Path;
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
        return await CLIToolBox.TextToSpeechAsync("TTS_SampleText".Translate(), null, Path, Voice);
    }
}
