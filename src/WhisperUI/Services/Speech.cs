using System.Diagnostics;
using CLIWrap.Common.WhisperNet.Whisper.net;
using Windows.Storage;
using Microsoft.UI.Xaml.Media;
using Windows.Media.Core;
using Windows.Media.Playback;

namespace WhisperUI;

/// <summary>Paths of the outside programs the speech pages run (ffmpeg, espeak-ng); empty means the one on PATH.</summary>
public partial interface IAppSettings
{
    string FFmpegPath { get; set; }
    string EspeakPath { get; set; }

    /// <summary>The port of the local streaming-Whisper server; 0 picks a free one.</summary>
    int StreamWhisperPort { get; set; }

    /// <summary>Where the Whisper models are downloaded from.</summary>
    string WhisperModelsUrl { get; set; }

    /// <summary>nssm, the Windows service manager; empty means the one on PATH.</summary>
    string NssmPath { get; set; }

    /// <summary>yt-dlp; empty means the one on PATH.</summary>
    string YtDlpPath { get; set; }

    /// <summary>The voice typing options and hotkey (modifiers: Alt 1, Ctrl 2, Shift 4).</summary>
    bool VoiceTypingAutoType { get; set; }
    bool VoiceTypingAutoCorrect { get; set; }
    bool VoiceTypingClearOnNewRecording { get; set; }
    bool VoiceTypingAutoCopy { get; set; }
    bool VoiceTypingHotkeyEnabled { get; set; }
    int VoiceTypingHotkeyModifiers { get; set; }
    string VoiceTypingHotkeyKey { get; set; }
}

public partial class AppSettings
{
    public string FFmpegPath { get => _store.Get<string>(nameof(FFmpegPath)); set => _store.Set(nameof(FFmpegPath), value); }
    public string EspeakPath { get => _store.Get<string>(nameof(EspeakPath)); set => _store.Set(nameof(EspeakPath), value); }
    public bool VoiceTypingAutoType { get => _store.Get<bool>(nameof(VoiceTypingAutoType)); set => _store.Set(nameof(VoiceTypingAutoType), value); }
    public bool VoiceTypingAutoCorrect { get => _store.Get<bool>(nameof(VoiceTypingAutoCorrect)); set => _store.Set(nameof(VoiceTypingAutoCorrect), value); }
    public bool VoiceTypingClearOnNewRecording { get => _store.Get(nameof(VoiceTypingClearOnNewRecording), true); set => _store.Set(nameof(VoiceTypingClearOnNewRecording), value); }
    public bool VoiceTypingAutoCopy { get => _store.Get(nameof(VoiceTypingAutoCopy), true); set => _store.Set(nameof(VoiceTypingAutoCopy), value); }
    public bool VoiceTypingHotkeyEnabled { get => _store.Get<bool>(nameof(VoiceTypingHotkeyEnabled)); set => _store.Set(nameof(VoiceTypingHotkeyEnabled), value); }
    public int VoiceTypingHotkeyModifiers { get => _store.Get(nameof(VoiceTypingHotkeyModifiers), 2 | 4); set => _store.Set(nameof(VoiceTypingHotkeyModifiers), value); }
    public string VoiceTypingHotkeyKey { get => _store.Get(nameof(VoiceTypingHotkeyKey), "Space"); set => _store.Set(nameof(VoiceTypingHotkeyKey), value); }
    public string YtDlpPath { get => _store.Get<string>(nameof(YtDlpPath)); set => _store.Set(nameof(YtDlpPath), value); }
    public string NssmPath { get => _store.Get<string>(nameof(NssmPath)); set => _store.Set(nameof(NssmPath), value); }
    public string WhisperModelsUrl { get => _store.Get(nameof(WhisperModelsUrl), "https://huggingface.co/ggerganov/whisper.cpp/resolve/main/"); set => _store.Set(nameof(WhisperModelsUrl), value); }
    public int StreamWhisperPort { get => _store.Get(nameof(StreamWhisperPort), 0); set => _store.Set(nameof(StreamWhisperPort), value); }
}

/// <summary>Where the outside programs are, from the settings.</summary>
public static partial class NativeResource
{
    public static string FFmpegExecutable => IOC.Container.GetInstance<IAppSettings>().FFmpegPath.IfEmptyUse("ffmpeg");

    /// <summary>ffprobe, beside the ffmpeg of the settings.</summary>
    public static string FFprobeExecutable => Path.Combine(Path.GetDirectoryName(FFmpegExecutable) ?? "", "ffprobe" + Path.GetExtension(FFmpegExecutable));

    public static string EspeakExecutable => IOC.Container.GetInstance<IAppSettings>().EspeakPath.IfEmptyUse("espeak-ng");
}

