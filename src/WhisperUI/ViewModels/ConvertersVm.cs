using System;
using Microsoft.UI.Xaml.Data;

namespace WhisperUI;

public class TimeSpanDouble : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is TimeSpan ts)
        {
            return ts.TotalSeconds * HalfTick.TimelineScale;
        }
        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}

public class TimeSpanTick : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is TimeSpan ts)
        {
            if (HalfTick.TimelineScale < 25.0)
            {
                if (ts.Seconds == 0)
                {
                    if (ts.Minutes == 0 && ts.Hours == 0)
                    {
                        return $"0s";
                    }
                    else if (ts.Hours == 0)
                    {
                        return $"{ts.Minutes}m";
                    }
                    else
                    {
                        return $"{ts.Hours}h {ts.Minutes}m";
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                if (ts < TimeSpan.FromSeconds(60))
                {
                    if (ts == TimeSpan.Zero)
                    {
                        return $"0s";
                    }
                    return ts.ToString($"s\\s");
                }
                else if (ts < TimeSpan.FromMinutes(60))
                {
                    return ts.ToString(@"m\m\ s\s");
                }
                else
                {
                    return $"{(int)ts.TotalHours}h {ts.Minutes}m {ts.Seconds}s";
                }
            }
        }
        throw new NotImplementedException();
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
