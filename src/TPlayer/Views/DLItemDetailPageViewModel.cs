using TPlayer.Controls;
using WhisperUI;

namespace TPlayer.Views;

/// <summary>A torrent's details: overview, pieces, files, trackers, folders and totals; the file count goes to the Files tab.</summary>
public class DLItemDetailPageViewModel : DLItemControlViewModel
{
    public DLItemDetailPageViewModel()
    {
        // The file count's link shows the Files tab.
        OpenCommand = new(_ => GotoFilesCallback?.Invoke());
    }

    public Action GotoFilesCallback;

    public string Bits => SelectedItem?.Bits;
    public IDLItemFile[] Files => SelectedItem?.Files;
    public string DownloadDir => SelectedItem?.Paths.ContainingDirectory;
    public string SizeUpload => SelectedItem == null ? null : DLItemSizes.Text(SelectedItem.CurrentTransferSize.UploadData);
    public string SizeDownload => SelectedItem == null ? null : DLItemSizes.Text(SelectedItem.CurrentTransferSize.DownloadData);

    protected override void Refresh()
    {
        base.Refresh();
        foreach (var name in new[] { nameof(Bits), nameof(DownloadDir), nameof(SizeUpload), nameof(SizeDownload) })
            RaisePropertyChanged(name);
    }
}
