// Stand-in for the Windows Community Toolkit's RangeSelector (CommunityToolkit.WinUI.UI.Controls, not served here):
// a range [RangeStart, RangeEnd] inside [Minimum, Maximum], here picked with two sliders (start, end); the start never
// passes the end.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace CommunityToolkit.WinUI.UI.Controls;

public partial class RangeSelector : UserControl
{
    readonly Slider _start = new();
    readonly Slider _end = new();

    /// <summary>
    /// In this stub, two stacked Sliders stand in for the toolkit's single track with two thumbs.
    /// It also raises none of the ValueChanged or thumb-drag events that the toolkit control has.
    /// </summary>
    public RangeSelector()
    {
        var panel = new StackPanel();
        panel.Children.Add(_start);
        panel.Children.Add(_end);
        Content = panel;
        _start.ValueChanged += (s, e) => RangeStart = Math.Min(e.NewValue, RangeEnd);
        _end.ValueChanged += (s, e) => RangeEnd = Math.Max(e.NewValue, RangeStart);
    }

    static DependencyProperty Register(string name, double fallback, Action<RangeSelector, double> changed) =>
        DependencyProperty.Register(name, typeof(double), typeof(RangeSelector), new PropertyMetadata(fallback, (d, e) => changed((RangeSelector)d, (double)e.NewValue)));

    public static readonly DependencyProperty MinimumProperty = Register(nameof(Minimum), 0d, (r, v) => r._start.Minimum = r._end.Minimum = v);
    public static readonly DependencyProperty MaximumProperty = Register(nameof(Maximum), 1d, (r, v) => r._start.Maximum = r._end.Maximum = v);
    public static readonly DependencyProperty StepFrequencyProperty = Register(nameof(StepFrequency), 1d, (r, v) => r._start.StepFrequency = r._end.StepFrequency = v);
    public static readonly DependencyProperty RangeStartProperty = Register(nameof(RangeStart), 0d, (r, v) => r._start.Value = v);
    public static readonly DependencyProperty RangeEndProperty = Register(nameof(RangeEnd), 1d, (r, v) => r._end.Value = v);

    public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
    public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
    public double StepFrequency { get => (double)GetValue(StepFrequencyProperty); set => SetValue(StepFrequencyProperty, value); }
    public double RangeStart { get => (double)GetValue(RangeStartProperty); set => SetValue(RangeStartProperty, value); }
    public double RangeEnd { get => (double)GetValue(RangeEndProperty); set => SetValue(RangeEndProperty, value); }
}
