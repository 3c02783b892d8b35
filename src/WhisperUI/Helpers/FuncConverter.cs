/*
 * Routes one XAML converter resource to many named converters. Convert and ConvertBack split the
 * ConverterParameter at its first underscore, look the name up in a shared dictionary and call
 * that converter with the rest as its parameter. Each entry is a Func wrapper around two
 * delegates. Add puts it there while the static fields of the class's parts are initialised, so
 * the table is filled before the first lookup.
 */
using System.Collections;
using Microsoft.UI.Xaml.Data;

namespace WhisperUI.Helpers;

/// <summary>
/// The App resource "FuncConverter": ConverterParameter "Name_arg" picks the converter registered as Name and
/// passes it arg (for the Visibility converters "r" inverts). Each feature registers its converters in a part of
/// this class: a static field initialised with Add(...).
/// </summary>
public partial class FuncConverter : IValueConverter
{
    /// <summary>
    /// Has no initialiser and is created on first use, so whichever part's field initialiser calls
    /// Add first finds a dictionary, whatever order the parts run in.
    /// </summary>
    static Dictionary<string, IValueConverter> _converters;

    public static Dictionary<string, IValueConverter> Converters => _converters ??= new();

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        var (name, arg) = Split(parameter);
        // An unregistered name, including the empty name from a null parameter, makes the
        // dictionary indexer throw KeyNotFoundException.
        return Converters[name].Convert(value, targetType, arg, language);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        var (name, arg) = Split(parameter);
        return Converters[name].ConvertBack(value, targetType, arg, language);
    }

    static (string name, string arg) Split(object parameter)
    {
        var text = parameter?.ToString() ?? "";
        var i = text.IndexOf('_');
        // Only the first underscore splits: "BoolToThicknessConverter_2-0" gives that name and
        // "2-0". Text without an underscore gives the whole text and an empty argument.
        return i < 0 ? (text, "") : (text[..i], text[(i + 1)..]);
    }

    /// <summary>Registers a converter under its name; returns the count, so that a static field can hold it.</summary>
    public static int Add(string name, Func<object, string, object> convert, Func<object, string, object> convertBack = null)
    {
        // The indexer overwrites, so a name registered twice keeps whichever converter was added
        // later.
        Converters[name] = new Func(convert, convertBack);
        return Converters.Count;
    }

    sealed class Func(Func<object, string, object> convert, Func<object, string, object> convertBack) : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language) => convert(value, parameter as string);

        /// <summary>
        /// Without a back delegate the wrapper throws NotSupportedException, and most entries
        /// register none.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language) =>
            convertBack != null ? convertBack(value, parameter as string) : throw new NotSupportedException();
    }

    /// <summary>Visible when the condition holds; "r" inverts.</summary>
    public static Visibility Show(bool condition, string arg) => condition != (arg == "r") ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Only BoolVisibilityConverter and ToggleBoolConverter convert back. CountToBoolConverter_2 is
    /// true when a number, or a text's length, exceeds 2, as with "abc". A missing or non-numeric
    /// argument compares with 0.
    /// </summary>
    static readonly int CommonConverters =
        Add("BoolVisibilityConverter", (v, a) => Show(v is true, a), (v, a) => v is Visibility s && (s == Visibility.Visible) != (a == "r")) +
        Add("InvertedBoolVisibilityConverter", (v, a) => Show(v is not true, a)) +
        Add("ToggleBoolConverter", (v, a) => (v is true) != (a == "r"), (v, a) => (v is true) != (a == "r")) +
        Add("HasItemsConverter", (v, a) => Show(v is IEnumerable e && e.GetEnumerator().MoveNext(), a)) +
        Add("AnyVisibilityConverter", (v, a) => Show(v is IEnumerable e && e.GetEnumerator().MoveNext(), a)) +
        Add("NullToVisiblityConverter", (v, a) => Show(v != null, a)) +
        Add("NullVisibilityConverter", (v, a) => Show(v != null, a)) +
        Add("IsNullOrEmptyVisibilityConverter", (v, a) => Show(!string.IsNullOrEmpty(v?.ToString()), a)) +
        Add("StringVisibilityConverter", (v, a) => Show(!string.IsNullOrEmpty(v?.ToString()), a)) +
        Add("IsNullOrEmptyOrNAVisibilityConverter", (v, a) => Show(!string.IsNullOrEmpty(v?.ToString()) && v.ToString() != "N/A", a)) +
        Add("IntVisibilityConverter", (v, a) => Show(System.Convert.ToInt64(v ?? 0) != 0, a)) +
        Add("CountToBoolConverter", (v, a) => (v is string s ? s.Length : System.Convert.ToInt64(v ?? 0)) > (int.TryParse(a, out var min) ? min : 0)) +
        Add("ITranslateConverter", (v, a) => v?.ToString().Translate());
}
