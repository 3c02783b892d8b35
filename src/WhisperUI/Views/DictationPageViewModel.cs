/*
 * Turns speech into lines of text, from a capture device or from an audio file. LoadAsync starts
 * the local streaming server, shows its address and, on Windows, lists the capture devices once;
 * clicking an entry selects it. RecordAsync feeds samples to the single StreamTranscriber, either
 * from the capture callback or from the file in one-second chunks. It appends each finished line
 * to Texts on the UI thread, then feeds a second of silence to close the last line. StopCommand
 * cancels the running dictation, and ResetCommand clears the text and the transcriber.
 */
using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using WhisperUI.HttpStartServers;
using Windows.Devices.Enumeration;
using Windows.Storage.Pickers;

namespace WhisperUI;

/// <summary>A sound source of the dictation page: a capture device, or a file (IsFile) that is dictated as if spoken.</summary>
public class AudioDevice
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public bool? IsWorkingDevice { get; set; }
    public bool IsFile { get; set; }
    public SimpleCommand ClickCommand { get; set; }
}

/// <summary>Dictation: records from a device (or plays a file through) the streaming transcriber, a line per pause;
/// its page also starts the local streaming-Whisper server and shows its address.</summary>
[Singleton]
public class DictationPageViewModel : ViewModelBase
{
    readonly ICustomEvent customEvent;
    readonly IAppSettings appSettings;
    /// <summary>
    /// One transcriber serves the page's whole lifetime; ResetCommand calls its Reset.
    /// </summary>
    readonly StreamTranscriber transcriber = new();
    CancellationTokenSource _cancel;

    public Func<XamlRoot> GetXamlRootCallback;

    public ObservableCollection<AudioDevice> Devices { get; } = new();

    /// <summary>Sources that are actions: pick a file.</summary>
    public ObservableCollection<AudioDevice> ActionItems { get; } = new();

    public ObservableCollection<string> Texts { get; } = new();

    public SimpleCommand RecodingCommand { get; }
    public SimpleCommand StopCommand { get; }
    public SimpleCommand ResetCommand { get; }

    public DictationPageViewModel(ICustomEvent customEvent, IAppSettings appSettings)
    {
        this.customEvent = customEvent;
        this.appSettings = appSettings;
        UseLocalDispather = true;
        RecodingCommand = new SimpleCommand(async _ => await RecordAsync());
        // Cancelling ends the capture or the file loop, and RecordAsync then resets the recording
        // flags.
        StopCommand = new SimpleCommand(_ => _cancel?.Cancel());
        // Clears both the shown lines and the transcriber, so the next dictation starts fresh.
        ResetCommand = new SimpleCommand(_ => { Texts.Clear(); transcriber.Reset(); });
        ActionItems.Add(new AudioDevice { Name = "Dictation_File".Translate(), Description = "Dictation_FileDescription".Translate(), ClickCommand = new SimpleCommand(async _ => await PickFileAsync()) });
    }

    AudioDevice _selectedItem;
    public AudioDevice SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

    bool _isRecording;
    public bool IsRecording { get => _isRecording; set => Set(ref _isRecording, value); }

    bool _isIndeterminate;
    public bool IsIndeterminate { get => _isIndeterminate; set => Set(ref _isIndeterminate, value); }

    bool _shouldShowProgrossBar;
    public bool ShouldShowProgrossBar { get => _shouldShowProgrossBar; set => Set(ref _shouldShowProgrossBar, value); }

    double _percentage;
    public double Percentage { get => _percentage; set => Set(ref _percentage, value); }

    string _appHost;
    /// <summary>The address of the local streaming-Whisper server.</summary>
    public string AppHost { get => _appHost; set => Set(ref _appHost, value); }

