namespace System;

public static partial class ImagesAndVideoExtensions
{
    /// <summary>A byte count as "12.3 MB".</summary>
    public static string ToFileSizeText(this long bytes) => ((double)bytes).ToFileSizeText();

    /// <summary>A byte count in the largest unit that keeps it at least 1 (B, KB, MB, GB, TB, PB; 1024 each), the number
    /// in the format given.</summary>
    public static string ToFileSizeText(this double bytes, string format = "0.#")
    {
        string[] units = ["B", "KB", "MB", "GB", "TB", "PB"];
        var unit = 0;
        for (; Math.Abs(bytes) >= 1024 && unit < units.Length - 1; unit++) bytes /= 1024;
        return $"{bytes.ToString(format)} {units[unit]}";
    }
}
