namespace WhisperUI;

/// <summary>What the flavours share.</summary>
public static partial class ApplicationShared
{
    /// <summary>The running app's name: the text of "AppName_{flavour}", else the flavour's name.</summary>
    public static string UpdateAppName()
    {
        var flavour = typeof(AppGlobalSettings).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
            .FirstOrDefault(p => p.PropertyType == typeof(bool) && p.Name.StartsWith("Is") && p.Name.EndsWith("App") && (bool)p.GetValue(null))
            ?.Name[2..^3] ?? "WhisperUI";
        var key = $"AppName_{flavour}";
        var name = Extension.Translate(key);
        return name == key ? flavour : name;
    }
}

public static partial class AppGlobalSettings
{
    /// <summary>The Studio flavours, the Media Info Probe, the Stable Diffusion and face apps and the AI FFmpeg app open HeicShellPage.</summary>
    static readonly int ImagesAndVideoRootPages = AddRootPage(() => IsHeicStudioApp || IsAacStudioApp || IsHevcStudioApp || IsImageConversionStudioApp
        || IsMediaInfoProbeApp || IsStableDiffusionApp || IsBatchPhotoFaceChangerApp || IsPhotoVideoColorizerApp || IsAIPhotoVideoEnhancerApp
        || IsAIFFmpegApp,
        typeof(HeicShellPage));
}
