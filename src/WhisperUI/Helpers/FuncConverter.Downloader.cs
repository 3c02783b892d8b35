using Microsoft.UI.Xaml.Media.Imaging;

namespace WhisperUI.Helpers;

public partial class FuncConverter
{
    static readonly int DownloaderConverters =
        Add("ImageSourceConverter", (v, a) => Uri.TryCreate(v as string, UriKind.Absolute, out var uri) ? new BitmapImage(uri) : null) +
        // A progress bar shows while something is done and not yet all of it.
        Add("ProgressValueVisibilityConverter", (v, a) => Show(v is double d && d > 0 && d < 100, a));
}