/// <summary>The app's folders on disk.</summary>
public static partial class FileSystemService
{
    /// <summary>The root of the text-to-speech projects and voices.</summary>
    public static string TTSRootFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "WhisperUI", "TTS");

    /// <summary>The downloaded Whisper models.</summary>
    public static string WhisperModelsFolder { get; set; } = Path.Combine(SettingsStore.DataFolder, "Models");

    /// <summary>The voice clones: one PCM WAV per voice, named after it.</summary>
    public static string TTSProjectsFolderVoiceClone => Directory.CreateDirectory(Path.Combine(TTSRootFolder, "VoiceClone")).FullName;
}

/// <summary>Runs the command-line media tools.</summary>
public static partial class CLIToolBox
{
    /// <summary>Cuts [start, end] of a media file (either may be null: from the start, to the end) to a 16 kHz mono
    /// PCM WAV; returns destPath, or null when ffmpeg fails.</summary>
    public static async Task<string> ConverToPCMAsync(string videopath, string destPath, string start, string end, Action<string> log)
    {
        var args = new List<string> { "-y", "-hide_banner" };
        if (start.IsNotEmptyItems()) args.AddRange(new[] { "-ss", start });
        if (end.IsNotEmptyItems()) args.AddRange(new[] { "-to", end });
        args.AddRange(new[] { "-i", videopath, "-vn", "-ac", "1", "-ar", "16000", "-c:a", "pcm_s16le", destPath });
        var (code, _) = await RunAsync(NativeResource.FFmpegExecutable, args, log);
        return code == 0 && File.Exists(destPath) ? destPath : null;
    }

    /// <summary>The ffprobe report (format and streams) of a media file or URL; null when ffprobe cannot read it.</summary>
    public static async Task<MediaInfoFile> OpenMediaInfoFileAsync(string path)
    {
        var (code, json) = await RunAsync(NativeResource.FFprobeExecutable,
            new[] { "-v", "error", "-print_format", "json", "-show_format", "-show_streams", path });
        return code == 0 ? new MediaInfoFile(path, json) : null;
    }

    /// <summary>Transcribes a media file (a picked file, or a path) with the Whisper engine; returns whisper.cpp's JSON
    /// report ({"result":{"language"},"transcription":[{"timestamps","offsets","text"}]}), or null when ffmpeg cannot read it.</summary>
    public static async Task<string> TranscribeTheFileAsync(StorageFile file = null, string usethispath = null, string language = "auto", bool translate = false, string model = null, string runtime = null)
    {
        var segments = await TranscribeAsync(file?.Path ?? usethispath, language, translate, model, runtime);
        if (segments == null) return null;
        static string Stamp(TimeSpan t) => t.ToString(@"hh\:mm\:ss\,fff");
        return new Newtonsoft.Json.Linq.JObject
        {
            ["result"] = new Newtonsoft.Json.Linq.JObject { ["language"] = language },
            ["transcription"] = new Newtonsoft.Json.Linq.JArray(segments.Select(s => new Newtonsoft.Json.Linq.JObject
            {
                ["timestamps"] = new Newtonsoft.Json.Linq.JObject { ["from"] = Stamp(s.Start), ["to"] = Stamp(s.End) },
                ["offsets"] = new Newtonsoft.Json.Linq.JObject { ["from"] = (long)s.Start.TotalMilliseconds, ["to"] = (long)s.End.TotalMilliseconds },
                ["text"] = s.Text,
            })),
        }.ToString(Newtonsoft.Json.Formatting.None);
    }

    /// <summary>The speech segments of a media file; null when ffmpeg cannot read it.</summary>
    public static async Task<List<WhisperSegment>> TranscribeAsync(string path, string language, bool translate, string model = null, string runtime = null)
    {
        var samples = await ReadSamplesAsync(path);
        return samples == null ? null : WhisperEngine.Transcribe(samples, language, translate, model, runtime);
    }

    /// <summary>A media file's sound as 16 kHz mono 16-bit samples (ffmpeg converts it); null when ffmpeg cannot read it.</summary>
    public static async Task<short[]> ReadSamplesAsync(string path)
    {
        var wav = await ConverToPCMAsync(path, "wav".GetTmpFileWithExtension(), null, null, null);
        if (wav == null) return null;
        try
        {
            var bytes = await File.ReadAllBytesAsync(wav);
            // RIFF chunks after the 12-byte header: 4-byte id, 4-byte size; the samples are in "data".
            for (int i = 12; i + 8 <= bytes.Length; i += 8 + BitConverter.ToInt32(bytes, i + 4))
                if (System.Text.Encoding.ASCII.GetString(bytes, i, 4) == "data")
                    return System.Runtime.InteropServices.MemoryMarshal.Cast<byte, short>(bytes.AsSpan(i + 8, Math.Min(BitConverter.ToInt32(bytes, i + 4), bytes.Length - i - 8) & ~1)).ToArray();
            return null;
        }
        finally
        {
            File.Delete(wav);
        }
    }

