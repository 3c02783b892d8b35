// Stand-in for the LLM that corrects dictated text (no language model can be had here). It does the mechanical part
// of a correction from the text itself: spacing, a capital at the start of each sentence and line, and a full stop
// at the end of a line that has no closing punctuation. It does not fix words or grammar.
using System.Text.RegularExpressions;

namespace TextCorrection;

public static class TextCorrector
{
    public static Task<string> CorrectAsync(string text)
    {
        var lines = (text ?? "").Split('\n').Select(line =>
        {
            var t = Regex.Replace(line.Trim(), @"\s+", " ");
            t = Regex.Replace(t, @"\s+([,.;:!?])", "$1");
            t = Regex.Replace(t, @"(^|[.!?]\s+)(\p{Ll})", m => m.Groups[1].Value + m.Groups[2].Value.ToUpperInvariant());
            return t.Length > 0 && !".!?…".Contains(t[^1]) ? t + "." : t;
        });
        return Task.FromResult(string.Join("\n", lines));
    }
}
