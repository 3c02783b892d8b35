using Microsoft.UI.Xaml.Media.Imaging;

namespace WhisperUI.Helpers;

public partial class FuncConverter
{
    static readonly int SpeechConverters =
        Add("IconFileToImageConverter", (v, a) => v is string path && path.IsNotEmptyItems() ? new Image { Source = new BitmapImage(new Uri(path)), Width = 32, Height = 32 } : null);
}
