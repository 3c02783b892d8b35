using Newtonsoft.Json;

namespace WhisperUI;

/// <summary>A custom word of the user's vocabulary, kept as a JSON file per word in Folder.</summary>
public class Word
{
    public static string Folder { get; set; } = Path.Combine(SettingsStore.DataFolder, "Words");

    public string Name { get; set; }

    public DateTime Added { get; set; }

    static string FileOf(string name) => Path.Combine(Folder, Apps.Downloader.SubhubPageItemViewModel.GetValidFileName(name.ToLowerInvariant()) + ".json");

    /// <summary>The saved word (case ignored), or null.</summary>
    public static Word Load(string name) => File.Exists(FileOf(name)) ? JsonConvert.DeserializeObject<Word>(File.ReadAllText(FileOf(name))) : null;

    public static Word Create(string name) => new() { Name = name, Added = DateTime.UtcNow };

    public static List<Word> All() => Directory.Exists(Folder)
        ? Directory.GetFiles(Folder, "*.json").Select(f => JsonConvert.DeserializeObject<Word>(File.ReadAllText(f))).OrderBy(w => w.Name).ToList()
        : new();

    public void Save()
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllText(FileOf(Name), JsonConvert.SerializeObject(this));
    }
}
