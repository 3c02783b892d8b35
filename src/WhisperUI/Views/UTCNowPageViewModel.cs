using System.Collections.ObjectModel;
using System.Globalization;
using dalnefen.Toolkit14;
using WhisperUI.Models;

namespace WhisperUI;

/// <summary>A UTC clock ticking each second, the time in common formats, copy, and pin the window on top.</summary>
public class UTCNowPageViewModel : ViewModelBase
{
    static readonly (string Name, bool Primary, Func<DateTime, string> Format)[] Formats =
    {
        ("ISO 8601", true, t => t.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)),
        ("Unix timestamp", true, t => new DateTimeOffset(t).ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture)),
        ("Unix milliseconds", false, t => new DateTimeOffset(t).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture)),
        ("RFC 1123", false, t => t.ToString("R", CultureInfo.InvariantCulture)),
        ("Sortable", false, t => t.ToString("u", CultureInfo.InvariantCulture)),
        ("Round trip", false, t => t.ToString("O", CultureInfo.InvariantCulture)),
        ("Day of year", false, t => t.DayOfYear.ToString(CultureInfo.InvariantCulture)),
        ("ISO week", false, t => $"{ISOWeek.GetYear(t)}-W{ISOWeek.GetWeekOfYear(t):00}"),
    };

    readonly ICustomEvent _customEvent;
    Timer _timer;
    bool _isPinnedToTop, _is24HourFormat = true;
    string _displayTime, _displayDate;
    DateTime _now;

    public UTCNowPageViewModel(ICustomEvent customEvent)
    {
        _customEvent = customEvent;
        UseLocalDispather = true;
        TimeFormats = new(Formats.Select(f => new TimeFormatItem { FormatName = f.Name, IsPrimary = f.Primary }));
        TogglePinToTopCommand = new SimpleCommand(_ =>
        {
            IsPinnedToTop = !IsPinnedToTop;
            GlobalApp.SetAlwaysOnTop(IsPinnedToTop);
        });
        CopyAllFormatsCommand = new SimpleCommand(_ => TimeFormatItem.CopyText(AllFormatsText));
    }

    /// <summary>Raised on the UI thread each second with the UTC time, for the clock's hands.</summary>
    public event Action<DateTime> ClockUpdated;

    public ObservableCollection<TimeFormatItem> TimeFormats { get; }

    public SimpleCommand TogglePinToTopCommand { get; }

    public SimpleCommand CopyAllFormatsCommand { get; }

    public bool IsPinnedToTop { get => _isPinnedToTop; set => Set(ref _isPinnedToTop, value); }

    public bool Is24HourFormat
    {
        get => _is24HourFormat;
        set
        {
            if (Set(ref _is24HourFormat, value)) Update(_now);
        }
    }

    public string DisplayTime { get => _displayTime; private set => Set(ref _displayTime, value); }

    public string DisplayDate { get => _displayDate; private set => Set(ref _displayDate, value); }

    /// <summary>Every format as "name: value" lines.</summary>
    public string AllFormatsText => string.Join(Environment.NewLine, TimeFormats.Select(f => $"{f.FormatName}: {f.FormatValue}"));

    public override Task LoadAsync()
    {
        _customEvent.TrackView(nameof(UTCNowPageViewModel));
        Update(DateTime.UtcNow);
        _timer ??= new Timer(_ => IOC.RunAtUI(() =>
        {
            var now = DateTime.UtcNow;
            Update(now);
            ClockUpdated?.Invoke(now);
        }), null, TimeSpan.FromMilliseconds(1000 - DateTime.UtcNow.Millisecond), TimeSpan.FromSeconds(1));
        return Task.CompletedTask;
    }

    public void StopTimer()
    {
        _timer?.Dispose();
        _timer = null;
    }

    /// <summary>Shows the UTC time: the clock's text and every format.</summary>
    public void Update(DateTime utc)
    {
        _now = utc;
        DisplayTime = utc.ToString(Is24HourFormat ? "HH:mm:ss" : "hh:mm:ss tt", CultureInfo.InvariantCulture);
        DisplayDate = utc.ToString("dddd, MMMM d, yyyy", CultureInfo.InvariantCulture);
        for (int i = 0; i < Formats.Length; i++)
            TimeFormats[i].FormatValue = Formats[i].Format(utc);
    }
}
