using System.Collections.ObjectModel;
using System.Collections.Specialized;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>The timeline of a TTS project: places each block (after the one before it, or where it was dragged), the
/// ruler, a marker to step and play through the blocks, and the export of all the speech mixed into one WAV.</summary>
public class TimelineBlocksControlViewModel : ViewModelBase
{
    readonly IMediaPlayerInstance mediaPlayerInstance;
    ObservableCollection<TTSMessageBlock> _messages;

    public Func<XamlRoot> GetXamlRootCallback;

    public event EventHandler<TTSMessageBlock> TimelineMarkerUpdated;

    public SimpleCommand ExportCommand { get; }
    public SimpleCommand SelectPreviousCommand { get; }
    public SimpleCommand SelectNextCommand { get; }
    public SimpleCommand TogglePlayPauseCommand { get; }

    public TimelineBlocksControlViewModel(IMediaPlayerInstance mediaPlayerInstance)
    {
        this.mediaPlayerInstance = mediaPlayerInstance;
        ExportCommand = new SimpleCommand(async _ => await ExportAsync());
        SelectPreviousCommand = new SimpleCommand(_ => Select(-1));
        SelectNextCommand = new SimpleCommand(_ => Select(1));
        TogglePlayPauseCommand = new SimpleCommand(_ => TogglePlayPause());
    }

    /// <summary>The project's blocks; a change of the list or of a block's length or place arranges them again.</summary>
    public ObservableCollection<TTSMessageBlock> Messages
    {
        get => _messages;
        set
        {
            if (_messages != null) _messages.CollectionChanged -= OnMessagesChanged;
            Set(ref _messages, value);
            if (_messages != null) _messages.CollectionChanged += OnMessagesChanged;
            foreach (var block in _messages ?? new()) Watch(block);
        }
    }

    void OnMessagesChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (TTSMessageBlock block in e.NewItems ?? Array.Empty<TTSMessageBlock>()) Watch(block);
        Arrange();
    }

    void Watch(TTSMessageBlock block)
    {
        block.PropertyChanged -= OnBlockChanged;
        block.PropertyChanged += OnBlockChanged;
    }

    void OnBlockChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(TTSMessageBlock.Duration) or nameof(TTSMessageBlock.TranslateX)) Arrange();
    }

    public ObservableCollection<HalfTick> HalfTicks { get; } = new();

    double _containerWidth;
    public double ContainerWidth { get => _containerWidth; set => Set(ref _containerWidth, value); }

    public TTSMessageBlock TimelineMarkerCurrentBlock { get; private set; }

    TimeSpan _timelineMarkerPosition;
    /// <summary>The marker's place inside the current block.</summary>
    public TimeSpan TimelineMarkerPosition { get => _timelineMarkerPosition; set => Set(ref _timelineMarkerPosition, value); }

    bool _isPlaying;
    public bool IsPlaying { get => _isPlaying; set => Set(ref _isPlaying, value); }

    double _ttsVolume = 100;
    /// <summary>The playback volume, 0 to 100.</summary>
    public double TTSVolume
    {
        get => _ttsVolume;
        set { if (Set(ref _ttsVolume, value)) mediaPlayerInstance.Volume = value / 100; }
    }

    public override Task LoadAsync()
    {
        Arrange();
        return Task.CompletedTask;
    }

    /// <summary>Each block starts where it was dragged to, else when the block before it ends.</summary>
    public void Arrange()
    {
        var end = TimeSpan.Zero;
        foreach (var block in Messages ?? new())
        {
            block.TranformedStartTime = block.TranslateX != 0 ? TimeSpan.FromSeconds(block.TranslateX / HalfTick.TimelineScale) : end;
            block.ArrangePosition = block.TranformedStartTime.TotalSeconds * HalfTick.TimelineScale;
            end = block.TranformedStartTime + block.Duration;
        }
        RaisePropertyChanged("RaiseMessageChanged");
    }

    /// <summary>A tick each half second up to the end of the last block, and a few seconds more.</summary>
    public void RebuildHalfTicks()
    {
        var end = (Messages ?? new()).Select(b => b.TranformedStartTime + b.Duration).DefaultIfEmpty(TimeSpan.Zero).Max() + TimeSpan.FromSeconds(5);
        HalfTicks.Clear();
        for (var t = TimeSpan.Zero; t <= end; t += TimeSpan.FromSeconds(0.5)) HalfTicks.Add(new HalfTick { Time = t });
        ContainerWidth = end.TotalSeconds * HalfTick.TimelineScale;
    }

    void Select(int step)
    {
        if (Messages == null || Messages.Count == 0) return;
        var index = TimelineMarkerCurrentBlock == null ? 0 : Math.Clamp(Messages.IndexOf(TimelineMarkerCurrentBlock) + step, 0, Messages.Count - 1);
        TimelineMarkerCurrentBlock = Messages[index];
        TimelineMarkerPosition = TimeSpan.Zero;
        TimelineMarkerUpdated?.Invoke(this, TimelineMarkerCurrentBlock);
    }

    void TogglePlayPause()
    {
        if (IsPlaying)
        {
            mediaPlayerInstance.Pause();
            IsPlaying = false;
            return;
        }
        if (TimelineMarkerCurrentBlock == null) Select(0);
        if (TimelineMarkerCurrentBlock?.ActiveFileName.IsNotEmptyItems() != true) return;
        mediaPlayerInstance.Play(TimelineMarkerCurrentBlock.ActiveFileName);
        IsPlaying = true;
    }

    /// <summary>Mixes the speech of every block at its start into one 16 kHz WAV; false when no block has speech.</summary>
    public async Task<bool> MixAsync(string destPath)
    {
        var mix = new List<int>();
        foreach (var block in (Messages ?? new()).Where(b => b.ActiveFileName.IsNotEmptyItems() && File.Exists(b.ActiveFileName)))
        {
            var samples = await CLIToolBox.ReadSamplesAsync(block.ActiveFileName);
            if (samples == null) continue;
            var at = (int)(block.TranformedStartTime.TotalSeconds * CLIWrap.Common.WhisperNet.Whisper.net.WhisperEngine.SampleRate);
            while (mix.Count < at + samples.Length) mix.Add(0);
            for (int i = 0; i < samples.Length; i++) mix[at + i] += samples[i];
        }
        if (mix.Count == 0) return false;
        CLIToolBox.WriteWav(destPath, mix.Select(s => (short)Math.Clamp(s, short.MinValue, short.MaxValue)).ToArray());
        return true;
    }

    async Task ExportAsync()
    {
        using var _ = MakeBusy();
        if (await GlobalApp.PickSavePathAsync("TTS", "WAV", ".wav") is { } path) await MixAsync(path);
    }
}
