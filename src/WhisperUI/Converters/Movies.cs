using Microsoft.UI.Xaml.Data;

namespace WhisperUI.Converters;

/// <summary>Visible for a non-zero number; the parameter "r" inverts.</summary>
public partial class IntToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) =>
        Helpers.FuncConverter.Show(System.Convert.ToInt64(value ?? 0) != 0, parameter as string);

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

/// <summary>Visible for a non-empty text; the parameter "r" inverts.</summary>
public partial class StringToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) =>
        Helpers.FuncConverter.Show(!string.IsNullOrEmpty(value?.ToString()), parameter as string);

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

/// <summary>A season number as "Season n"; other text unchanged.</summary>
public partial class SeasonStringConverter : IValueConverter
{
    public static string Format(object value) =>
        int.TryParse(value?.ToString(), out var season) ? string.Format("SeasonStringFormat".Translate(), season) : value?.ToString();

    public object Convert(object value, Type targetType, object parameter, string language) => Format(value);

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

/// <summary>A URL text as a Uri (null when it is not one).</summary>
public partial class StringToURIConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) =>
        Uri.TryCreate(value?.ToString(), UriKind.Absolute, out var uri) ? uri : null;

    public object ConvertBack(object value, Type targetType, object parameter, string language) => value?.ToString();
}

/// <summary>A bool as Visibility and back; the parameter "r" inverts.</summary>
public partial class VisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) => Helpers.FuncConverter.Show(value is true, parameter as string);

    public object ConvertBack(object value, Type targetType, object parameter, string language) =>
        value is Visibility v && (v == Visibility.Visible) != (parameter as string == "r");
}
