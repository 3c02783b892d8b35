using System.Reflection;

namespace WhisperUI;

/// <summary>The app's flavour flags: the first launch argument names the flavour (e.g. "YtDlp" sets IsYtDlpApp).</summary>
public static partial class AppGlobalSettings
{
    public static bool IsWhisperUIApp { get; set; }
    public static bool IsUno5App { get; set; }
    public static bool IsSkiaMacOSApp { get; set; }
    public static bool IsIOSApp { get; set; }
    public static bool IsMACCATALYSTApp { get; set; }
    public static bool IsDroidApp { get; set; }
    public static bool IsFasterSpeechStudioApp { get; set; }
    public static bool IsYtDlpMusicApp { get; set; }
    public static bool IsYtDlpApp { get; set; }
    public static bool IsTTSApp { get; set; }
    public static bool IsPodcastDLApp { get; set; }
    public static bool IsIntelliAIChatApp { get; set; }
    public static bool IsImageConversionStudioApp { get; set; }
    public static bool IsChatPDFApp { get; set; }
    public static bool IsAacStudioApp { get; set; }
    public static bool IsHeicStudioApp { get; set; }
    public static bool IsYouTubeNextApp { get; set; }
    public static bool IsVoiceAssistantApp { get; set; }
    public static bool IsTranscribeProApp { get; set; }
    public static bool IsSubtitleDownloaderApp { get; set; }
    public static bool IsStableDiffusionApp { get; set; }
    public static bool IsMediaInfoProbeApp { get; set; }
    public static bool IsHevcStudioApp { get; set; }
    public static bool IsFRPCUIApp { get; set; }
    public static bool IsChatVideoApp { get; set; }
    public static bool IsChatGPTApp { get; set; }
    public static bool IsAIPhotoVideoUpscalerAppForced { get; set; }
    public static bool IsAIFFmpegApp { get; set; }
    public static bool IsSubtitleTranslatorApp { get; set; }
    public static bool IsSoftDeckApp { get; set; }
    public static bool IsPhotoVideoColorizerApp { get; set; }
    public static bool IsPhi3MiniApp { get; set; }
    public static bool IsMistral7BApp { get; set; }
    public static bool IsLLaVAApp { get; set; }
    public static bool IsLLAMA3App { get; set; }
    public static bool IsLLAMA2App { get; set; }
    public static bool IsJustNotepadApp { get; set; }
    public static bool IsFastTranscribeApp { get; set; }
    public static bool IsConvertCaseApp { get; set; }
    public static bool IsCodeLlamaApp { get; set; }
    public static bool IsBatchPhotoFaceChangerApp { get; set; }
    public static bool IsBatchPhotoColorizerApp { get; set; }
    public static bool IsAzureOpenAIChatApp { get; set; }
    public static bool IsAudioGrabberProApp { get; set; }
    public static bool IsAIVideoUpscalerApp { get; set; }
    public static bool IsAIPhotoVideoEnhancerApp { get; set; }

    /// <summary>The Photo/Video upscaler app's choice at run time: null until AppSelectionPage sets it.</summary>
    public static bool? RuntimeIsMegaZoomApp { get; set; }
    public static bool? RuntimeIsAIPhotoVideoUpscalerApp { get; set; }

    /// <summary>Sets the flag Is{flavour}App; with no flavour, the WhisperUI app.</summary>
    public static void SetFlavour(string flavour)
    {
        var flag = typeof(AppGlobalSettings).GetProperty($"Is{(string.IsNullOrEmpty(flavour) ? "WhisperUI" : flavour)}App",
            BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
        if (flag == null || flag.PropertyType != typeof(bool))
            throw new ArgumentException($"Unknown app flavour '{flavour}'");
        flag.SetValue(null, true);
    }

    static List<(Func<bool> When, Type Page)> _rootPages;

    /// <summary>Registers the root page (a shell) of the flavours for which the condition holds; each feature adds
    /// its shells in a static field initialised with this.</summary>
    public static int AddRootPage(Func<bool> when, Type page)
    {
        (_rootPages ??= new()).Add((when, page));
        return _rootPages.Count;
    }

    /// <summary>The page the main window opens for the flavour.</summary>
    public static Type RootPageType => _rootPages?.FirstOrDefault(r => r.When()).Page ?? typeof(RootPage);
}
