using System.Text.Json;

namespace WhisperUI;

/// <summary>The app's strings: every Strings/*.json file shipped with the app, key to text.</summary>
public static class Extension
{
    static Dictionary<string, string> _strings;

    static readonly string StringsFolder = Path.Combine(AppContext.BaseDirectory, "Strings");

    /// <summary>The text of the key; a key with no text is shown as it is.</summary>
    public static string Translate(string key)
    {
        if (key == null) return null;
        _strings ??= Load();
        return _strings.TryGetValue(key, out var text) ? text : key;
    }

    static Dictionary<string, string> Load()
    {
        var strings = new Dictionary<string, string>();
        if (!Directory.Exists(StringsFolder)) return strings;
        foreach (var file in Directory.GetFiles(StringsFolder, "*.json").Order())
            foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)))
                strings[pair.Key] = pair.Value;
        return strings;
    }
}
