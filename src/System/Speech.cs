namespace System;

public static partial class SystemExtension
{
    /// <summary>A new file name in the temp folder with the given extension ("wav" or ".wav").</summary>
    public static string GetTmpFileWithExtension(this string extension) =>
        IO.Path.Combine(IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + extension.TrimStart('.'));
}
