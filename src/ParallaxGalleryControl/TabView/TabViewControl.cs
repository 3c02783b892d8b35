using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace ParallaxGalleryControl
{
    public sealed partial class TabViewControl : UserControl, INotifyPropertyChanged
    {
        public ObservableCollection<TabViewItem> Items { get => _items; }
        ObservableCollection<TabViewItem> _items = new ObservableCollection<TabViewItem>();

        public TabViewItem? CurrentItem { get; set; }
        public TabViewControl()
        {
            this.InitializeComponent();
            this.Loaded += TabViewControl_Loaded;
        }

        private void TabViewControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= TabViewControl_Loaded;
            sb.Completed += Sb_Completed;
            sb2.Completed += Sb_Completed;
        }

        public bool ForceReload { get; set; }

        public void ReloadCurrentPage()
        {
            ForceReload = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentItem)));

        }

        public int AnimationType
        {
            get { return (int)GetValue(AnimationTypeProperty); }
            set { SetValue(AnimationTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for AnimationType.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AnimationTypeProperty =
            DependencyProperty.Register("AnimationType", typeof(int), typeof(TabViewControl), new PropertyMetadata(0));

        public bool UseNative
        {
            get { return (bool)GetValue(UseNativeProperty); }
            set { SetValue(UseNativeProperty, value); }
        }

        public static readonly DependencyProperty UseNativeProperty =
            DependencyProperty.Register("UseNative", typeof(bool), typeof(TabViewControl), new PropertyMetadata(false));


        public bool HideBar
        {
            get { return (bool)GetValue(HideBarProperty); }
            set { SetValue(HideBarProperty, value); }
        }

        public static readonly DependencyProperty HideBarProperty =
            DependencyProperty.Register("HideBar", typeof(bool), typeof(TabViewControl), new PropertyMetadata(false));

        public string BarPosition
        {
            get { return (string)GetValue(BarPositionProperty); }
            set { SetValue(BarPositionProperty, value); }
        }

        public static readonly DependencyProperty BarPositionProperty =
            DependencyProperty.Register("BarPosition", typeof(string), typeof(TabViewControl), new PropertyMetadata("Bottom"));

        public double? BedWidth
        {
            get { return (double?)GetValue(BedWidthProperty); }
            set { SetValue(BedWidthProperty, value); }
        }

        public static readonly DependencyProperty BedWidthProperty =
            DependencyProperty.Register("BedWidth", typeof(double?), typeof(TabViewControl), new PropertyMetadata(null));

        public Brush BrickBrush
        {
            get { return (Brush)GetValue(BrickBrushProperty); }
            set { SetValue(BrickBrushProperty, value); }
        }

        public static readonly DependencyProperty BrickBrushProperty =
            DependencyProperty.Register("BrickBrush", typeof(Brush), typeof(TabViewControl), new PropertyMetadata("#FFFFFF".ToBrush()));


        public double BrickOpacity
        {
            get { return (double)GetValue(BrickOpacityProperty); }
            set { SetValue(BrickOpacityProperty, value); }
        }

        public static readonly DependencyProperty BrickOpacityProperty =
            DependencyProperty.Register("BrickOpacity", typeof(double), typeof(TabViewControl), new PropertyMetadata(1.0));


        public CornerRadius BrickCornerRadius
        {
            get { return (CornerRadius)GetValue(BrickCornerRadiusProperty); }
            set { SetValue(BrickCornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty BrickCornerRadiusProperty =
            DependencyProperty.Register("BrickCornerRadius", typeof(CornerRadius), typeof(TabViewControl), new PropertyMetadata(new CornerRadius(12)));

        public CornerRadius BedCornerRadius
        {
            get { return (CornerRadius)GetValue(BedCornerRadiusProperty); }
            set { SetValue(BedCornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty BedCornerRadiusProperty =
            DependencyProperty.Register("BedCornerRadius", typeof(CornerRadius), typeof(TabViewControl), new PropertyMetadata(new CornerRadius(0)));


        public Thickness BrickMargin
        {
            get { return (Thickness)GetValue(BrickMarginProperty); }
            set { SetValue(BrickMarginProperty, value); }
        }

        public static readonly DependencyProperty BrickMarginProperty =
            DependencyProperty.Register("BrickMargin", typeof(Thickness), typeof(TabViewControl), new PropertyMetadata(new Thickness(0)));


        public Thickness BedMargin
        {
            get { return (Thickness)GetValue(BedMarginProperty); }
            set { SetValue(BedMarginProperty, value); }
        }

        public static readonly DependencyProperty BedMarginProperty =
            DependencyProperty.Register("BedMargin", typeof(Thickness), typeof(TabViewControl), new PropertyMetadata(new Thickness(0)));


        public Thickness BedPadding
        {
            get { return (Thickness)GetValue(BedPaddingProperty); }
            set { SetValue(BedPaddingProperty, value); }
        }

        public static readonly DependencyProperty BedPaddingProperty =
            DependencyProperty.Register("BedPadding", typeof(Thickness), typeof(TabViewControl), new PropertyMetadata(new Thickness(0)));


        public event PropertyChangedEventHandler? PropertyChanged;

        public Brush BedBrush
        {
            get { return (Brush)GetValue(BedBrushProperty); }
            set { SetValue(BedBrushProperty, value); }
        }

        public static readonly DependencyProperty BedBrushProperty =
            DependencyProperty.Register("BedBrush", typeof(Brush), typeof(TabViewControl), new PropertyMetadata("#FFFFFF".ToBrush()));

        bool _horizontal => BarPosition == "Left" || BarPosition == "Right";

        public bool IsIOS => false;

        public double BarWidth => root.ActualWidth;

        static object _locker = new object();


        public void Apply()
        {
            lock (_locker)
            {
                root.Visibility = Visibility.Collapsed;
                if (Items.IsNotEmptyItems())
                {
                    if (!UseNative || !IsIOS)
                    {
                        if (_horizontal)
                        {
                            root.RowDefinitions.Clear();
                        }
                        else
                        {
                            root.ColumnDefinitions.Clear();
                        }

                        foreach (var e in root.Children.OfType<FrameworkElement>().ToList())
                        {

                            if (e.Tag?.ToString() != "Internal")
                            {
                                root.Children.Remove(e);

                            }
                        }
                        var index = 0;
                        foreach (var item in Items.OrderBy(c => c.Priority))
                        {
                            item.Index = index++;
                            if (_horizontal)
                            {
                                root.RowSpacing = 16;

                                root.RowDefinitions.Add(new RowDefinition()
                                {
                                    Height = new GridLength(1, GridUnitType.Auto),

                                });

                            }
                            else
                            {
                                root.ColumnDefinitions.Add(new ColumnDefinition()
                                {
                                    Width = new GridLength(1, GridUnitType.Star),

                                });

                            }
                            var itemControl = new TabViewItemControl(item)
                            {
                                ChildContent = (item?.Content ?? ExtInternal.Translate(item))
                            };
                            itemControl.Clicked += Btn_Clicked;
                            root.Children.Add(itemControl);
                            if (_horizontal)
                            {
                                Grid.SetRow(itemControl, item.Index);
                            }
                            else
                            {
                                Grid.SetColumn(itemControl, item.Index);
                            }
                        }
                    }

                    if (!HideBar)
                    {
                        root.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        public UIElement CurrentBody => body.Children?.FirstOrDefault();


        private void Btn_Clicked(object sender, object e)
        {
            if (sender is TabViewItem el)
            {
                SelectItem(el);
            }
        }

        public void SelectItem(TabViewItem newTabItem)
        {
            CurrentItem = newTabItem;

            double? callWith = null;
            if (AnimationType == 0)
            {
                if (BedWidth != null)
                {
                    callWith = BedWidth.Value / Items.Count;
                }
                if (callWith == null)
                {
                    callWith = brickBorder.ActualWidth + BrickMargin.Right + BrickMargin.Left;
                }
                if (Items.Count > 0)
                {

                    endx.Value = (CurrentItem?.Index ?? 0) * callWith.Value;
                    sb.Begin();
                }
            }

            if (AnimationType == 1)
            {
                sb2.Begin();
                if (_horizontal)
                {
                    Grid.SetRow(brickBorder, newTabItem.Index);
                }
                else
                {
                    Grid.SetColumn(brickBorder, newTabItem.Index);

                }

            }
            if (AnimationType == 2)
            {
                body.Children.Clear();
                body.Children.Add(CurrentItem.BodyContent);

                foreach (TabViewItem item in Items)
                {
                    if (item.Content is ISelectable sc)
                    {
                        sc.UpdateSelectionStatus(CurrentItem == item);
                    }
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentItem)));

                if (_horizontal)
                {
                    Grid.SetRow(brickBorder, CurrentItem.Index);
                }
                else
                {
                    Grid.SetColumn(brickBorder, CurrentItem.Index);
                }
            }
        }

        private void Sb_Completed(object sender, object e)
        {
            startx.Value = endx.Value;
            body.Children.Clear();
            body.Children.Add(CurrentItem.BodyContent);

            foreach (TabViewItem item in Items)
            {
                if (item.Content is ISelectable sc2)
                {
                    sc2.UpdateSelectionStatus(CurrentItem == item);
                }
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentItem)));

        }
    }
}
