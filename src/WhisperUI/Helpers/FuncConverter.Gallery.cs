using System.Collections.Specialized;
using Microsoft.UI.Xaml.Media.Imaging;
using ParallaxGalleryControl;
using static dalnefen.Toolkit14.SetttingsGroup;

namespace WhisperUI.Helpers;

/// <summary>The converters of the gallery and settings controls (setting cells, tab bar).</summary>
public partial class FuncConverter
{
    static readonly int GalleryConverters =
        Add("SettingsCellConverter", (v, a) => v is Item item ? Initializer.CurrentOption?.UIElementGettr?.Invoke(item) ?? item : v) +
        Add("IconLocalConverter", (v, a) => Image(v as string)) +
        Add("BitmapImageConverter", (v, a) => Image(v as string)) +
        Add("FontFamilyPassthroghConverter", (v, a) => GlobalApp.SymbolFontFamily) +
        Add("FontIconConverter", (v, a) => (v as ItemExtension)?.Icon is { Length: > 0 } icon ? icon.ToUnicode() : string.Empty) +
        Add("ForegroundConverter", (v, a) => (v as Item)?.Extension?.Foreground is { Length: > 0 } color ? color.ToBrush() : null) +
        Add("MoreIndicatorConverter", (v, a) => Show(Accessory(v as Item) != null, a)) +
        Add("AccessoryViewConverter", (v, a) => Show(Accessory(v as Item) == a, "")) +
        Add("ItemDoubleValueConverter", (v, a) => double.TryParse(SettingsCells.Value(v as Item), out var d) ? d : 0d) +
        Add("MultiValueConverter", (v, a) => (v as Item)?.Values) +
        Add("MultiValueEXTConverter", (v, a) => a == "Selector" ? (v as Item)?.Values : SettingsCells.MultiValueEXTChoices(v as Item)) +
        Add("TextAlignmentConverter", (v, a) => Enum.TryParse<TextAlignment>((v as Item)?.Extension?.TextAlignment, out var t) ? t : TextAlignment.Left) +
        Add("SubtitleITranslateConverter", (v, a) => ExtInternal.Translate((v as Item)?.Subtitle)) +
        Add("SubtitleTextVisibilityConverter", (v, a) => Show(ExtInternal.Translate((v as Item)?.Subtitle).IsNotEmptyItems(), a)) +
        Add("BarPositionConverter", (v, a) => BarPosition(v as string, int.Parse(a)));

    static BitmapImage Image(string path) =>
        path.IsEmptyItems() ? null : new BitmapImage(new Uri(path.Contains("://") ? path : $"ms-appx:///{path.TrimStart('/')}"));

    /// <summary>The accessory a setting cell shows: a toggle for an item with an "IsOn" state, a slider, or the
    /// chevron of an item that opens a group; null for none.</summary>
    public static string Accessory(Item item) =>
        item?.Extension?.ViewModel is OrderedDictionary state && state.Contains("IsOn") ? "ToggleSwitch"
        : item?.Type == "Slider" ? "Slider"
        : item != null && (item.Type == "PageGroup" || item.Group != null) ? "Disclosure"
        : null;

    /// <summary>TabViewControl's layout for BarPosition (Top, Bottom, Left, Right): 1-2 the row heights, 3-4 the
    /// column widths, 5-6 the body's row and column, 7-8 the bar's row and column.</summary>
    public static object BarPosition(string position, int part)
    {
        var side = position is "Left" or "Right";
        var barSlot = position is "Top" or "Left" ? 0 : 1;
        var rows = part is 1 or 2 or 5 or 7;
        var along = rows != side;
        if (part <= 4)
        {
            var slot = (part - 1) % 2;
            var auto = along ? slot == barSlot : slot == 1;
            return auto ? GridLength.Auto : new GridLength(1, GridUnitType.Star);
        }
        var forBar = part >= 7;
        return along ? (forBar ? barSlot : 1 - barSlot) : 0;
    }
}
