using Microsoft.UI.Xaml.Media.Imaging;

namespace WhisperUI.Helpers;

public partial class FuncConverter
{
    static readonly int DownloaderConverters =
        Add("ImageSourceConverter", (v, a) => Uri.TryCreate(v as string, UriKind.Absolute, out var uri) ? new BitmapImage(uri) : null) +
        // A progress bar shows while something is done and not yet all of it.
        Add("ProgressValueVisibilityConverter", (v, a) => Show(v is double d && d > 0 && d < 100, a)) +
        // Download Station task states.
        Add("StatusToBackgroundConverter", (v, a) => new SolidColorBrush(v switch
        {
            "downloading" => Microsoft.UI.Colors.SeaGreen,
            "paused" => Microsoft.UI.Colors.Orange,
            "finished" or "seeding" => Microsoft.UI.Colors.SteelBlue,
            "error" => Microsoft.UI.Colors.IndianRed,
            _ => Microsoft.UI.Colors.Gray,
        })) +
        Add("BoolToListViewSelectionModeConverter", (v, a) => v is true ? ListViewSelectionMode.Multiple : ListViewSelectionMode.Single) +
        // A check mark on the sort entry in use.
        Add("DownloadListSortByConverter", (v, a) => v as string == a ? new FontIcon { Glyph = "\uE73E" } : null) +
        Add("StatusToPauseResumeTooltipConverter", (v, a) => v as string == "paused" ? "Resume" : "Pause") +
        Add("StatusToPauseResumeGlyphConverter", (v, a) => v as string == "paused" ? "\uE768" : "\uE769");
}