    /// <summary>The length of a PCM WAV, from its header's byte rate and data size.</summary>
    public static TimeSpan WavDuration(string wav)
    {
        var bytes = File.ReadAllBytes(wav);
        var byteRate = BitConverter.ToInt32(bytes, 28);
        for (int i = 12; i + 8 <= bytes.Length; i += 8 + BitConverter.ToInt32(bytes, i + 4))
            if (System.Text.Encoding.ASCII.GetString(bytes, i, 4) == "data")
                return TimeSpan.FromSeconds((double)Math.Min(BitConverter.ToInt32(bytes, i + 4), bytes.Length - i - 8) / byteRate);
        return TimeSpan.Zero;
    }

    /// <summary>Writes 16 kHz mono 16-bit samples as a WAV.</summary>
    public static void WriteWav(string path, short[] samples)
    {
        using var w = new BinaryWriter(File.Create(path));
        w.Write("RIFF"u8); w.Write(36 + samples.Length * 2); w.Write("WAVEfmt "u8);
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(WhisperEngine.SampleRate); w.Write(WhisperEngine.SampleRate * 2); w.Write((short)2); w.Write((short)16);
        w.Write("data"u8); w.Write(samples.Length * 2);
        foreach (var s in samples) w.Write(s);
    }

    /// <summary>Speaks the text with espeak-ng to a WAV in the voice the description asks for ("a slow, deep female
    /// voice": female/woman, slow/fast, deep/low/high); returns destPath, or null when espeak-ng fails.</summary>
    public static async Task<string> TextToSpeechAsync(string text, string description, string destPath, string voice = "en")
    {
        var words = (description ?? "").ToLowerInvariant();
        bool Has(params string[] any) => any.Any(w => System.Text.RegularExpressions.Regex.IsMatch(words, $@"\b{w}\b"));
        var args = new List<string>
        {
            "-v", voice + (Has("female", "woman", "girl") && !voice.Contains('+') ? "+f3" : ""),
            "-s", Has("slow", "slowly") ? "130" : Has("fast", "quick", "quickly") ? "220" : "175",
            "-p", Has("deep", "low") ? "30" : Has("high") ? "70" : "50",
            "-w", destPath, text ?? "",
        };
        var (code, _) = await RunAsync(NativeResource.EspeakExecutable, args);
        return code == 0 && File.Exists(destPath) ? destPath : null;
    }

    /// <summary>Runs a program to its end; returns its exit code and its standard output (-1 when it cannot be started).</summary>
    public static async Task<(int ExitCode, string Output)> RunAsync(string exe, IEnumerable<string> args, Action<string> log = null, CancellationToken token = default)
    {
        var info = new ProcessStartInfo(exe) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, CreateNoWindow = true };
        foreach (var a in args) info.ArgumentList.Add(a);
        using var process = new Process { StartInfo = info };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) log?.Invoke(e.Data); };
        try
        {
            process.Start();
        }
        catch (System.ComponentModel.Win32Exception e)
        {
            log?.Invoke(e.Message);
            return (-1, "");
        }
        process.BeginErrorReadLine();
        using var kill = token.Register(() => { try { process.Kill(true); } catch (InvalidOperationException) { } });
        var output = await process.StandardOutput.ReadToEndAsync();
        await process.WaitForExitAsync();
        token.ThrowIfCancellationRequested();
        return (process.ExitCode, output);
    }
}

/// <summary>The one media player that plays the app's sound (voice samples, generated speech).</summary>
public partial interface IMediaPlayerInstance
{
    /// <summary>0 (mute) to 1.</summary>
    double Volume { get; set; }
    void Play(string path);
    void Pause();
    void Stop();
}

public partial class MediaPlayerInstance : IMediaPlayerInstance
{
    MediaPlayer _player;
    double _volume = 1;

    public double Volume
    {
        get => _volume;
        set
        {
            _volume = value;
            if (_player != null) _player.Volume = value;
        }
    }

    public void Play(string path)
    {
        _player ??= new MediaPlayer { Volume = _volume };
        _player.Source = MediaSource.CreateFromUri(new Uri(path));
        _player.Play();
    }

    public void Pause() => _player?.Pause();

    public void Stop()
    {
        if (_player == null) return;
        _player.Pause();
        _player.Source = null;
    }
}


