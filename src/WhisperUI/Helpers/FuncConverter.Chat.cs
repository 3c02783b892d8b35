using Microsoft.UI.Xaml.Media.Imaging;

namespace WhisperUI.Helpers;

public partial class FuncConverter
{
    static readonly int ChatConverters =
        Add("BoolToHorizontalAlignment", (v, a) => (v is true) != (a == "r") ? HorizontalAlignment.Left : HorizontalAlignment.Right) +
        Add("IconFileToImageConverter", (v, a) => v is string path && path.Length > 0 ? new Image { Source = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute)) } : null) +
        Add("ImageSourceConverter", (v, a) => v is string path && path.Length > 0 ? new BitmapImage(new Uri(path)) : null);
}
