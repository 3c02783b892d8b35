namespace WhisperUI.Apps.Downloader;

public partial class SubhubPageItemViewModel
{
    /// <summary>The name with the characters a file name cannot hold replaced by '_'.</summary>
    public static string GetValidFileName(string name) =>
        string.Join("_", (name ?? "").Split(Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }).ToArray())).Trim();
}
