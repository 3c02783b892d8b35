#pragma warning disable 1591

using System.Linq;

namespace ParallaxGalleryControl
{
    /// <summary>
    /// NavigationCapsule.
    /// </summary>
    public sealed partial class NavigationCapsule : global::Microsoft.UI.Xaml.Controls.UserControl, global::System.ComponentModel.INotifyPropertyChanged
    {
    private global::Microsoft.UI.Xaml.Controls.ContentControl CurrentSelected;
    private double _maxHeight;
    public event global::Windows.Foundation.TypedEventHandler<NavigationCapsule, global::dalnefen.Toolkit14.MenuItem> SelectionChanged;
    public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    public void RaiseItemsChanged()
    {
        PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs("Items"));
    }

    public global::System.Collections.ObjectModel.ObservableCollection<global::dalnefen.Toolkit14.MenuItem> Items
    {
        get => (global::System.Collections.ObjectModel.ObservableCollection<global::dalnefen.Toolkit14.MenuItem>)GetValue(ItemsProperty);
        set
        {
            SetValue(ItemsProperty, value);
        }
    }
    public NavigationCapsule()
    {
        this.InitializeComponent();
        this.SizeChanged += NavigationCapsule_SizeChanged;
        list.SizeChanged += List_SizeChanged;
        var brush = Initializer.CurrentOption?.BrushRequester?.Invoke("NavigationCapsuleBackground");
        if (brush != null)
        {
            backgroundBorder.Background = brush;
        }
        Initializer.CurrentOption.BrushChanged += (key, newBrush) =>
        {
            if (key == "NavigationCapsuleBackground" && newBrush != null)
            {
                backgroundBorder.Background = newBrush as global::Microsoft.UI.Xaml.Media.Brush;
            }
        };
        this.sb2.Completed += Sb2_Completed;
    }
    private void List_SizeChanged(object sender, global::Microsoft.UI.Xaml.SizeChangedEventArgs e)
    {
        if (e.NewSize.Width > 0)
        {
            backgroundBorder.Width = e.NewSize.Width * 1.11;
            backgroundBorder.Height = e.NewSize.Height * .8;
            InitSelection();
        }
    }
    private void InitSelection()
    {
        try
        {
            if (list
                    .RenderSize.Width > 0
                && CurrentSelected == null
                )
            {
                {
                    var btn = list.FindVisualChild<global::Microsoft.UI.Xaml.Controls.Button>();
                    if (btn != null)
                    {
                        SelectMenuItem(btn, true);
                    }
                }
            }
        }
        catch (global::System.Exception ex)
        {
        }
    }
    private void NavigationCapsule_SizeChanged(object sender, global::Microsoft.UI.Xaml.SizeChangedEventArgs e)
    {
        if (CurrentSelected != null)
        {
            SelectMenuItem(CurrentSelected, false);
        }
        else
        {
            InitSelection();
        }
    }
    private void Capsule_Click(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var control = sender as global::Microsoft.UI.Xaml.Controls.ContentControl;
        if (control != null)
        {
            SelectMenuItem(control);
        }
    }
    public void GoLeft()
    {
        var itm = CurrentItem;
        if (itm != null)
        {
            var index = Items.IndexOf(itm);
            index--;
            if (index == -1)
            {
                index = Items.Count - 1;
            }
            SelectItemAtIndex(index);
        }
    }
    private global::dalnefen.Toolkit14.MenuItem CurrentItem
    {
        get
        {
            var itm = CurrentSelected?.DataContext as global::dalnefen.Toolkit14.MenuItem;
            if (itm == null)
            {
                itm = list.FindVisualChild<global::Microsoft.UI.Xaml.Controls.Button>()?.DataContext as global::dalnefen.Toolkit14.MenuItem;
            }
            return itm;
        }
    }
    private void SelectItemAtIndex(int index)
    {
        var container = list.ContainerFromIndex(index);
        if (container != null)
        {
            var button = container.FindVisualChild<Microsoft.UI.Xaml.Controls.Button>();
            if (button != null)
            {

                SelectMenuItem(button);
            }
        }
    }
    public void GoRight()
    {
        var itm = CurrentItem;
        if (itm != null)
        {
            var index = Items.IndexOf(itm);
            index++;
            if (index >= Items.Count)
            {
                index = 0;
            }
            SelectItemAtIndex(index);
        }
    }
    private void SelectMenuItem(global::Microsoft.UI.Xaml.Controls.ContentControl uie, bool animation = true)
    {
        var itm = uie.DataContext as global::dalnefen.Toolkit14.MenuItem;
        if (itm != null)
        {
            var current = Items.FirstOrDefault(c => c.Selected);
            if (current != null)
            {
                current.Selected = false;
                current.Update();
                CurrentSelected = uie;
            }
            itm.Selected = true;
            itm.Update();
        }
        var m = uie.TransformToVisual(controlRoot) as global::Microsoft.UI.Xaml.Media.MatrixTransform;
        if (animation)
        {
            startx.Value = brickTransform.TranslateX;
            endx.Value = m.Matrix.OffsetX;
            sb.Begin();
            sb2.Begin();
        }
        else
        {
            brickTransform.TranslateX = m.Matrix.OffsetX;
        }
        _maxHeight = global::System.Math.Max(uie.ActualHeight, _maxHeight);
        brick.Width = uie.ActualWidth;
        brick.Height = _maxHeight;
    }
    private void Sb2_Completed(object sender, object e)
    {
        var itm = CurrentSelected?.DataContext as global::dalnefen.Toolkit14.MenuItem;
        if (itm != null)
        {
            SelectionChanged?.Invoke(this, itm);
        }
    }
    public static readonly global::Microsoft.UI.Xaml.DependencyProperty ItemsProperty = global::Microsoft.UI.Xaml.DependencyProperty.Register(
        "Items",
        typeof(global::System.Collections.ObjectModel.ObservableCollection<global::dalnefen.Toolkit14.MenuItem>),
        typeof(NavigationCapsule),
        new global::Microsoft.UI.Xaml.PropertyMetadata(null, (d, args) =>
        {
            var capsule = d as NavigationCapsule;
            if (capsule != null)
            {
                capsule.RaiseItemsChanged();
            }
        }));
    }
}
#pragma warning restore 1591
