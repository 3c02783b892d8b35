using System.Globalization;

namespace System;

public static partial class DownloaderExtensions
{
    /// <summary>The function's result on the value (for chains on values that may be null: x?.Let(...)).</summary>
    public static R Let<T, R>(this T value, Func<T, R> func) => func(value);

    /// <summary>The number the text holds (invariant culture), or null.</summary>
    public static double? AsDouble(this string text) =>
        double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;
}
