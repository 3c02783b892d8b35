using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using Windows.Foundation;

namespace WhisperUI
{
    public class ZStackLayout : NonVirtualizingLayout
    {
        protected override Size ArrangeOverride(NonVirtualizingLayoutContext context, Size finalSize)
        {
            var position = 0d;
            foreach (var item in context.Children)
            {
                if (item is FrameworkElement p)
                {
                    var m = p.DataContext as TTSMessageBlock;
                    if (m != null)
                    {
                        if (m.Duration == TimeSpan.Zero)
                        {
                            item.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            item.Visibility = Visibility.Visible;
                            var width = m.Duration.TotalSeconds * HalfTick.TimelineScale;
                            item.Arrange(new Rect(position, 0, width, finalSize.Height));
                            m.ArrangePosition = position;
                            position += width;
                        }
                    }
                }
            }
            return finalSize;
        }

        protected override Size MeasureOverride(NonVirtualizingLayoutContext context, Size availableSize)
        {
            return availableSize;
        }
    }
}
