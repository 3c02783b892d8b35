/*
 * Registers the movie and TV pages' converters in the FuncConverter table, with helper methods for
 * playback progress, comma-separated lists and the line under a cover. It also defines several
 * standalone IValueConverter resources that reuse those helpers. Progress values are fractions
 * from 0 to 1, and IsStarted chooses between the resume and play forms of text, opacity and
 * visibility. A text equal to "N/A" is treated as absent throughout.
 */
using dalnefen.Toolkit14;
using Humanizer;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;

namespace WhisperUI.Helpers;

public partial class FuncConverter
{
    /// <summary>
    /// Each converter reads its own kind of argument. BitmapImageConverter_200 decodes at 200
    /// pixels wide. DoubleToTextConverter and GlyphConverter take "first-last" and use the last
    /// part when the value is started or true. StorageSizeConverter's argument picks the label key
    /// "StorageSize_" plus it. ProgressValueConverter turns 0.42 into 42 and clamps 1.3 to 100.
    /// StringIsVisibilityConverter shows when the text differs from the argument, so "r" cannot
    /// invert it.
    /// </summary>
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
        Add("MovieBasicToInfoBarConverter", (v, a) => v is MovieBasic m ? InfoBar(m) : "") +
        Add("ToCommaStringConverter", (v, a) => v is IEnumerable<string> list ? string.Join(", ", list) : v?.ToString()) +
        Add("WatchProviders2Converter", (v, a) => v is IEnumerable<string> list && list.Any() ? $"{"TT_WatchOn".Translate()} {string.Join(", ", list)}" : "") +
        Add("DoubleToTextConverter", (v, a) => (a ?? "").Split('-') is var words && IsStarted(v) ? words.Last().Translate() : words[0].Translate()) +
        Add("DoubleToVisibilityOpacityConverter", (v, a) => IsStarted(v) ? 1d : 0d) +
        Add("DoubleToVisibilityConverter", (v, a) => Show(System.Convert.ToDouble(v ?? 0) > 0, a)) +
        Add("ProgressVisibilityConverter", (v, a) => Show(IsStarted(v), a)) +
        Add("ProgressTextConverter", (v, a) => IsStarted(v) ? $"{System.Convert.ToDouble(v):P0}" : "Play".Translate()) +
        Add("GlyphConverter", (v, a) => ((a ?? "").Split('-') is var glyphs && v is true ? glyphs[0] : glyphs.Last()).TryUniCode()) +
        Add("SeasonString2Converter", (v, a) => $"{WhisperUI.Converters.SeasonStringConverter.Format(v)} \uE70D") +
        Add("EpisodeNumberTitleConverter", (v, a) => v is EpisodeItem e ? $"{e.EpisodeIndex}. {e.Title}" : "") +
        Add("BestFileConverter", (v, a) => v is TheFile file ? new PlaybackButtonControl(file) : null) +
        Add("MovieBasicHasRatingsConverter", (v, a) => Show(MovieBasicToRatingsConverter.Ratings(v as IMovieBasic).Any(), a)) +
        Add("TaglineConverter", (v, a) => v?.ToString() is { } text && text != "N/A" ? text : "");

    /// <summary>A progress (0..1) that is begun and not finished: the title can be resumed.</summary>
    public static bool IsStarted(object progress) => System.Convert.ToDouble(progress ?? 0) is > 0 and < 1;

    /// <summary>A comma-separated list (OMDb style "Drama, Crime") as its trimmed entries.</summary>
    public static string[] SplitList(string list) => (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>The line under a cover: the year and the IMDb rating, where known.</summary>
    public static string InfoBar(MovieBasic m) =>
        string.Join(" · ", new[] { m.Year, m.Ratings?.GetValueOrDefault("IMDb") }.Where(s => !string.IsNullOrEmpty(s) && s != "N/A"));

    static BitmapImage ToImage(string url, int decodeWidth)
    {
        // A relative, empty or null text fails TryCreate and gives no image rather than an
        // exception.
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return null;
        var image = new BitmapImage(uri);
        // A width of zero or less leaves the image decoded at its natural size. A positive width
        // decodes it at that width, with the height kept in proportion and less memory used.
        if (decodeWidth > 0) image.DecodePixelWidth = decodeWidth;
        return image;
    }
}

/// <summary>The App resource "MovieBasicToRatingsConverter": a title's ratings as a row of "source value" texts;
/// the parameter "fontSize_spacing" (e.g. 12_8).</summary>
public partial class MovieBasicToRatingsConverter : IValueConverter
{
    /// <summary>
    /// Builds a horizontal row with one TextBlock per rating, sized and spaced from the parameter.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // The parameter "14_6" gives font size 14 and spacing 6. A part that does not parse
        // becomes 12, and a missing second part leaves the spacing at 0 through
        // ElementAtOrDefault.
        var sizes = (parameter as string ?? "12_8").Split('_').Select(s => double.TryParse(s, out var d) ? d : 12).ToArray();
        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = sizes.ElementAtOrDefault(1) };
        // Each kept rating becomes text such as "IMDb 8.8"; a null item or a title without ratings
        // leaves the row empty.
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
    /// <summary>
    /// " Drama, Crime" becomes "Drama" and "Crime" on two lines, and null gives an empty text.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, string language) => string.Join("\n", FuncConverter.SplitList(value?.ToString()));

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

/// <summary>The App resource "NAToVisibilityConverter": visible when the value (a text or a list of texts) holds
/// something other than "N/A".</summary>
public partial class NAToVisibilityConverter : IValueConverter
{
    /// <summary>
    /// A single value is wrapped as a one-entry list, so a null value, "" or "N/A" collapses. A
    /// list shows if any entry holds real text, and the parameter "r" inverts the result.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, string language) =>
        FuncConverter.Show((value is IEnumerable<string> list ? list : [value?.ToString()]).Any(s => !string.IsNullOrEmpty(s) && s != "N/A"), parameter as string);

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

/// <summary>The App resource "IMDbMetaStringToTextBlockConverter": a title's people (director, writer, actors)
/// as lines of text, those unknown ("N/A") left out.</summary>
public partial class IMDbMetaStringToTextBlockConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) =>
        new TextBlock { Text = Lines(value as TitleSpecs), TextWrapping = TextWrapping.Wrap };

    /// <summary>
    /// Reads only the director and the actors. Each known one becomes a line "label: names" with
    /// the label key translated, and a null item gives an empty text.
    /// </summary>
    public static string Lines(TitleSpecs item) => item == null ? "" : string.Join("\n",
        new[] { ("TT_Director", item.Director), ("TT_Actors", item.Actors) }
            .Where(l => !string.IsNullOrEmpty(l.Item2) && l.Item2 != "N/A").Select(l => $"{l.Item1.Translate()}: {l.Item2}"));

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

/// <summary>The App resource "NullToVisiblityConverter" (sic): visible when there is a value.</summary>
public partial class NullToVisiblityConverter : IValueConverter
{
    /// <summary>
    /// Visible for any non-null value, including an empty text; the parameter "r" inverts.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, string language) => FuncConverter.Show(value != null, parameter as string);

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}
