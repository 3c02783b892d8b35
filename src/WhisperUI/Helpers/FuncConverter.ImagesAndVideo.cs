/*
 * Registers the image and video pages' converters in the FuncConverter table and defines a
 * standalone bool-to-Visibility converter that reuses FuncConverter.Show. The JObject converters
 * read one field of a record, and the argument after the underscore names the key.
 */
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;

namespace WhisperUI.Helpers;

public partial class FuncConverter
{
    /// <summary>
    /// TSfffConverter switches format at one hour: 75.5 seconds gives "01:15.500", while longer
    /// spans add an hours field. JObjectDoubleConverter formats the field's raw value and parses it
    /// back with the invariant culture, so a missing key or a non-numeric value yields 0.0.
    /// </summary>
    static readonly int ImagesAndVideoConverters =
        Add("ProgressValueVisibilityConverter", (v, a) => Show(v is double p && p > 0 && p < 100, a)) +
        Add("BoolToThickness3Converter", (v, a) => new Thickness((v is true) != (a == "r") ? 3 : 0)) +
        Add("OutputFolderPathConverter", (v, a) => (v as string).IfEmptyUse(Extension.Translate("MegaZoom_OutputFolderPathNotSet"))) +
        Add("ImageFileSizeConverter", (v, a) => v is string path && File.Exists(path) ? new FileInfo(path).Length.ToFileSizeText() : null) +
        Add("MediaFileItemVisibility", (v, a) => Show(v is MediaInfoFile, a)) +
        Add("TSfffConverter", (v, a) => v is TimeSpan t ? t.ToString(t.TotalHours >= 1 ? @"h\:mm\:ss\.fff" : @"mm\:ss\.fff") : null) +
        Add("FileNameConverter", (v, a) => Path.GetFileName(v as string)) +
        Add("FileImageSourceConverter", (v, a) => v is not string path || !File.Exists(path) || AIFaceBlendPageViewModel.IsVideoFile(path) ? null
            : new BitmapImage(new Uri(path))) +
        Add("ImageSourceConverter", (v, a) => v is string path && File.Exists(path) ? new BitmapImage(new Uri(path)) : v as ImageSource) +
        // MediaSessionControl: a value of the session record (a JObject), by the key the argument names.
        Add("JObjectConverter", (v, a) => (v as Newtonsoft.Json.Linq.JObject)?[a]?.ToString()) +
        Add("JObjectVConverter", (v, a) => Show(((v as Newtonsoft.Json.Linq.JObject)?[a]?.ToString()).IsNotEmptyItems(), null)) +
        Add("JObjectDoubleConverter", (v, a) => double.TryParse(System.Convert.ToString(((v as Newtonsoft.Json.Linq.JObject)?[a] as Newtonsoft.Json.Linq.JValue)?.Value,
            System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : 0.0);
}

/// <summary>The App resource "BoolToVisibility": true shows.</summary>
public class BoolToVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Only a boxed true shows; null, false and any other value collapse.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, string language) => FuncConverter.Show(value is true, null);

    /// <summary>
    /// Maps back so that Visible is true and Collapsed, or any value that is not a Visibility, is
    /// false.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, string language) => value is Visibility.Visible;
}
