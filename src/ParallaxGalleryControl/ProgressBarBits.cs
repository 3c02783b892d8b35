namespace ParallaxGalleryControl;

/// <summary>A bar of pieces: Bits is a string of 0/1; each run of 1s is drawn filled, in proportion.</summary>
public sealed partial class ProgressBarBits : UserControl
{
    public string Bits
    {
        get => (string)GetValue(BitsProperty);
        set => SetValue(BitsProperty, value);
    }

    public static readonly DependencyProperty BitsProperty = DependencyProperty.Register(
        nameof(Bits), typeof(string), typeof(ProgressBarBits), new PropertyMetadata(null, (d, e) => ((ProgressBarBits)d).Draw()));

    void Draw()
    {
        var grid = new Grid { Height = 4 };
        foreach (var (bit, length) in global::WhisperUI.Helpers.BitRuns.Of(Bits))
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(length, GridUnitType.Star) });
            if (bit)
            {
                var fill = Application.Current.Resources.TryGetValue("AccentFillColorDefaultBrush", out var accent) ? accent as Brush : null;
                var r = new Microsoft.UI.Xaml.Shapes.Rectangle { Fill = fill ?? new SolidColorBrush(Microsoft.UI.Colors.SteelBlue) };
                Grid.SetColumn(r, grid.ColumnDefinitions.Count - 1);
                grid.Children.Add(r);
            }
        }
        Content = grid;
    }
}
