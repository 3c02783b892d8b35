/*
 * Builds the navigation shell for the Studio app flavours. CreateMenuItems picks pages according
 * to the AppGlobalSettings flavour flags. LoadAsync runs once: it adds those pages as menu items
 * and gives each its own Frame, keyed by title. It then makes the first frame both current and the
 * app's navigation frame, and opens its page. Each frame's Navigated event re-raises CanGoBack,
 * and BackRequested goes back through INavigation.
 */
using System.Collections.ObjectModel;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>The Studio flavours' shell: the menu of the flavour's pages, a frame per entry, and going back.</summary>
[Singleton]
public class HeicShellPageViewModel : ViewModelBase
{
    readonly ICustomEvent customEvent;

    public INavigation Navigation { get; }

    public Action<UIElement> AddNewCallback { get; set; }

    public Grid AddNewGrid { get; set; }

    public ObservableCollection<MenuItem> MenuItems { get; } = new();

    /// <summary>
    /// Keyed by the translated title. An entry whose title repeats an earlier one replaces that
    /// earlier frame.
    /// </summary>
    public Dictionary<string, Frame> Frames { get; } = new();

    public HeicShellPageViewModel(INavigation navigation, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        Navigation = navigation;
        this.customEvent = customEvent;
    }

    Frame _frame;
    public Frame Frame
    {
        get => _frame;
        set => Set(ref _frame, value);
    }

    /// <summary>
    /// Re-raised on each frame navigation and after going back, so the back button follows the
    /// current frame.
    /// </summary>
    public bool CanGoBack => Frame != null && Frame.CanGoBack;

    /// <summary>The pages of the running Studio flavour.</summary>
    public static List<MenuItem> CreateMenuItems()
    {
        var items = new List<MenuItem>();
        // Each flag is checked on its own, so a build with several flags set gets the pages of all
        // of them, in this order.
        if (AppGlobalSettings.IsHeicStudioApp || AppGlobalSettings.IsAacStudioApp || AppGlobalSettings.IsHevcStudioApp
            || AppGlobalSettings.IsImageConversionStudioApp)
        {
            items.Add(Item("HeicStudio_Convert", typeof(HeicConversionPage)));
        }
        if (AppGlobalSettings.IsImageConversionStudioApp)
        {
            items.Add(Item("ImageConversion_BatchResize", typeof(AIBatchImageResizerPage)));
        }
        if (AppGlobalSettings.IsStableDiffusionApp)
        {
            items.Add(Item("StableDiffusion_Generate", typeof(StableDiffusionPage)));
            items.Add(Item("StableDiffusion_ImagineIt", typeof(ImagineItPage)));
            items.Add(Item("StableDiffusion_PhotoMaker", typeof(PhotoMakerPage)));
            items.Add(Item("StableDiffusion_Upscale", typeof(ImageUpscalerPage)));
            items.Add(Item("StableDiffusion_FaceBlend", typeof(AIFaceBlendPage)));
            items.Add(Item("StableDiffusion_PhotoGenerator", typeof(AIPhotoGeneratorPage)));
            items.Add(Item("StableDiffusion_TinyBanana", typeof(AITinyBananaPage)));
            items.Add(Item("StableDiffusion_PhotoOps", typeof(AIPhotoOpsPage)));
            items.Add(Item("StableDiffusion_VideoCreator", typeof(AIVideoCreatorPage)));
            items.Add(Item("StableDiffusion_FaceClone", typeof(FaceClonePage)));
            items.Add(Item("StableDiffusion_FaceFusion", typeof(FaceFusionPage)));
            items.Add(Item("StableDiffusion_FaceFusionWeb", typeof(FaceFusionWebPage)));
        }
        if (AppGlobalSettings.IsPhotoVideoColorizerApp || AppGlobalSettings.IsAIPhotoVideoEnhancerApp)
        {
            // This page is also in the StableDiffusion list, so a build with both flags gets it
            // twice under the same title.
            items.Add(Item("StableDiffusion_FaceFusion", typeof(FaceFusionPage)));
        }
        if (AppGlobalSettings.IsMediaInfoProbeApp)
        {
            items.Add(Item("MediaInfoProbe_MediaInfo", typeof(MediaInfoPagePage)));
            items.Add(Item("Core_Menu_MediaTracks", typeof(MediaInfoSrtPage)));
        }
        if (AppGlobalSettings.IsBatchPhotoFaceChangerApp)
        {
            items.Add(Item("StableDiffusion_BatchPhotoFace", typeof(BatchPhotoFacePage)));
        }
        if (AppGlobalSettings.IsAIFFmpegApp)
        {
            items.Add(Item("AIFFmpeg_Assistant", typeof(AIFFmpegPage)));
            items.Add(Item("AIFFmpeg_MediaToolkit", typeof(AIMediaToolkitPage)));
            items.Add(Item("AIFFmpeg_FastVideoCut", typeof(FastVideoCutPage)));
            items.Add(Item("AIFFmpeg_FrameRate", typeof(AIVideoFrameRateEnhancherPage)));
        }
        return items;
    }

    /// <summary>
    /// Each call makes a fresh GUID, so IDs differ between calls. Key and Title both hold the
    /// translated text.
    /// </summary>
    static MenuItem Item(string key, Type page) => new()
    {
        ID = Guid.NewGuid().ToString(),
        Key = Extension.Translate(key),
        Title = Extension.Translate(key),
        PageType = page,
    };

    public override async Task LoadAsync()
    {
        // The view model is a singleton, so the menu and frames are built on the first load only.
        if (MenuItems.Count > 0) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("HeicShellPageViewModel_LoadAsync");

        foreach (var item in CreateMenuItems())
        {
            MenuItems.Add(item);
            var frame = new Frame();
            frame.Navigated += (a, b) => RaisePropertyChanged(nameof(CanGoBack));
            Frames[item.Title] = frame;
        }
        // Needs at least one menu entry: with no flavour flag set, the list is empty and First
        // throws.
        Frame = Frames[MenuItems.First().Title];
        // The first frame becomes the one the app's navigation uses, which is the frame TryGoBack
        // in BackRequested acts on.
        Navigation.AppFrame = Frame;
        // The menu raises no SelectionChanged for its first, automatic selection: the first entry opens here.
        Frame.Navigate(MenuItems[0].PageType, MenuItems[0].Parameter);
    }

    public void BackRequested(object sender, object args)
    {
        Navigation.TryGoBack();
        // Raised after going back so the back button reflects the frame's new history.
        RaisePropertyChanged(nameof(CanGoBack));
    }
}
