using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>RelativeProgressBar's state: the status text, the elapsed time and the expected duration (the last run's).</summary>
public class RelativeProgressBarViewModel(ICustomEvent customEvent) : ViewModelBase
{
    string _status;
    string _currentTime;

    public ICustomEvent CustomEvent { get; } = customEvent;

    public string Status
    {
        get => _status;
        set => Set(ref _status, value);
    }

    /// <summary>The elapsed time of the running operation; empty when none runs.</summary>
    public string CurrentTime
    {
        get => _currentTime;
        set => Set(ref _currentTime, value);
    }

    /// <summary>How long the operation is expected to take: the duration of the last run, 10 s at first.</summary>
    public TimeSpan CurrentDuration { get; set; } = TimeSpan.FromSeconds(10);

    public string DurationTime => Format(CurrentDuration);

    public void UpdateCurrentTime(TimeSpan? elapsed) => CurrentTime = elapsed is { } e ? Format(e) : string.Empty;

    static string Format(TimeSpan time) => time.ToString(time.TotalHours >= 1 ? @"h\:mm\:ss" : @"mm\:ss\.f");
}
