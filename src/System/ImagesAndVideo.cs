namespace System;

public static partial class ImagesAndVideoExtensions
{
    /// <summary>A byte count as "12.3 MB".</summary>
    public static string ToFileSizeText(this long bytes)
    {
        string[] units = ["B", "KB", "MB", "GB", "TB"];
        double size = bytes;
        var unit = 0;
        for (; size >= 1024 && unit < units.Length - 1; unit++) size /= 1024;
        return $"{size:0.#} {units[unit]}";
    }
}
