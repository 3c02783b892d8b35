namespace System;

public static partial class SystemExtension
{
    /// <summary>A new file name in the temp folder with the given extension ("wav" or ".wav").</summary>
    public static string GetTmpFileWithExtension(this string extension) =>
        IO.Path.Combine(IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + extension.TrimStart('.'));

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
