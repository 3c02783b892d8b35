/*
 * Turns dropped or picked media files into subtitle files. Files collect in InputFiles, and
 * GenerateAsync walks a snapshot of them. It transcribes each file through
 * CLIToolBox.TranscribeAsync with the chosen language, task and model, then writes the segments
 * beside the file in the format and line width read from the extra arguments. Each file's command
 * line goes to Commands and each result or failure to Messages, and CancelCommand stops the run
 * between files.
 */
using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using Windows.Storage.Pickers;

namespace WhisperUI;

/// <summary>Subtitles for dropped or picked audio/video files, one faster-whisper run per file (language, translate,
/// the user's extra arguments), written beside each file.</summary>
[Singleton]
public class FasterWhisperPageViewModel : ViewModelBase
{
    readonly ICustomEvent customEvent;
    readonly IMediaPlayerInstance mediaPlayerInstance;
    /// <summary>
    /// Created anew for each run. The cancel command does nothing before the first run.
    /// </summary>
    CancellationTokenSource _cancel;

    public IWindowAccessor WindowAccessor { get; }

    public Func<XamlRoot> GetXamlRootCallback;

    public ObservableCollection<string> InputFiles { get; } = new();

    /// <summary>The log of the runs.</summary>
    public ObservableCollection<string> Messages { get; } = new();

    /// <summary>The faster-whisper command line of each file.</summary>
    public ObservableCollection<string> Commands { get; } = new();

    public ObservableCollection<string> SourceLanguages { get; } = new();

    public SimpleCommand PickLocalFileCommand { get; }
    public SimpleCommand GenerateNowCommand { get; }
    public SimpleCommand CancelCommand { get; }
    public SimpleCommand PlaybackCommand { get; }

    public FasterWhisperPageViewModel(ICustomEvent customEvent, IWindowAccessor windowAccessor, IMediaPlayerInstance mediaPlayerInstance)
    {
        this.customEvent = customEvent;
        this.mediaPlayerInstance = mediaPlayerInstance;
        WindowAccessor = windowAccessor;
        UseLocalDispather = true;
        PickLocalFileCommand = new SimpleCommand(async _ => await PickFilesAsync());
        GenerateNowCommand = new SimpleCommand(async _ => await GenerateAsync());
        CancelCommand = new SimpleCommand(_ => _cancel?.Cancel());
        // Plays only the first input file.
        PlaybackCommand = new SimpleCommand(_ => { if (InputFiles.Count > 0) mediaPlayerInstance.Play(InputFiles[0]); });
    }

    /// <summary>The drop area shows until files are added.</summary>
    public bool CanDrop => InputFiles.Count == 0;

    /// <summary>
    /// Joins all inputs into one line, for example "a.mp3; b.wav".
    /// </summary>
    public string ReferenceAudioPath => string.Join("; ", InputFiles);

    public string SelectedSourceLanguage { get; set; } = "auto";

    public bool TranslateTask { get; set; }

    /// <summary>More faster-whisper options, e.g. "--output_format vtt --max_line_width 42".</summary>
    public string FasterWhisperAdditionalArgs { get; set; }

    public override Task LoadAsync()
    {
        // Filled only once, so repeated loads do not add the list again.
        if (SourceLanguages.Count == 0)
            foreach (var l in new[] { "auto", "en", "zh", "es", "fr", "de", "ja", "ko", "ru", "pt", "it" }) SourceLanguages.Add(l);
        return Task.CompletedTask;
    }

    async Task PickFilesAsync()
    {
        // Picked files are appended without a duplicate check. The computed properties are raised
        // because they read InputFiles.
        foreach (var path in await GlobalApp.PickFilePathsAsync(PickerLocationId.VideosLibrary, "*")) InputFiles.Add(path);
        RaisePropertyChanged(nameof(CanDrop));
        RaisePropertyChanged(nameof(ReferenceAudioPath));
    }

    /// <summary>The value of an option in the extra arguments ("--name value"), or the fallback.</summary>
    public static string Option(string args, string name, string fallback)
    {
        // Words are split on spaces, so a quoted value that contains spaces is cut at its first
        // space.
        var words = (args ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var i = Array.IndexOf(words, "--" + name);
        // With "--output_format vtt --max_line_width 42", max_line_width gives "42". An option
        // that is the last word has no value and gives the fallback.
        return i >= 0 && i + 1 < words.Length ? words[i + 1] : fallback;
    }

    /// <summary>Makes the subtitles of every input file; returns the files written.</summary>
    public async Task<List<string>> GenerateAsync()
    {
        var written = new List<string>();
        // When busy or with no input, returns an empty list without starting a run.
        if (IsBusy || InputFiles.Count == 0) return written;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp(nameof(FasterWhisperPageViewModel) + "_" + nameof(GenerateAsync));
        _cancel = new CancellationTokenSource();
        var format = Option(FasterWhisperAdditionalArgs, "output_format", "srt");
        // A width that is absent or not a number becomes 0.
        var width = int.TryParse(Option(FasterWhisperAdditionalArgs, "max_line_width", "0"), out var w) ? w : 0;
        var model = AppGlobalSettings.FasterWhisperModelName.IfEmptyUse("small");
        // Works on a snapshot, so files added during the run wait for the next one.
        foreach (var file in InputFiles.ToList())
        {
            // Cancellation is checked only before each file. The transcription call itself gets no
            // token.
            if (_cancel.IsCancellationRequested) { Messages.Add("FasterWhisper_Cancelled".Translate()); break; }
            // The logged line includes the extra arguments, but of those only output_format and
            // max_line_width are used here.
            Commands.Add($"faster-whisper \"{file}\" --model {model} --language {SelectedSourceLanguage} --task {(TranslateTask ? "translate" : "transcribe")} {FasterWhisperAdditionalArgs}".TrimEnd());
            var segments = await CLIToolBox.TranscribeAsync(file, SelectedSourceLanguage, TranslateTask, model);
            // Null segments mean the file could not be read, so it is logged and skipped.
            if (segments == null)
            {
                Messages.Add($"{Path.GetFileName(file)}: {"Subtitle_CannotRead".Translate()}");
                continue;
            }
            // For example, talk.mp4 with the format VTT is written to talk.vtt, replacing any file
            // already there.
            var output = Path.ChangeExtension(file, format.ToLowerInvariant());
            await File.WriteAllTextAsync(output, Subtitles.Write(segments, format, width));
            Messages.Add(output);
            written.Add(output);
        }
        return written;
    }
}
