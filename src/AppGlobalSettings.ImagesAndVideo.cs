namespace WhisperUI;

public static partial class AppGlobalSettings
{
    /// <summary>The folder the user picked for the results (the status bar's save location); null: beside the source.</summary>
    public static string SaveLocationPath { get; set; }

    /// <summary>The Studio flavours, the Stable Diffusion apps and the AI FFmpeg app open HeicShellPage.</summary>
    static readonly int ImagesAndVideoRootPages = AddRootPage(() => IsHeicStudioApp || IsAacStudioApp || IsHevcStudioApp || IsImageConversionStudioApp
        || IsStableDiffusionApp || IsBatchPhotoFaceChangerApp || IsAIFFmpegApp,
        typeof(HeicShellPage));
}