    /// <summary>Starts the local server and lists the capture devices (Windows' device API: none elsewhere).</summary>
    public override async Task LoadAsync()
    {
        using var _ = MakeBusy();
        // Called on every load with the configured port; the returned Url is the address the page
        // shows.
        AppHost = StreamWhisperHttpStartServerMini.StartGlobal(appSettings.StreamWhisperPort).Url;
        // The device list is filled only once. Off Windows it stays empty, and only the file
        // action is offered.
        if (Devices.Count > 0 || !OperatingSystem.IsWindows()) return;
        try
        {
            var defaultId = Windows.Media.Devices.MediaDevice.GetDefaultAudioCaptureId(Windows.Media.Devices.AudioDeviceRole.Default);
            foreach (var d in await DeviceInformation.FindAllAsync(DeviceClass.AudioCapture))
            {
                // A disabled device is labelled through Description, and IsWorkingDevice marks the
                // system's default capture device.
                var device = new AudioDevice { Id = d.Id, Name = d.Name, Description = d.IsEnabled ? null : "Dictation_Disabled".Translate(), IsWorkingDevice = d.Id == defaultId };
                device.ClickCommand = new SimpleCommand(_ => SelectedItem = device);
                Devices.Add(device);
            }
        }
        catch (Exception e)
        {
            customEvent.TrackError(e);
        }
    }

    async Task PickFileAsync()
    {
        // The file's path goes in Id, which RecordAsync passes to DictateFileAsync as the path.
        if (await GlobalApp.PickFilePathAsync(PickerLocationId.MusicLibrary, "*") is { } path) SelectedItem = new AudioDevice { Id = path, Name = Path.GetFileName(path), IsFile = true };
    }

    void Add((List<string> Lines, string Live) heard)
    {
        // Only the finished lines are shown; the Live part is not used here. The lines are added
        // on the UI thread because Add is also called from the capture callback.
        IOC.RunAtUI(() => Texts.AddRange(heard.Lines));
    }

    /// <summary>Dictates from the selected source until it ends or Stop.</summary>
    public async Task RecordAsync()
    {
        // Ignored with no source or while a dictation runs, so only one token source is in use at
        // a time.
        if (SelectedItem == null || IsRecording) return;
        using var op = customEvent.StartOp(nameof(DictationPageViewModel) + "_" + nameof(RecordAsync));
        _cancel = new CancellationTokenSource();
        IsRecording = ShouldShowProgrossBar = true;
        // A device has no known length, so its bar is indeterminate; a file reports Percentage
        // instead.
        IsIndeterminate = !SelectedItem.IsFile;
        try
        {
            if (SelectedItem.IsFile) await DictateFileAsync(SelectedItem.Id, _cancel.Token);
            else await AudioCapture.RecordAsync(SelectedItem.Id, samples => Add(transcriber.Feed(samples)), _cancel.Token);
            // After the source ends, a second of silence closes the line still being spoken. For a
            // file, Stop only ends the loop, so this flush runs then too.
            Add(transcriber.Feed(new short[WhisperEngineSilence]));
        }
        finally
        {
            // Done in finally so the page leaves recording mode even when capture or reading
            // throws.
            IsRecording = ShouldShowProgrossBar = IsIndeterminate = false;
        }
    }

    /// <summary>A second of silence: it ends the line being spoken.</summary>
    const int WhisperEngineSilence = CLIWrap.Common.WhisperNet.Whisper.net.WhisperEngine.SampleRate;

    async Task DictateFileAsync(string path, CancellationToken token)
    {
        // A file that yields no samples counts as empty: the loop doesn't run and only the silence
        // flush follows.
        var samples = await CLIToolBox.ReadSamplesAsync(path) ?? Array.Empty<short>();
        // For example, 2.5 seconds of samples are fed as chunks of 1, 1 and 0.5 seconds, with
        // Percentage at 40, 80 and 100.
        for (int at = 0; at < samples.Length && !token.IsCancellationRequested; at += WhisperEngineSilence)
        {
            var part = samples.AsMemory(at, Math.Min(WhisperEngineSilence, samples.Length - at));
            Add(transcriber.Feed(part.Span));
            Percentage = 100.0 * (at + part.Length) / samples.Length;
        }
    }

}
