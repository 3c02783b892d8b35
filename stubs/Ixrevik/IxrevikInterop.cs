// Stand-in for the native "ixrevik" library (the engine of the "ixrevik code" AI agent, reached through its sx_*
// exports), which cannot be had. It keeps the agent's sessions and settings in files under DataFolder:
// sessions/<id>.jsonl (one JSON message a line: role, content, model, provider) and the Key=Value config files.
using System.Runtime.InteropServices;
using System.Text.Json;

namespace WhisperUI;

public static class IxrevikInterop
{
    public static string DataFolder { get; set; } = Path.Combine(SettingsStore.DataFolder, "ixrevik");

    /// <summary>The settings read from the config files (default, then user, then project: later ones win).</summary>
    public static Dictionary<string, string> Config { get; private set; } = new();

    /// <summary>The saved sessions, newest first, as UTF-8 JSON [{id, firstMsg, timestamp, messageCount, model,
    /// provider}] in memory that sx_free releases.</summary>
    public static IntPtr sx_session_list()
    {
        var folder = Path.Combine(DataFolder, "sessions");
        if (!Directory.Exists(folder)) return IntPtr.Zero;
        var sessions = new DirectoryInfo(folder).GetFiles("*.jsonl").OrderByDescending(f => f.LastWriteTimeUtc).Select(file =>
        {
            var messages = File.ReadLines(file.FullName).Where(l => l.Trim().Length > 0)
                .Select(l => JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(l)).ToList();
            string Field(Dictionary<string, JsonElement> m, string key) => m.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
            return new
            {
                id = Path.GetFileNameWithoutExtension(file.Name),
                firstMsg = messages.Where(m => Field(m, "role") == "user").Select(m => Field(m, "content")).FirstOrDefault(),
                timestamp = new DateTimeOffset(file.LastWriteTimeUtc).ToUnixTimeSeconds(),
                messageCount = messages.Count,
                model = messages.Select(m => Field(m, "model")).LastOrDefault(m => m != null),
                provider = messages.Select(m => Field(m, "provider")).LastOrDefault(m => m != null),
            };
        }).ToList();
        return Marshal.StringToCoTaskMemUTF8(JsonSerializer.Serialize(sessions));
    }

    public static void sx_free(IntPtr pointer) => Marshal.FreeCoTaskMem(pointer);

    /// <summary>Reads the config files again: DataFolder's default.conf and user.conf, then the project's
    /// .ixrevik.conf in the startup directory that they name.</summary>
    public static void sx_config_refresh()
    {
        var config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        void Read(string file)
        {
            if (!File.Exists(file)) return;
            foreach (var line in File.ReadLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#') && l.Contains('=')))
                config[line[..line.IndexOf('=')].Trim()] = line[(line.IndexOf('=') + 1)..].Trim();
        }
        Read(Path.Combine(DataFolder, "default.conf"));
        Read(Path.Combine(DataFolder, "user.conf"));
        if (config.TryGetValue("startup_dir", out var project) && project.Length > 0) Read(Path.Combine(project, ".ixrevik.conf"));
        Config = config;
    }
}
