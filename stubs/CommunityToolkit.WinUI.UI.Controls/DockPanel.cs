// Stand-in for CommunityToolkit.WinUI.UI.Controls' DockPanel (package not served): a panel that docks each child
// to a side (attached Dock property) in order, the last child filling what is left.
using Windows.Foundation;

namespace CommunityToolkit.WinUI.UI.Controls;

public enum Dock { Left, Top, Right, Bottom }

public class DockPanel : Panel
{
    public static readonly DependencyProperty DockProperty = DependencyProperty.RegisterAttached(
        "Dock", typeof(Dock), typeof(DockPanel), new PropertyMetadata(Dock.Left, (d, e) => (VisualTreeHelper.GetParent(d) as DockPanel)?.InvalidateArrange()));

    public static Dock GetDock(FrameworkElement element) => (Dock)element.GetValue(DockProperty);

    public static void SetDock(FrameworkElement element, Dock value) => element.SetValue(DockProperty, value);

    /// <summary>
    /// In this stub it is a plain property, so changing it starts no new layout and it cannot be
    /// bound or styled. In the toolkit, LastChildFill is a dependency property whose change
    /// invalidates arrangement.
    /// </summary>
    public bool LastChildFill { get; set; } = true;

    protected override Size MeasureOverride(Size availableSize)
    {
        double usedW = 0, usedH = 0, maxW = 0, maxH = 0;
        foreach (FrameworkElement child in Children)
        {
            child.Measure(new Size(Math.Max(0, availableSize.Width - usedW), Math.Max(0, availableSize.Height - usedH)));
            var s = child.DesiredSize;
            if (GetDock(child) is Dock.Left or Dock.Right) { maxH = Math.Max(maxH, usedH + s.Height); usedW += s.Width; }
            else { maxW = Math.Max(maxW, usedW + s.Width); usedH += s.Height; }
        }
        return new Size(Math.Max(maxW, usedW), Math.Max(maxH, usedH));
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        double left = 0, top = 0, right = 0, bottom = 0;
        for (var i = 0; i < Children.Count; i++)
        {
            var child = (FrameworkElement)Children[i];
            var s = child.DesiredSize;
            var w = Math.Max(0, finalSize.Width - left - right);
            var h = Math.Max(0, finalSize.Height - top - bottom);
            if (LastChildFill && i == Children.Count - 1) { child.Arrange(new Rect(left, top, w, h)); break; }
            switch (GetDock(child))
            {
                case Dock.Left: child.Arrange(new Rect(left, top, Math.Min(s.Width, w), h)); left += Math.Min(s.Width, w); break;
                case Dock.Right: child.Arrange(new Rect(left + w - Math.Min(s.Width, w), top, Math.Min(s.Width, w), h)); right += Math.Min(s.Width, w); break;
                case Dock.Top: child.Arrange(new Rect(left, top, w, Math.Min(s.Height, h))); top += Math.Min(s.Height, h); break;
                default: child.Arrange(new Rect(left, top + h - Math.Min(s.Height, h), w, Math.Min(s.Height, h))); bottom += Math.Min(s.Height, h); break;
            }
        }
        return finalSize;
    }
}
