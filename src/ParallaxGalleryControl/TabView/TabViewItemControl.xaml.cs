using System;

using Microsoft.UI.Xaml.Controls;

using dalnefen.Toolkit14;

using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace ParallaxGalleryControl;

public sealed partial class TabViewItemControl : UserControl {
    public TabViewItemControl(TabViewItem item) {
        Item = item;
        this.InitializeComponent();
        btn.Click += Btn_Click; ;
    }

    private void Btn_Click(object sender, RoutedEventArgs e) {
        Clicked?.Invoke(Item, e);
    }

    private object _content;
    public object ChildContent { get => _content; set { _content = value; btn.Content = value; } }

    public event EventHandler<object> Clicked;

    public TabViewItem Item { get; }
 
}
