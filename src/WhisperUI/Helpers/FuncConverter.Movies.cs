using dalnefen.Toolkit14;
using Humanizer;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;

namespace WhisperUI.Helpers;

public partial class FuncConverter
{
    static readonly int MoviesConverters =
        Add("BitmapImageConverter", (v, a) => ToImage(v?.ToString(), int.TryParse(a, out var width) ? width : 0)) +
        Add("SeasonStringConverter", (v, a) => WhisperUI.Converters.SeasonStringConverter.Format(v)) +
        Add("ProgressValueConverter", (v, a) => Math.Clamp(System.Convert.ToDouble(v ?? 0) * 100, 0, 100)) +
        Add("GenreIsExporeMarginConverter", (v, a) => v is true ? new Thickness(0) : new Thickness(4, 0, 4, 0)) +
        Add("GenreIsExporeCornerRadiusConverter", (v, a) => v is true ? new CornerRadius(8) : new CornerRadius(100)) +
        Add("TranslateCommaConverter", (v, a) => string.Join(", ", SplitList(v?.ToString()).Select(s => s.Translate()))) +
        Add("TimeSpanHumanizeConverter", (v, a) => v is TimeSpan t ? string.Format("TimeLeftFormat".Translate(), t.Humanize(2)) : "") +
        Add("StringIsVisibilityConverter", (v, a) => Show(v?.ToString() != a, "")) +
        Add("StorageSizeConverter", (v, a) => $"{$"StorageSize_{a}".Translate()} {System.Convert.ToInt64(v ?? 0L).Bytes().Humanize("0.#")}") +
        Add("MovieBasicToInfoBarConverter", (v, a) => v is MovieBasic m ? InfoBar(m) : "");

    /// <summary>A comma-separated list (OMDb style "Drama, Crime") as its trimmed entries.</summary>
    public static string[] SplitList(string list) => (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>The line under a cover: the year and the IMDb rating, where known.</summary>
    public static string InfoBar(MovieBasic m) =>
        string.Join(" · ", new[] { m.Year, m.Ratings?.GetValueOrDefault("IMDb") }.Where(s => !string.IsNullOrEmpty(s) && s != "N/A"));

    static BitmapImage ToImage(string url, int decodeWidth)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return null;
        var image = new BitmapImage(uri);
        if (decodeWidth > 0) image.DecodePixelWidth = decodeWidth;
        return image;
    }
}

/// <summary>The App resource "MovieBasicToRatingsConverter": a title's ratings as a row of "source value" texts;
/// the parameter "fontSize_spacing" (e.g. 12_8).</summary>
public partial class MovieBasicToRatingsConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        var sizes = (parameter as string ?? "12_8").Split('_').Select(s => double.TryParse(s, out var d) ? d : 12).ToArray();
        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = sizes.ElementAtOrDefault(1) };
        foreach (var (source, rating) in Ratings(value as IMovieBasic))
            row.Children.Add(new TextBlock { FontSize = sizes[0], Text = $"{source} {rating}" });
        return row;
    }

    /// <summary>The ratings that have a value.</summary>
    public static IEnumerable<(string Source, string Rating)> Ratings(IMovieBasic item) =>
        item?.Ratings?.Where(r => !string.IsNullOrEmpty(r.Value) && r.Value != "N/A").Select(r => (r.Key, r.Value)) ?? [];

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

/// <summary>The App resource "SplitToLinesConverter": a comma-separated list, one entry a line.</summary>
public partial class SplitToLinesConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) => string.Join("\n", FuncConverter.SplitList(value?.ToString()));

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}
