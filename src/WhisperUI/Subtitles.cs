using CLIWrap.Common.WhisperNet.Whisper.net;

namespace WhisperUI;

/// <summary>Writes transcribed segments as SRT or WebVTT subtitles.</summary>
public static class Subtitles
{
    /// <summary>The subtitle file text in the format ("SRT" or "VTT"), each cue's text wrapped at maxLength characters (0: no wrapping).</summary>
    public static string Write(IEnumerable<WhisperSegment> segments, string format, int maxLength)
    {
        var vtt = string.Equals(format, "VTT", StringComparison.OrdinalIgnoreCase);
        var text = new System.Text.StringBuilder(vtt ? "WEBVTT\n\n" : "");
        int index = 1;
        foreach (var s in segments)
        {
            if (!vtt) text.Append(index++).Append('\n');
            text.Append(Stamp(s.Start, vtt)).Append(" --> ").Append(Stamp(s.End, vtt)).Append('\n');
            foreach (var line in SplitLines(s.Text.Trim(), maxLength)) text.Append(line).Append('\n');
            text.Append('\n');
        }
        return text.ToString();
    }

    static string Stamp(TimeSpan t, bool vtt) => $"{(int)t.TotalHours:00}:{t.Minutes:00}:{t.Seconds:00}{(vtt ? '.' : ',')}{t.Milliseconds:000}";

    /// <summary>Words gathered into lines of at most maxLength characters; a longer word stands alone.</summary>
    public static List<string> SplitLines(string text, int maxLength)
    {
        if (maxLength <= 0) return new() { text };
        var lines = new List<string>();
        var line = "";
        foreach (var word in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            if (line.Length > 0 && line.Length + 1 + word.Length > maxLength)
            {
                lines.Add(line);
                line = "";
            }
            line = line.Length == 0 ? word : line + " " + word;
        }
        if (line.Length > 0) lines.Add(line);
        return lines;
    }
}
