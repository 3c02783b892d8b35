/*
 * Registers the chat page's converters in the FuncConverter table through Add, so each is reached
 * by its name in a ConverterParameter. Most read a flag that an argument of "r" flips, and
 * BoolToHorizontalAlignment and ChatAlignmentConverter give opposite sides for the same input.
 */
using Microsoft.UI.Xaml.Media.Imaging;

namespace WhisperUI.Helpers;

public partial class FuncConverter
{
    /// <summary>
    /// ChatBackgroundConverter hands BoolToBrushConverter the negation of the flag when there is no
    /// argument and the flag itself under "r", e.g. true with no argument passes false.
    /// </summary>
    static readonly int ChatConverters =
        Add("BoolToHorizontalAlignment", (v, a) => (v is true) != (a == "r") ? HorizontalAlignment.Left : HorizontalAlignment.Right) +
        Add("IconFileToImageConverter", (v, a) => v is string path && path.Length > 0 ? new Image { Source = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute)) } : null) +
        Add("ChatAlignmentConverter", (v, a) => (v is true) != (a == "r") ? HorizontalAlignment.Right : HorizontalAlignment.Left) +
        Add("ChatBackgroundConverter", (v, a) => new BoolToBrushConverter().Convert((v is true) == (a == "r"), typeof(Brush), null, null)) +
        Add("SelectionBorderColorConverter", (v, a) => (v is true) != (a == "r") ? (Windows.UI.Color)Application.Current.Resources["SystemAccentColor"] : Microsoft.UI.Colors.Transparent) +
        Add("ExpandCollapseGlyphConverter", (v, a) => v is true ? "\uE70E" : "\uE70D") +
        Add("tojson", (v, a) => v?.ToJSONString()) +
        Add("ImageSourceConverter", (v, a) => v is string path && path.Length > 0 ? new BitmapImage(new Uri(path)) : null);
}
