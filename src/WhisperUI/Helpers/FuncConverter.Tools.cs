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
        Add("strvis", (v, a) => Show(!string.IsNullOrEmpty(v?.ToString()), a));
}
