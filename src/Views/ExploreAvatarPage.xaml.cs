/*
 * Shows a grid of avatar icons from the CDN and hands the chosen icon to a profile. On navigation,
 * RaiseOnNavigatedTo stores the incoming ProfileItem in a static field. It then builds a
 * three-column wrap list of icon items and adds it to the container. Scrolling fades in the header
 * and filter border and asks the list for more items near the bottom. Going back plays a fade-out
 * storyboard before calling Frame.GoBack.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using WinRT;
using Windows.UI.Text;
using Microsoft.UI.Xaml.Markup;
using System.ComponentModel;
using System.Linq;
using System;
using System.Diagnostics.CodeAnalysis;
using MoviesFinder;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Windows.System;
using Windows.UI.ViewManagement;
using Microsoft.UI.Xaml.Input;
using System.Linq.Expressions;

namespace WhisperUI;

public sealed partial class ExploreAvatarPage : global::Microsoft.UI.Xaml.Controls.Page, global::System.ComponentModel.INotifyPropertyChanged, global::MoviesFinder.NativeNavigable, global::IDismissable
{
    SimpleCommand ShowCommand;
    SimpleCommand GoBackCommand;
    Thickness? topPadding;
    public Action HideSelf { get; set; }
    bool isBusy;
    public bool IsBusy
    {
        get => isBusy;
        private set => this.Set(nameof(IsBusy), ref isBusy, value);
    }
    string _currentTitle;
    public string CurrentTitle
    {
        get => _currentTitle;
        private set => this.Set(nameof(CurrentTitle), ref _currentTitle, value);
    }
    
    
    string _pageTitle;
    public string PageTitle
    {
        get => _pageTitle;
        private set => this.Set(nameof(PageTitle), ref _pageTitle, value);
    }
    
    string KEY;
    /// <summary>
    /// Shared by every instance: each navigation overwrites it, and it becomes null when the
    /// parameter is not a ProfileItem.
    /// </summary>
    public static ProfileItem _ProfileItem;

    /// <summary>The avatar goes to the profile being edited, or to a new profile when none is.</summary>
    public static ProfileItem ChooseAvatar(string poster)
    {
        // Because the field is static, the poster is written onto the instance passed by the
        // latest navigation, so any holder of that object sees the change.
        var item = _ProfileItem ?? new ProfileItem { ID = -1 };
        item.Poster = poster;
        item.Raise();
        return item;
    }
    public ExploreAvatarPage()
    {
        GoBackCommand = new(where =>
        {
            try
            {
                if (Frame.CanGoBack)
                {
                    // Removing before adding keeps repeated back commands from stacking handlers
                    // and calling GoBack more than once.
                    fadeoutsb.Completed -= FadeoutCompleted;
                    fadeoutsb.Completed += FadeoutCompleted;
                    fadeoutsb.Begin();
                }
            }
            catch (Exception e)
            {
                e.Message.WriteMessage(MessageTarget.Console, LogLevel.Error);
                e.StackTrace.WriteMessage(MessageTarget.Console, LogLevel.Error);
            }
        });
        ShowCommand = new(async where =>
        {
            
        });
        this.InitializeComponent();
        this.Loaded += ExploreAvatarPage_Loaded;
        // The scroller field exists only after InitializeComponent, so this subscription must
        // follow it.
        scroller.ViewChanged += Scroller_ViewChanged;
    }

    private void FadeoutCompleted(object sender, object e)
    {
        // Unsubscribing here makes the handler run once per fade-out.
        fadeoutsb.Completed -= FadeoutCompleted;
        Frame.GoBack(new EntranceNavigationTransitionInfo());
    }

    private void ShowButtonGrid_Tapped(object sender, TappedRoutedEventArgs e)
    {
        ShowCommand.Execute(null);
    }

    private void Scroller_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
    {
        if (sender is ScrollViewer scrollViewer)
        {
            if ((scrollViewer.ScrollableHeight > 0))
            {
                // The filter border stays hidden up to offset 100 and rises linearly to full
                // opacity at 200; at offset 150 it is 0.5.
                var opacity2 = scrollViewer.VerticalOffset / 100 - 1;
                if (opacity2 > 1)
                {
                    opacity2 = 1;
                }
                else if (opacity2 < 0)
                {
                    opacity2 = 0;
                }
                this.filterTopBorder.Opacity = opacity2;
                
                // The header fades in faster: 0 up to offset 50 and 1 at 100; at offset 75 it is
                // 0.5.
                var opacity = scrollViewer.VerticalOffset / 50 - 1;
                if (opacity > 1)
                {
                    opacity = 1;
                }
                else if (opacity < 0)
                {
                    opacity = 0;
                }
                this.header.Opacity = opacity;
                // This test passes on every view change beyond 70% of the scrollable height, so
                // LoadMore can be called many times in a row.
                if (scrollViewer.VerticalOffset > scrollViewer.ScrollableHeight * 0.7)
                {
                    var h = this.container.Items.OfType<IHasMoreItems>().FirstOrDefault();
                    if (h != null)
                    {
                        h.LoadMore();
                    }
                }
            }
        }
    }

    private void ExploreAvatarPage_Loaded(object sender, RoutedEventArgs e)
    {
        // Detaching first means the tap handlers are attached only once, even if Loaded fires
        // again.
        this.Loaded -= ExploreAvatarPage_Loaded;
        this.showButtonGrid.Tapped += ShowButtonGrid_Tapped;
        this.showButtonGrid2.Tapped += ShowButtonGrid_Tapped;
        // The `as` cast leaves the background null if the resource is not a Brush.
        this.header.Background = App.Current.Resources["SystemControlChromeMediumAcrylicElementMediumBrush"] as Brush;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    void Set<T>(string propertyName, ref T field, T value)
    {
        // An event fires only when the value actually changes by Equals; null to null raises
        // nothing.
        if ((field == null && value != null) || (field != null && !field.Equals(value)))
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        RaiseOnNavigatedTo(e.Parameter);
        base.OnNavigatedTo(e);
    }

    public void RaiseOnNavigatedTo(object e)
    {
        // The finally block resets IsBusy even when building the list fails.
        IsBusy = true;
        try
        {
            _ProfileItem = e as ProfileItem;
            
            var itemMargin = 16;
            if (XamarinExtension.IsiPad)
            {
                itemMargin = 24;
            }
            var itemsControl = new WrapHListControl(maxColumns: 3, itemMargin, itemMargin);
            // The limit is read from the setting on every loop check, with a default of "69". A
            // non-numeric value makes Convert throw, and the empty catch then leaves the page
            // without a list.
            for (var i = 0; i < Convert.ToInt32(dalnefen.Toolkit.UrlService.Get("SMF_Icons_Count", "69")); i++)
            {
                itemsControl.Items.Add(new ProfileItem()
                {
                    ID = -1,
                    Poster = $"{ConstantValues.DefaultCDN}/dl/img/icons/{i}.png"
                });
            }

            itemsControl.InitLoadMore();
            // Each navigation adds another list, so the container keeps any lists added earlier.
            this.container.Items.Add(itemsControl);
        }
        catch (Exception)
        {
        }
        finally
        {
            IsBusy = false;
        }
    }
}
