namespace WhisperUI.Helpers;

/// <summary>App resource "expandCollapseGlyphConverter": true (expanded, working) shows the up chevron, false the down one.</summary>
public partial class ExpandCollapseGlyphConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) => value is true ? "\uE70E" : "\uE70D";

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

