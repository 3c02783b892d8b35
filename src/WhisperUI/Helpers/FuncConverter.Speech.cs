/*
 * Registers the speech and voice-typing pages' converters in the FuncConverter table. Several of
 * them split an argument "whenTrue-whenFalse" at the dash and pick the part by the flag.
 */
using Microsoft.UI.Xaml.Media.Imaging;

namespace WhisperUI.Helpers;

public partial class FuncConverter
{
    /// <summary>
    /// BoolToThicknessConverter_2-0 gives a uniform thickness of 2 for true and 0 otherwise, parsed
    /// with the invariant culture. ZeroTimeSpanConverter writes 83.45 seconds as "1:23.4" and
    /// leaves zero or negative spans blank. ntb is true for null unless the argument is "r".
    /// </summary>
    static readonly int SpeechConverters =
        Add("SpeakerWAVToImageConverter", (v, a) => v is SpeakerWAV s ? new FontIcon { Glyph = s.Voice.Contains("+f") ? "\uE77B" : "\uE7EE", FontSize = 24 } : null) +
        Add("ZeroTimeSpanConverter", (v, a) => v is TimeSpan t && t > TimeSpan.Zero ? t.ToString(@"m\:ss\.f") : "") +
        Add("BoolToThicknessConverter", (v, a) => new Thickness(double.Parse(a.Split('-')[v is true ? 0 : 1], System.Globalization.CultureInfo.InvariantCulture))) +
        Add("DeviceNameToImageConverter", (v, a) => v is AudioDevice d ? new FontIcon { Glyph = d.IsFile || d.Id == null ? "\uE8A5" : "\uE720", FontSize = 24 } : null) +
        Add("StringEqualsVisibility", (v, a) => Show(v?.ToString() == a, "")) +
        Add("RecordingIconConverter", (v, a) => v is true ? "\uE71A" : "\uE720") +
        Add("RecordingTextConverter", (v, a) => (v is true ? "VoiceTyping_Stop" : "VoiceTyping_Record").Translate()) +
        Add("BoolToTranslate", (v, a) => a.Split('-')[v is true ? 0 : 1].Translate()) +
        Add("ntb", (v, a) => (v == null) != (a == "r")) +
        Add("MediaFileItemVisibility", (v, a) => Show(v is MediaInfoFile, a)) +
        Add("ImageSourceConverter", (v, a) => v is string url && url.IsNotEmptyItems() ? new BitmapImage(new Uri(url)) : null) +
        Add("IconFileToImageConverter", (v, a) => v is string path && path.IsNotEmptyItems() ? new Image { Source = new BitmapImage(new Uri(path)), Width = 32, Height = 32 } : null);
}
