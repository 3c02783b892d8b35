namespace System;

public static partial class SystemExtension
{
    /// <summary>A new file path in the temp folder with the extension (e.g. "png").</summary>
    public static string GetTmpFileWithExtension(string extension) =>
        IO.Path.Combine(IO.Path.GetTempPath(), $"{Guid.NewGuid():N}.{extension.TrimStart('.')}");
}

public static class TmpFileExtensions
{
    /// <summary>"png".GetTmpFileWithExtension(): see SystemExtension.GetTmpFileWithExtension.</summary>
    public static string GetTmpFileWithExtension(this string extension) => SystemExtension.GetTmpFileWithExtension(extension);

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
