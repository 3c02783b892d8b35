using Windows.UI.WindowManagement.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using MoviesFinder;
using System.Windows.Input;

namespace WhisperUI;

public sealed partial class HeaderdHListControl : UserControl, INotifyPropertyChanged, IHasMoreItems, IHasMoreItems2, dalnefen.Toolkit14.ISupportSkeletonMode
{
    private bool _IsSkeletonMode;
    /// <summary>
    /// 内容是否为占位符
    /// </summary>
    public bool IsSkeletonMode
    {
        get => _IsSkeletonMode; set => Set(nameof(IsSkeletonMode), ref _IsSkeletonMode, value);
    }

    public void InitLoadMore()
    {
        if (!_inited)
        {
            LoadMore();
        }
    }

    private bool isBusy;
    public bool IsBusy
    {
        get => isBusy;
        private set => Set(nameof(IsBusy), ref isBusy, value);
    }


    private void Set<T>(string propertyName, ref T field, T value)
    {
        if ((field == null && value != null) || (field != null && !field.Equals(value)))
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    private string headerText;
    public string HeaderText
    {
        get { return headerText; }
        set
        {
            Set(nameof(HeaderText), ref headerText, value);
        }
    }

    private bool _showSeeAll;

    public bool ShowSeeAll
    {
        get { return _showSeeAll; }
        set { Set(nameof(ShowSeeAll), ref _showSeeAll, value); }
    }

    public string Source { get; set; }

    // Keep all data for slow loading in such slow-load-controls
    public ConcurrentQueue<IItem> WaitingList { get; set; } = new ConcurrentQueue<IItem>();

    private ObservableCollection<IItem> _items = new ObservableCollection<IItem>();

    private DateTime? _last;

    private SimpleCommand SeeAllCommand;
    public HeaderdHListControl()
    {
        SeeAllCommand = new(_ =>
        {
            try
            {
                PlaylistPageViewModel playlistPageViewModel = IOC.Container.GetInstance<PlaylistPageViewModel>();
                playlistPageViewModel.PlaylistType = "Source";
                var ids = new List<String>();
                if (Items.IsNotEmptyItems())
                {
                    foreach (var item in Items)
                    {
                        if (item is IIMDbItem x)
                            ids.Add(x.IMDbId);
                    }
                }
                playlistPageViewModel.CurrentPlaylist = new dalnefen.Toolkit14.IDGroup()
                {
                    Key = this.HeaderText,
                    Value = string.Join(",", ids.ToArray())
                };
                this.GotoPage(playlistPageViewModel);
            }
            catch (Exception ex)
            {
                this.WriteMessage(ex.Message, MessageTarget.All, LogLevel.Error);
                this.WriteMessage(ex.StackTrace, MessageTarget.All, LogLevel.Error);
            }
        });
        this.Items = new ObservableCollection<IItem>();
        InitializeComponent();
        HeaderdHListControl_SeeAll.Content = Extension.Translate("HeaderdHListControl_SeeAll");
        this.Items.CollectionChanged += Items_CollectionChanged;
        this.scroller.ViewChanged += Scroller_ViewChanged;
    }

    public bool LoadAll { get; set; }
    public void LoadMore()
    {
        if (_last == null || (DateTime.Now - _last.Value).TotalSeconds > 0.5)
        {
            _last = DateTime.Now;
        }
        else
        {
            return;
        }
        int size = PageSize <= 0 ? 6 : PageSize;
        List<IItem> list = new List<IItem>();
        while (size > 0 && WaitingList.TryDequeue(out var o))
        {
            size--;
            list.Add(o);
        }
        foreach (IItem item in list)
        {
            AddNewUIElement(item);
        }
    }

    public Size? ItemSize { get; set; }

    private void AddNewUIElement(IItem item)
    {
        if (item is IContinueItem continueItem)
        {

            stack.Children.Add(new ContinueControl(continueItem));
            return;
        }
        if (item is ProfileItem profileItem)
        {
            stack.Children.Add(new ProfileControl(profileItem));
            return;
        }
        if (item is ICastItem castItem)
        {
            var cast = new CoverCastControl(castItem);
            if (ItemSize.HasValue)
                cast.Width = ItemSize.Value.Width;
            stack.Children.Add(cast);
            return;
        }
        CoverControl coverControl = new((item as IIMDbItem)) { IsSkeletonMode = this.IsSkeletonMode };
        if (ItemSize.HasValue)
            coverControl.Width = ItemSize.Value.Width;
        stack.Children.Add(coverControl);
    }

    private void Scroller_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
    {
        if (sender is ScrollViewer scroller)
        {
            if (scroller.ScrollableWidth > 0 && scroller.HorizontalOffset > scroller.ScrollableWidth * 0.7)
            {
                if (WaitingList.Count > 0)
                {
                    LoadMore();
                }
            }
        }
    }

    public int? PageSizeOverride { get; set; }
    public int? PageSizeOverride2 { get; set; }

    public int PageSize
    {
        get
        {
            if (this.PageSizeOverride2.HasValue)
                return PageSizeOverride2.Value;
            if (XamarinExtension.IsiPad)
                return 12;//宽屏幕就多加载一点
            else
                return 6;
        }
    }

    private bool _inited;

    private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems is { } newItems)
            if (newItems.Cast<IItem>() is { } addedItems)
                foreach (IItem newItem in addedItems) { WaitingList.Enqueue(newItem); if (Items.Count > PageSize && (_inited == false)) { _inited = true; LoadMore(); } }
    }
    public ObservableCollection<IItem> Items
    {
        get { return this._items; }
        set
        {
            this._items = value;
            if (this.LoadAll)
                if (value.IsNotEmptyItems())
                {
                    PageSizeOverride2 = 100;
                    foreach (var item in value)
                    {
                        WaitingList.Enqueue(item);
                    }
                    LoadMore();
                }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
