/*
 * Makes a subtitle file for a media file picked from disk. LoadAsync fills the option lists once
 * and sets the defaults, and PickFileAsync sets SelectedItem. GenerateAsync reads the audio
 * samples and transcribes them in chunks of SelectedSegmentFileTime seconds on a worker thread. It
 * shifts each chunk's segments by the chunk's start and writes SRT or VTT beside the source.
 * Percentage, ETA and the busy flags change between chunks; StopCommand cancels through _cancel,
 * and IsRecording keeps a second run from starting while one is active.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using CLIWrap.Common.WhisperNet.Whisper.net;
using dalnefen.Toolkit14;
using Windows.Storage.Pickers;

namespace WhisperUI.Apps.WhisperUI;

/// <summary>A media file the subtitles are made for.</summary>
public class SubtitleSourceItem
{
    public string Id { get; set; }
}

/// <summary>Subtitles (SRT or VTT) for a media file: its sound is transcribed segment by segment, with progress and ETA,
/// and the file is written beside the source.</summary>
[Singleton]
public class SubtitleGeneratorViewModel : ViewModelBase
{
    readonly ICustomEvent customEvent;
    /// <summary>
    /// A new source is made for each run, so a Stop applies only to the current run.
    /// </summary>
    CancellationTokenSource _cancel;

    public Func<XamlRoot> GetXamlRootCallback;

    public SimpleCommand PickLocalFileCommand { get; }
    public SimpleCommand RecodingCommand { get; }
    public SimpleCommand StopCommand { get; }

    public ObservableCollection<int> SegmentFileTimes { get; } = new();
    public ObservableCollection<string> SubtitleFormats { get; } = new();
    public ObservableCollection<string> SourceLanguages { get; } = new();
    public ObservableCollection<string> Options { get; } = new();
    public ObservableCollection<int> MaxLength { get; } = new();
    public ObservableCollection<string> Runtimes { get; } = new();

    public SubtitleGeneratorViewModel(ICustomEvent customEvent)
    {
        this.customEvent = customEvent;
        UseLocalDispather = true;
        PickLocalFileCommand = new SimpleCommand(async _ => await PickFileAsync());
        RecodingCommand = new SimpleCommand(async _ => await GenerateAsync());
        StopCommand = new SimpleCommand(_ => _cancel?.Cancel());
    }

    public int SelectedSegmentFileTime { get; set; }
    public string SelectedSubtitleFormat { get; set; }
    public string SelectedSourceLanguage { get; set; }
    public string SelectedOption { get; set; }
    public int SelectedMaxLength { get; set; }
    public string SelectedRuntime { get; set; }
    public bool WhisperTaskTranslate { get; set; }

    SubtitleSourceItem _selectedItem;
    public SubtitleSourceItem SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

    string _eta;
    public string ETA { get => _eta; set => Set(ref _eta, value); }

    double _percentage;
    public double Percentage { get => _percentage; set => Set(ref _percentage, value); }

    bool _isIndeterminate;
    public bool IsIndeterminate { get => _isIndeterminate; set => Set(ref _isIndeterminate, value); }

    bool _shouldShowProgrossBar;
    public bool ShouldShowProgrossBar { get => _shouldShowProgrossBar; set => Set(ref _shouldShowProgrossBar, value); }

    bool _isRecording;
    public bool IsRecording { get => _isRecording; set => Set(ref _isRecording, value); }

    bool _alwaysOnTop;
    public bool AlwaysOnTop
    {
        get => _alwaysOnTop;
        set
        {
            if (Set(ref _alwaysOnTop, value)) GlobalApp.SetAlwaysOnTop(value);
        }
    }

    public override Task LoadAsync()
    {
        // The lists are filled only once; a repeated call would otherwise append duplicates and
        // reset the user's selections.
        if (SubtitleFormats.Count > 0) return Task.CompletedTask;
        foreach (var s in new[] { 30, 60, 120, 300 }) SegmentFileTimes.Add(s);
        foreach (var f in new[] { "SRT", "VTT" }) SubtitleFormats.Add(f);
        foreach (var l in new[] { "auto", "en", "zh", "es", "fr", "de", "ja", "ko", "ru", "pt", "it" }) SourceLanguages.Add(l);
        foreach (var o in new[] { "tiny", "small", "medium" }) Options.Add(o);
        foreach (var m in new[] { 0, 32, 42, 84 }) MaxLength.Add(m);
        foreach (var r in new[] { "CPU", "GPU" }) Runtimes.Add(r);
        SelectedSegmentFileTime = 60;
        SelectedSubtitleFormat = "SRT";
        SelectedSourceLanguage = "auto";
        SelectedOption = global::WhisperUI.AppGlobalSettings.FasterWhisperModelName.IfEmptyUse("small");
        SelectedMaxLength = 42;
        SelectedRuntime = "CPU";
        // The Selected properties raise no notification of their own, so an empty name asks
        // bindings to refresh every property at once.
        RaisePropertyChanged(string.Empty);
        return Task.CompletedTask;
    }

    async Task PickFileAsync()
    {
        // The "*" filter allows any file; a cancelled pick keeps the current selection.
        if (await GlobalApp.PickFilePathAsync(PickerLocationId.VideosLibrary, "*") is { } path) SelectedItem = new SubtitleSourceItem { Id = path };
    }

    /// <summary>Writes the subtitles of SelectedItem beside it; returns their path, or null when stopped or unreadable.</summary>
    public async Task<string> GenerateAsync()
    {
        // Returns null without doing anything when no file is selected or a run is already in
        // progress.
        if (SelectedItem?.Id.IsNotEmptyItems() != true || IsRecording) return null;
        // The operation is disposed when the method returns, whichever path it takes.
        using var _ = customEvent.StartOp(nameof(SubtitleGeneratorViewModel) + "_" + nameof(GenerateAsync));
        _cancel = new CancellationTokenSource();
        // The bar is indeterminate while samples are read, because the total length is not known
        // yet.
        IsRecording = ShouldShowProgrossBar = IsIndeterminate = true;
        Percentage = 0;
        try
        {
            var samples = await CLIToolBox.ReadSamplesAsync(SelectedItem.Id);
            // An unreadable file puts the message in ETA, and the finally block still clears the
            // flags.
            if (samples == null) { ETA = "Subtitle_CannotRead".Translate(); return null; }
            IsIndeterminate = false;
            // Math.Max keeps the chunk from being zero, which would make the loop below never
            // advance. A 60-second choice gives 60 × SampleRate samples per chunk.
            var chunk = Math.Max(SelectedSegmentFileTime, 1) * WhisperEngine.SampleRate;
            var segments = new List<WhisperSegment>();
            var watch = Stopwatch.StartNew();
            for (int at = 0; at < samples.Length; at += chunk)
            {
                // Cancellation is checked only between chunks, so a chunk already being
                // transcribed runs to its end.
                _cancel.Token.ThrowIfCancellationRequested();
                var offset = TimeSpan.FromSeconds((double)at / WhisperEngine.SampleRate);
                // The last chunk may be shorter: with 150 seconds of audio and 60-second chunks,
                // it holds the last 30 seconds.
                var part = samples.AsMemory(at, Math.Min(chunk, samples.Length - at));
                // A Memory can be captured by the lambda where a Span cannot; its Span is taken on
                // the worker thread.
                var found = await Task.Run(() => WhisperEngine.Transcribe(part.Span, SelectedSourceLanguage, WhisperTaskTranslate, SelectedOption, SelectedRuntime));
                // The engine's times are relative to the chunk: a segment at 5 s in the chunk that
                // starts at 120 s becomes 125 s.
                segments.AddRange(found.Select(s => new WhisperSegment { Start = s.Start + offset, End = s.End + offset, Text = s.Text }));
                var done = Math.Min(at + chunk, samples.Length);
                Percentage = 100.0 * done / samples.Length;
                // Remaining time is elapsed time per sample done times the samples left. For
                // example, 30 s spent on a quarter of the samples gives 90 s, shown as "00:01:30".
                ETA = TimeSpan.FromSeconds(watch.Elapsed.TotalSeconds / done * (samples.Length - done)).ToString(@"hh\:mm\:ss");
            }
            // "clip.mp4" with "SRT" becomes "clip.srt". WriteAllTextAsync overwrites a file that
            // already has that name.
            var output = Path.ChangeExtension(SelectedItem.Id, SelectedSubtitleFormat.ToLowerInvariant());
            await File.WriteAllTextAsync(output, Subtitles.Write(segments, SelectedSubtitleFormat, SelectedMaxLength));
            ETA = output;
            return output;
        }
        catch (OperationCanceledException)
        {
            // A stopped run writes no file and clears ETA; any other exception leaves the method
            // after the finally block runs.
            ETA = null;
            return null;
        }
        finally
        {
            // Runs on every exit path, so a failed or stopped run never leaves the page marked
            // busy.
            IsRecording = ShouldShowProgrossBar = IsIndeterminate = false;
        }
    }
}
