using Microsoft.UI;
using Microsoft.UI.Xaml.Data;

namespace PersonalVpnServer.Converter;

/// <summary>True as a green brush (or TrueBrush), false as FalseBrush or the theme's button background.</summary>
public class BoolToBrushConverter : IValueConverter
{
    public Brush TrueBrush { get; set; }

    public Brush FalseBrush { get; set; }

    public object Convert(object value, Type targetType, object parameter, string language) =>
        value is true
            ? TrueBrush ?? new SolidColorBrush(Colors.Green)
            : FalseBrush ?? Application.Current.Resources["ButtonBackground"];

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}
