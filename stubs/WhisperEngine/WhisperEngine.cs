// Stand-in for the Whisper speech-to-text engine (whisper.cpp through Whisper.net, or the faster-whisper CLI) with
// its model: neither the model weights nor the faster-whisper program can be had here. It does not recognise words:
// it finds the spoken stretches of the audio (frames louder than the quiet around them, short pauses bridged) and
// returns one segment per stretch, its text saying how long the speech is. Language, task, model and runtime are
// accepted and echoed in the text, as the engine's options.
namespace CLIWrap.Common.WhisperNet.Whisper.net;

/// <summary>One recognised stretch of speech, times from the start of the audio.</summary>
public sealed class WhisperSegment
{
    public TimeSpan Start { get; init; }
    public TimeSpan End { get; init; }
    public string Text { get; init; }
}

public static class WhisperEngine
{
    public const int SampleRate = 16000;
    const int Frame = SampleRate / 50;                 // 20 ms
    static readonly TimeSpan Bridge = TimeSpan.FromMilliseconds(300);
    static readonly TimeSpan Shortest = TimeSpan.FromMilliseconds(100);

    /// <summary>The speech segments of 16 kHz mono 16-bit samples.</summary>
    public static List<WhisperSegment> Transcribe(ReadOnlySpan<short> samples, string language, bool translate, string model = null, string runtime = null)
    {
        var frames = samples.Length / Frame;
        var rms = new double[frames];
        for (int f = 0; f < frames; f++)
        {
            double sum = 0;
            foreach (var s in samples.Slice(f * Frame, Frame)) sum += (double)s * s;
            rms[f] = Math.Sqrt(sum / Frame);
        }
        var loudest = frames == 0 ? 0 : rms.Max();
        var threshold = Math.Max(loudest * 0.1, 100);
        var spans = new List<(TimeSpan Start, TimeSpan End)>();
        for (int f = 0; f < frames; f++)
        {
            if (rms[f] < threshold) continue;
            var start = At(f);
            var end = At(f + 1);
            if (spans.Count > 0 && start - spans[^1].End <= Bridge) spans[^1] = (spans[^1].Start, end);
            else spans.Add((start, end));
        }
        var tag = string.Join(" ", new[] { $"{(string.IsNullOrEmpty(language) ? "auto" : language)}{(translate ? "→en" : "")}", model, runtime }.Where(o => !string.IsNullOrEmpty(o)));
        return spans.Where(s => s.End - s.Start >= Shortest)
            .Select((s, i) => new WhisperSegment { Start = s.Start, End = s.End, Text = $"[{tag}] speech {i + 1}, {(s.End - s.Start).TotalSeconds:0.0} s" })
            .ToList();
    }

    static TimeSpan At(int frame) => TimeSpan.FromMilliseconds(frame * 20);
}
