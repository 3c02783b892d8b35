using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using MoviesFinder;
using System.Runtime.CompilerServices;
using NavigationEventArgs = Microsoft.UI.Xaml.Navigation.NavigationEventArgs;

namespace WhisperUI;

public sealed partial class EditProfilesPage : Page, INotifyPropertyChanged, NativeNavigable, IDismissable
{
    public Action HideSelf { get; set; }
    private SimpleCommand GoBackCommand;

    #region Properties

    public event PropertyChangedEventHandler PropertyChanged;


    private bool isBusy;
    public bool IsBusy
    {
        get => isBusy;
        private set => SetProperty("IsBusy", ref isBusy, value);
    }

    private string _currentTitle;
    public string CurrentTitle
    {
        get => _currentTitle;
        private set => SetProperty("CurrentTitle", ref _currentTitle, value);
    }

    private string _pageTitle;
    public string PageTitle
    {
        get => _pageTitle;
        private set => SetProperty("PageTitle", ref _pageTitle, value);
    }

    private void SetProperty<T>(string propertyName, ref T field, T value)
    {
        if ((field == null && value != null) || (field != null && !field.Equals(value)))
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    #endregion

    bool inited = false;
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        RaiseOnNavigatedTo(e.Parameter);
    }
    public void RaiseOnNavigatedTo(object e)
    {
        if (inited) return;
        inited = true;

        if (e is IEnumerable<ProfileItem> profiles)
        {
            var wraplist = new WrapHListControl(2, 10, 10, 160, 160);
            foreach (var i in profiles)
            {
                wraplist.Items.Add(i);
            }
            wraplist.InitLoadMore();
            wraplist.Margin = new Microsoft.UI.Xaml.Thickness(30, 0, 30, 0);

            this.rootStack.Children.Add(wraplist);
        }
    }

    public EditProfilesPage()
    {
        GoBackCommand = new SimpleCommand(where =>
        {
            try
            {
                if (Frame.CanGoBack)
                {
                    fadeoutsb.Completed -= FadeoutCompleted;
                    fadeoutsb.Completed += FadeoutCompleted;
                    fadeoutsb.Begin();
                }
            }
            catch (Exception exc)
            {
                XamarinExtension.WriteMessage(exc.Message);
                XamarinExtension.WriteMessage(exc.StackTrace);
            }
        });
        this.InitializeComponent();
        scroller.ViewChanged += Scroller_ViewChanged;
        editprofiles.Text = "EditprofilesText".Translate();
    }

    private void FadeoutCompleted(object sender, object e)
    {
        fadeoutsb.Completed -= FadeoutCompleted;
        Frame.GoBack(new Microsoft.UI.Xaml.Media.Animation.EntranceNavigationTransitionInfo());
    }

    private void Scroller_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
    {
        if (!((sender as ScrollViewer) is { } scrollViewer)) return;
        if (scrollViewer.ScrollableHeight <= 0) return;
        if (scrollViewer.VerticalOffset > scrollViewer.ScrollableHeight * 0.7)
        {
            (rootStack.Children.OfType<IHasMoreItems>().FirstOrDefault())?.LoadMore();
        }
    }
}
