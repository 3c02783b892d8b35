using Microsoft.UI.Xaml.Data;
using Windows.Foundation;

namespace WhisperUI.Helpers;

public static class BitRuns
{
    /// <summary>The runs of equal bits of a 0/1 string, in order: (bit, length).</summary>
    public static List<(bool Bit, int Length)> Of(string bits)
    {
        var runs = new List<(bool, int)>();
        for (var i = 0; i < (bits?.Length ?? 0);)
        {
            var j = i;
            while (j < bits.Length && bits[j] == bits[i]) j++;
            runs.Add((bits[i] == '1', j - i));
            i = j;
        }
        return runs;
    }
}

/// <summary>The pieces map: a 0/1 string to a geometry with one square per piece held, 32 to a row.</summary>
public class ByteToColorConverter : IValueConverter
{
    public const int Columns = 32;

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        var group = new GeometryGroup();
        var bits = value as string ?? "";
        for (var i = 0; i < bits.Length; i++)
            if (bits[i] == '1')
                group.Children.Add(new RectangleGeometry { Rect = new Rect(i % Columns, i / Columns, 0.9, 0.9) });
        return group;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}
