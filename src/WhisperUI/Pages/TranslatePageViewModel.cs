/*
 * Loads a text, picks out the pieces worth translating, sends each to the chat client and writes
 * the results back into the original structure before saving. Setting TextContent, whether by
 * picker, drop or LoadFileAsync, triggers Parse. Parse fills Items and records where each item
 * came from: _jsonTexts[k] for JSON, or line _textLines[k] of _lines otherwise. TranslateAsync
 * replaces each item and its source position in order, so cue numbers, times and JSON structure
 * survive, and Save then writes the result. ConvertSubtitle reads the same in-memory _lines, so it
 * reflects any translation done.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using dalnefen.Toolkit14;
using Newtonsoft.Json.Linq;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace WhisperUI.Apps.WhisperUI;

/// <summary>Translates a subtitle (SRT, VTT), a transcript (JSON with "text" fields) or a text file line by line
/// through the shared chat client, keeping the cue numbers and times; the translation is saved beside the source.</summary>
public class TranslatePageViewModel : ViewModelBase
{
    /// <summary>
    /// Serves both as the picker's filter and as the check on dropped files, which
    /// TryAddStorageItem compares in lower case.
    /// </summary>
    public static readonly string[] Extensions = [".srt", ".vtt", ".txt", ".json"];

    readonly ILLMChatClient chatClient;
    readonly INavigation navigation;
    readonly ICustomEvent customEvent;
    /// <summary>
    /// Replaced at every run; CancelCommand cancels the current one, which ends the loop but still
    /// saves.
    /// </summary>
    CancellationTokenSource _translating;
    string _textContent;
    List<string> _lines = new();
    /// <summary>
    /// Items[k] came from _lines[_textLines[k]], and its translation is written back to that line.
    /// </summary>
    List<int> _textLines = new();
    List<JValue> _jsonTexts;
    /// <summary>
    /// Non-null only while the text parsed as JSON; IsJson, Save and ConvertSubtitle all branch on
    /// it.
    /// </summary>
    JToken _json;

    public Func<XamlRoot> GetXamlRootCallback { get; set; }
    public Action<ObservableCollection<string>> ResetMessageCallback { get; set; }

    /// <summary>The file the text came from (or the transcription's name).</summary>
    public string SuggestFile { get; set; }

    public string TargetLanguage { get; set; } = CultureInfo.CurrentUICulture.EnglishName;

    /// <summary>The texts to translate, as shown.</summary>
    public ObservableCollection<string> Items { get; } = new();

    /// <summary>Where the last translation was saved.</summary>
    public string TranslatedPath { get; private set; }

    public bool IsWhisperUIApp => AppGlobalSettings.IsWhisperUIApp;

    public bool CanDrop => TextContent.IsEmptyItems();

    public SimpleCommand TranslateCommand { get; }
    public SimpleCommand CancelCommand { get; }
    public SimpleCommand EditorCommand { get; }
    public SimpleCommand ConvertCommand { get; }
    public SimpleCommand CloseCommand { get; }
    public SimpleCommand PickFileCommand { get; }

    public TranslatePageViewModel(ILLMChatClient chatClient, INavigation navigation, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        this.chatClient = chatClient;
        this.navigation = navigation;
        this.customEvent = customEvent;
        TranslateCommand = new SimpleCommand(async _ => await TranslateAsync());
        CancelCommand = new SimpleCommand(_ => _translating?.Cancel());
        EditorCommand = new SimpleCommand(async _ => await GlobalApp.OpenFileAsync(TranslatedPath ?? SuggestFile));
        // Opens a file only when ConvertSubtitle produced one; JSON or non-subtitle sources give
        // null and nothing opens.
        ConvertCommand = new SimpleCommand(async _ => { if (ConvertSubtitle() is string path) await GlobalApp.OpenFileAsync(path); });
        CloseCommand = new SimpleCommand(_ => navigation.TryGoBack());
        PickFileCommand = new SimpleCommand(async _ =>
        {
            var picker = new FileOpenPicker();
            GlobalApp.Initialize(picker);
            foreach (var type in Extensions) picker.FileTypeFilter.Add(type);
            // A cancelled picker yields null and nothing is loaded.
            if (await picker.PickSingleFileAsync() is StorageFile file) await TryAddStorageItem(file);
        });
    }

    /// <summary>The subtitle, transcript JSON or text to translate.</summary>
    public string TextContent
    {
        get => _textContent;
        set
        {
            // Set reports no change for identical text, so reassigning it neither reparses nor
            // resets the shown messages.
            if (!Set(ref _textContent, value)) return;
            Parse();
            RaisePropertyChanged(nameof(CanDrop));
            ResetMessageCallback?.Invoke(Items);
        }
    }

    public async Task TryAddStorageItem(IStorageItem item)
    {
        if (item is StorageFile file && Extensions.Contains(file.FileType.ToLowerInvariant())) await LoadFileAsync(file.Path);
    }

    public async Task LoadFileAsync(string path)
    {
        // SuggestFile decides the folder and name Save uses.
        SuggestFile = path;
        TextContent = await File.ReadAllTextAsync(path);
    }

    bool IsJson => _json != null;

    void Parse()
    {
        Items.Clear();
        _json = null;
        _jsonTexts = null;
        var text = TextContent ?? "";
        // Only text starting with '{' or '[' is tried as JSON; malformed JSON is swallowed and the
        // text falls back to line mode.
        if (text.TrimStart().StartsWith('{') || text.TrimStart().StartsWith('['))
        {
            try { _json = JToken.Parse(text); }
            catch (Newtonsoft.Json.JsonReaderException) { }
        }
        if (IsJson)
        {
            // The recursive path finds every "text" property at any depth, keeping only string
            // values: {"segments":[{"text":"Hi"}]} yields the one item "Hi".
            _jsonTexts = _json.SelectTokens("$..text").OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList();
            foreach (var value in _jsonTexts) Items.Add((string)value);
            return;
        }
        // Line endings are unified first so a CRLF file leaves no '\r' on its lines; Save rejoins
        // them with the platform newline.
        _lines = text.Replace("\r\n", "\n").Split('\n').ToList();
        _textLines = Enumerable.Range(0, _lines.Count).Where(i => IsTextLine(_lines[i])).ToList();
        foreach (var i in _textLines) Items.Add(_lines[i]);
    }

    /// <summary>A line to translate: not blank, not a cue number, time or header of a subtitle.</summary>
    public static bool IsTextLine(string line) =>
        !string.IsNullOrWhiteSpace(line) && !line.Contains("-->") && !int.TryParse(line.Trim(), out _)
        && !line.StartsWith("WEBVTT") && !line.StartsWith("NOTE");

    public async Task TranslateAsync()
    {
        // With no items, or while a run is in progress, nothing happens, so two runs never
        // interleave their writes.
        if (Items.Count == 0 || IsBusy) return;
        using var busy = MakeBusy();
        using var op = customEvent.StartOp("TranslatePageViewModel_Translate");
        _translating = new CancellationTokenSource();
        var instruction = Llama2ChatPageViewModel.TranslationInstruction(null, TargetLanguage);
        try
        {
            for (var k = 0; k < Items.Count; k++)
            {
                // Each item is a separate request with the same system instruction, so the model
                // never sees neighbouring lines; the reply is trimmed.
                var translated = (await chatClient.AskAsync([new("system", instruction), new("user", Items[k])], _translating.Token)).Trim();
                Items[k] = translated;
                // Writing into the JSON token or the source line keeps the structure, so Save only
                // has to serialize it.
                if (IsJson) _jsonTexts[k].Value = translated;
                else _lines[_textLines[k]] = translated;
            }
        }
        catch (OperationCanceledException) { }
        // Also runs after cancellation, so a partial translation is saved with the remaining items
        // still in the source language. Any other exception leaves the method before saving.
        TranslatedPath = Save();
    }

    /// <summary>Writes the text as translated so far beside the source (or in Documents), named with the language.</summary>
    string Save()
    {
        // A name that is not a full path, such as a transcription's name, sends the file to
        // Documents; Path.IsPathRooted is false for null as well.
        var folder = Path.IsPathRooted(SuggestFile) ? Path.GetDirectoryName(SuggestFile) : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        var name = Path.GetFileNameWithoutExtension(SuggestFile).IfEmptyUse("transcript");
        var extension = IsJson ? ".json" : Path.GetExtension(SuggestFile).IfEmptyUse(".txt");
        // E.g. "movie.srt" translated to "French" becomes "movie.French.srt"; JSON always ends in
        // ".json".
        var path = Path.Combine(folder, $"{name}.{TargetLanguage}{extension}");
        File.WriteAllText(path, IsJson ? _json.ToString() : string.Join(Environment.NewLine, _lines));
        return path;
    }

    /// <summary>Saves the (translated) subtitle in the other format, SRT to VTT or VTT to SRT; returns the new file.</summary>
    public string ConvertSubtitle()
    {
        // The output is named after the translation when there is one, while the lines come from
        // the text currently in _lines.
        var source = TranslatedPath ?? SuggestFile;
        var extension = Path.GetExtension(source)?.ToLowerInvariant();
        if (IsJson || (extension != ".srt" && extension != ".vtt")) return null;
        var converted = new List<string>();
        var cue = 0;
        // SRT to VTT adds the WEBVTT header that VTT needs; VTT to SRT drops it below.
        if (extension == ".srt") converted.Add("WEBVTT");
        foreach (var line in _lines)
        {
            // SRT cue numbers are dropped on the way to VTT.
            if (extension == ".srt" && int.TryParse(line.Trim(), out _)) continue;
            if (extension == ".vtt" && line.StartsWith("WEBVTT")) continue;
            if (line.Contains("-->"))
            {
                if (extension == ".srt") converted.Add("");
                else converted.Add((++cue).ToString());
                // The times swap their decimal separator: SRT's "00:00:01,500" becomes VTT's
                // "00:00:01.500", and back.
                converted.Add(extension == ".srt" ? line.Replace(',', '.') : line.Replace('.', ','));
                continue;
            }
            // From SRT the original blank lines are dropped, since a blank already precedes each
            // timing; from VTT every other line is kept.
            if (extension == ".vtt" || line.Length > 0) converted.Add(line);
        }
        var path = Path.ChangeExtension(source, extension == ".srt" ? ".vtt" : ".srt");
        // Trimming removes the whitespace at both ends, and the file ends with a single newline.
        File.WriteAllText(path, string.Join(Environment.NewLine, converted).Trim() + Environment.NewLine);
        return path;
    }
}
