/*
 * Hosts the video upscaler's view model, giving it the XamlRoot and progress bar, loading it with
 * the page and feeding it the files dropped on the drag area.
 */
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI;

/// <summary>The Video upscaler that AppSelectionPage opens: videos dropped or picked, enlarged 2x or 4x into the output folder.</summary>
public sealed partial class VideoUpscalerPage : Page
{
    public MegaZoomPageViewModel VM = IOC.Container.GetInstance<MegaZoomPageViewModel>();

    public VideoUpscalerPage()
    {
        InitializeComponent();
        VM.GetXamlRootCallback = () => XamlRoot;
        VM.RelativeProgress = rbar;
        dragdroptext.Text = "VideoUpscaler_DragDropVideosHere".Translate();
        dragDropSection.AllowDrop = true;
        // Every drag is accepted as a link; the Drop handler filters the formats.
        dragDropSection.DragOver += (s, e) => e.AcceptedOperation = DataPackageOperation.Link;
        dragDropSection.Drop += Grid_Drop;
        Loaded += async (s, e) => await VM.LoadAsync();
    }

    async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (!e.DataView.Contains(StandardDataFormats.StorageItems)) return;
        var items = await e.DataView.GetStorageItemsAsync();
        // Until an output folder is set, a drop is refused as a whole, with a dialog saying why.
        if (VM.OutputFolderPath.IsEmptyItems())
        {
            await WinUI3Helper.DisplayDialogAsync(XamlRoot, new LogoControl(), Extension.Translate("MegaZoom_OutputFolderPathNotSet"));
            return;
        }
        // Items are added one at a time, in order.
        foreach (var item in items) await VM.TryAddStorageItem(item);
    }
}
