using System.Net.Http;
using System.Text;
using dalnefen.Toolkit14;
using Newtonsoft.Json.Linq;
using Windows.Storage.Pickers;

namespace WhisperUI.Apps.WhisperUI;

/// <summary>The transcription editor: open a file, convert whisper's JSON to SRT (saved in the save folder),
/// translate the text with the chat-completions service at AppGlobalSettings.TranslateUrl.</summary>
public class EditorPageViewModel : ViewModelBase
{
    static readonly HttpClient Http = new() { Timeout = TimeSpan.FromMinutes(5) };

    public EditorPageViewModel()
    {
        TranslateCommand = new(async _ => await TranslateAsync());
        ConvertCommand = new(async _ => await ConvertAsync());
        PickFileCommand = new(async _ =>
        {
            if (await GlobalApp.PickFilePathAsync(PickerLocationId.DocumentsLibrary, ".json", ".srt", ".txt", ".vtt") is { } path) OpenFile(path);
        });
    }

    public Func<string> GetTextCallback;
    public Action<string> SetTextCallback;

    /// <summary>The name the converted file is saved under (the transcribed file's name).</summary>
    public string SuggestFile { get; set; }

    string _status;
    public string Status { get => _status; set => Set(ref _status, value); }

    public SimpleCommand TranslateCommand { get; }
    public SimpleCommand ConvertCommand { get; }
    public SimpleCommand PickFileCommand { get; }

    public void OpenFile(string path)
    {
        SuggestFile = Path.GetFileNameWithoutExtension(path);
        SetTextCallback?.Invoke(File.ReadAllText(path));
    }

    /// <summary>whisper's JSON ("transcription": offsets in ms, text) as SubRip text; other text is returned as it is.</summary>
    public static string ToSrt(string json)
    {
        JToken segments;
        try { segments = JObject.Parse(json)["transcription"]; }
        catch (Newtonsoft.Json.JsonException) { return json; }
        if (segments == null) return json;
        var srt = new StringBuilder();
        var n = 0;
        foreach (var s in segments)
        {
            static string Time(long ms) => TimeSpan.FromMilliseconds(ms).ToString(@"hh\:mm\:ss\,fff");
            srt.AppendLine((++n).ToString());
            srt.AppendLine($"{Time((long)s["offsets"]["from"])} --> {Time((long)s["offsets"]["to"])}");
            srt.AppendLine(((string)s["text"]).Trim());
            srt.AppendLine();
        }
        return srt.ToString();
    }

    /// <summary>Converts the editor's text to SRT, shows it and saves it; returns the file written.</summary>
    public async Task<string> ConvertAsync()
    {
        var srt = ToSrt(GetTextCallback?.Invoke() ?? "");
        SetTextCallback?.Invoke(srt);
        var folder = AppGlobalSettings.SaveLocationPath.IfEmptyUse(AppGlobalSettings.DefaultDownloadFolder);
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, $"{SuggestFile.IfEmptyUse("transcription")}.srt");
        await File.WriteAllTextAsync(path, srt);
        Status = path;
        return path;
    }

    /// <summary>Translates the editor's text into AppGlobalSettings.TranslateLanguage, keeping numbers and times.</summary>
    public async Task TranslateAsync()
    {
        var text = GetTextCallback?.Invoke();
        if (text.IsEmptyItems()) return;
        using var _ = MakeBusy();
        var body = new JObject
        {
            ["model"] = AppGlobalSettings.TranslateModel,
            ["messages"] = new JArray(
                new JObject { ["role"] = "system", ["content"] = $"Translate the user's subtitle text into {AppGlobalSettings.TranslateLanguage}. Keep every number, time code and line break; answer with the translation only." },
                new JObject { ["role"] = "user", ["content"] = text }),
        };
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, AppGlobalSettings.TranslateUrl) { Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json") };
            if (AppGlobalSettings.TranslateApiKey.IsNotEmptyItems()) request.Headers.Authorization = new("Bearer", AppGlobalSettings.TranslateApiKey);
            using var response = await Http.SendAsync(request);
            var answer = JObject.Parse(await response.Content.ReadAsStringAsync());
            var translated = (string)answer["choices"]?[0]?["message"]?["content"];
            if (translated == null) throw new HttpRequestException((string)answer["error"]?["message"] ?? response.ReasonPhrase);
            SetTextCallback?.Invoke(translated);
            Status = null;
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or Newtonsoft.Json.JsonException)
        {
            Status = e.Message;
        }
    }
}
