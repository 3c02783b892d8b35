/*
 * Builds a RangeSelector in code and binds it to a view model, so the control is enabled by
 * CutVideo and its two thumbs read and write StartTimeTS and EndTimeTS through one shared
 * converter.
 */
using CommunityToolkit.WinUI.UI.Controls;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace WhisperUI
{
    public static class WinUIControlsExtension
    {
        public static RangeSelector GetRangeSelector(this dalnefen.Toolkit14.ViewModelBase VM, Microsoft.UI.Xaml.ResourceDictionary Resources)
        {
            // The local dictionary is searched first, and application-wide resources are the
            // fallback.
            var converter = (Microsoft.UI.Xaml.Data.IValueConverter?)(Resources.TryGetValue("TimeSpanTimeSpanDoubleValueConverter", out var c) ? c : Microsoft.UI.Xaml.Application.Current.Resources["TimeSpanTimeSpanDoubleValueConverter"]);
            // Thumb positions lie on a fixed 0 to 1000 scale in whole steps.
            var r = new RangeSelector
            {

                Maximum = 1000,
                Minimum = 0,
                StepFrequency = 1
            };

            // One-way, so the control follows CutVideo but never changes it.
            r.SetBinding(RangeSelector.IsEnabledProperty, new Binding
            {
                Source = VM,
                Path = new Microsoft.UI.Xaml.PropertyPath("CutVideo"),
                Mode = BindingMode.OneWay,
            });

            // Two-way, so dragging a thumb writes back; "Start" or "End" lets the shared converter
            // tell the ends apart.
            r.SetBinding(RangeSelector.RangeStartProperty, new Binding
            {
                Source = VM,
                Path = new Microsoft.UI.Xaml.PropertyPath("StartTimeTS"),
                Mode = BindingMode.TwoWay,
                Converter = converter,
                ConverterParameter = "Start"
            });

            r.SetBinding(RangeSelector.RangeEndProperty, new Binding
            {
                Source = VM,
                Path = new Microsoft.UI.Xaml.PropertyPath("EndTimeTS"),
                Mode = BindingMode.TwoWay,
                Converter = converter,
                ConverterParameter = "End"
            });

            return r;
        }
    }
}
