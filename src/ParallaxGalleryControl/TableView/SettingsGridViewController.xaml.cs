using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Shapes;
using System.ComponentModel.Design;
using System.Text.RegularExpressions;
using dalnefen.Toolkit14;
using System.Threading.Tasks;
using static dalnefen.Toolkit14.SetttingsGroup;
using Windows.UI.Popups;

namespace ParallaxGalleryControl
{
    public sealed partial class SettingsGridViewController : Page, IHasSetttingsGroup, IReloadData, INativeNavigable
    {
        public int Version { get; set; }
        private object _locker = new object();

        public void UpdateGroupData(SetttingsGroup group)
        {
            _group = group;
        }

        public static SetttingsGroup EditGroup { get; set; }
        SetttingsGroup _group = null;
        public SetttingsGroup Group => _group;
        public int PageSize { get; set; } = 20;
        public Action<SetttingsGroup> GroupCallback { get; set; }
        ObservableCollection<SetttingsGroup.Item> Items = new ObservableCollection<SetttingsGroup.Item>();
        Queue<SetttingsGroup.Item> ItemsQueue = new Queue<SetttingsGroup.Item>();
        public SettingsGridViewController()
        {
            this.InitializeComponent();
            this.Loaded += SettingsGridViewController_Loaded;
        }
        private void SettingsGridViewController_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= SettingsGridViewController_Loaded;
            list.ChildrenBreadthFirst().OfType<ScrollViewer>().First().ViewChanged += ScrollViewer_ViewChanged;

            if (Version < 2)
            {
                if (Initializer.CurrentOption.PageBrush != null)
                {
                    this.Background = Initializer.CurrentOption.PageBrush?.Invoke();
                }

                if (Initializer.CurrentOption.EventHub != null)
                {
                    Initializer.CurrentOption.EventHub.BrushChanged += (a, b) =>
                    {
                        this.Background = Initializer.CurrentOption.PageBrush?.Invoke();
                    };
                }
            }
        }
        private void ScrollViewer_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {
            var sv = sender as ScrollViewer;
            if (sv is not null)
            {
                if (Initializer.CurrentOption.Platform == "Droid")
                {
                    LoadMore();
                    return;
                }

                if (sv.ScrollableHeight > 1 && Math.Abs((sv.ScrollableHeight - sv.VerticalOffset)) < 300)
                {
                    LoadMore();
                }
            }
        }

        public async void RaiseOnNavigatedTo(object e)
        {
            var nav = e as NavPack;
            if (nav is not null)
            {

                var p = nav.Param;
                if (p is SetttingsGroup g)
                {
                    Version = nav.Version;
                    _group = g;

                    var headerType = _group.Extension?.iOS?.HeaderType;
                    if (headerType is not null && headerType.IsNotEmptyItems())
                    {
                        var ui = Initializer.CurrentOption.UIElementGettr(new Item() { Type = "UIElement", DefaultValue = headerType });
                        if (ui != null)
                        {
                            list.Header = ui;
                        }
                    }
                    var reloadTask = g.ReloadCallbackAsync?.Invoke();
                    if (reloadTask != null)
                    {
                        await reloadTask;
                    }

                    Items.Clear();
                    var its = g.Settings.SelectMany(c => c.Items).ToArray();
                    ItemsQueue = new Queue<Item>(its);
                    LoadMore();

                    nav.Callback?.Invoke(this);
                    GroupCallback?.Invoke(g);
                }
            }
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            RaiseOnNavigatedTo(e.Parameter);
        }
        void LoadMore()
        {
            if (!dalnefen.Toolkit14.RateLimitor.CanEnter("SettingsGridViewController_LoadMore_" + Group.Key, TimeSpan.FromSeconds(1))) return;

            for (int i = 0; i < PageSize; i++)
            {
                var item = ItemsQueue.DequeueOrDefaultEX();
                if (item != null)
                {
                    lock (_locker)
                    {
                        Items.Add(item);
                    }
                }
            }
        }
        public event EventHandler<SettingsEntrySelectEventArgs> ItemSelected;
        private async void ListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (e.ClickedItem is Item item)
            {
                if (list.SelectionMode == ListViewSelectionMode.Multiple)
                {
                    Initializer.CurrentOption.NativeHandlerExecutor?.Invoke("SelectItem", new SetttingsGroupEventArgs { UISource = this,  Group = Group, SelectedItem = item });
                    list.SelectionMode = ListViewSelectionMode.None;
                    return;
                }

                if (item.Type == "PageGroup" && item.Group != null)
                {
                    ItemSelected?.Invoke(this, new SettingsEntrySelectEventArgs { SelectedItem = item,Group=item.Group });
                }
                else if (item.Type == "MultiValue")
                {
                    ItemSelected?.Invoke(this, new SettingsEntrySelectEventArgs { SelectedItem = item });
                }
                else
                {

                    var container = list.ContainerFromItem(e.ClickedItem);
                    if (container is ContentControl ctrl && ctrl.ContentTemplateRoot is ContentControl ct && ct.Content is IUIViewHasAnimator av)
                    {
                        av.StartAnimator(() =>
                        {
                            this.ItemSelected?.Invoke(container, new SettingsEntrySelectEventArgs { SelectedItem = item });
                        });
                    }
                    else
                        this.ItemSelected?.Invoke(container, new SettingsEntrySelectEventArgs { SelectedItem = item });
                }
            }
        }

        public async Task ReloadDataAsync()
        {
            lock (_locker)
            {
                try
                {

                    var its = _group.Settings.SelectMany(c => c.Items).ToArray();
                    Items.Clear();
                    ItemsQueue = new Queue<Item>(its.Skip(PageSize));
                    foreach (var it in its.Take(PageSize))
                    {
                        try
                        {
                            Items.Add(it);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        public async Task EditModeAsync()
        {
            list.SelectionMode = ListViewSelectionMode.Multiple;
        }

        private void ContentControl_RightTapped(object sender, RightTappedRoutedEventArgs e)
        {
            var control = sender as ContentControl;
            if (control is not null)
            {
                var dataContext = control.DataContext;
                if (dataContext != null)
                {
                    var setting = dataContext as SetttingsGroup.Item;
                    if (setting != null)
                    {
                        Initializer.CurrentOption.NativeHandlerExecutor?.Invoke("RightTappedItem", new SetttingsGroupEventArgs { UISource = control, Group = Group, SelectedItem = setting });
                    }
                }
            }
        }
    }
    public class NavPack
    {
        public Action<Control> RenderedControl { get; set; }
        public int Version { get; set; }
        public object Param { get; set; }
        public Action<IHasSetttingsGroup> Callback { get; set; }
    }
}
