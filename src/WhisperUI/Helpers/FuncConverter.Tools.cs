using System.Globalization;

namespace WhisperUI.Helpers;

public partial class FuncConverter
{
    /// <summary>The value for true or for false, from an argument "whenTrue-whenFalse".</summary>
    static string Pick(object value, string arg)
    {
        var parts = (arg ?? "").Split('-', 2);
        return value is true ? parts[0] : parts.ElementAtOrDefault(1);
    }

    static readonly int ToolsConverters =
        Add("BoolToStringConverter", (v, a) => Pick(v, a)) +
        Add("BoolToDoubleConverter", (v, a) => double.Parse(Pick(v, a), CultureInfo.InvariantCulture)) +
        Add("strvis", (v, a) => Show(!string.IsNullOrEmpty(v?.ToString()), a)) +
        Add("AssetIconToImageConverter", (v, a) => IconOf(v?.ToString())) +
        Add("SelectBrushConverter", (v, a) => Application.Current.Resources[Pick(v, a)]) +
        Add("MonacoLangugeConverter", (v, a) => NPStatusBarControlViewModel.Languages.GetValueOrDefault(v?.ToString() ?? "", v?.ToString()));

    /// <summary>An icon named by a font glyph (one character), or an image of the app's Assets folder (or a URI).</summary>
    static object IconOf(string icon)
    {
        if (string.IsNullOrEmpty(icon)) return null;
        if (icon.Length <= 2) return new FontIcon { Glyph = icon, FontSize = 28 };
        var uri = Uri.TryCreate(icon, UriKind.Absolute, out var absolute) ? absolute : new Uri("ms-appx:///Assets/" + icon.TrimStart('/'));
        return new Image { Source = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage(uri), Width = 32, Height = 32 };
    }
}
