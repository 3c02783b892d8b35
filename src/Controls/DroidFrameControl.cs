using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Windows.Foundation;
using Windows.Foundation.Collections;

using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

namespace WhisperUI
{
    public sealed partial class DroidFrameControl : UserControl, IPageNavigator, IUIElementPresenter, INotifyPropertyChanged
    {
        object _lastPayload = null;

        Action _dismissPresentedCallback;

        public Action CloseCallback { get; set; }

        public Type Page { get; }
        public object Parameter { get; }
        public object Payload { get; }

        public Frame Frame { get; set; }
        public ScrollViewer Scroller { get; set; }

        Stack<object> _payloadsHistory = new Stack<object>();
        public DroidFrameControl(Type page, object parameter, object payload)
        {
            Page = page;
            Parameter = parameter;
            Payload = payload;

            InitializeComponent();
            Frame = new Frame();
            Scroller = new ScrollViewer();
            Scroller.ViewChanged += (a, b) =>
            {
                if (Scroller.ScrollableHeight > 0 && Scroller.VerticalOffset > Scroller.ScrollableHeight * 0.7)
                    (Frame.Content as MoviesFinder.IHasMoreItems)?.LoadMore();
            };

            ApplyPageConfig(payload);

            closeBtn.Click += (a, b) => { CloseCallback?.Invoke(); };

            backBtn.Click += (a, b) => { TryGoBack(); };

            Frame.Navigated += (a, b) =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanGoBackFrame)));
            };

            Loaded += DroidFrameControl_Loaded;

        }



        void ApplyPageConfig(object payload)
        {
            _lastPayload = payload;

            bool hasScroller = true;

            if (payload != null && payload is Dictionary<string, object> inputParamsDic)
            {
                if (inputParamsDic.ContainsKey("HasCloseButton"))
                {
                    var hasClose = (bool)inputParamsDic["HasCloseButton"];
                    closeBtn.Visibility = hasClose ? Visibility.Visible : Visibility.Collapsed;
                }

                if (inputParamsDic.ContainsKey("HasBackButton"))
                {
                    var hasBack = (bool)inputParamsDic["HasBackButton"];
                    backBtnGrid.Visibility = hasBack ? Visibility.Visible : Visibility.Collapsed;
                }

                if (inputParamsDic.ContainsKey("HasScroller"))
                {
                    hasScroller = (bool)inputParamsDic["HasScroller"];
                }
            }
            else
            {
                closeBtn.Visibility = Visibility.Visible;
                backBtnGrid.Visibility = Visibility.Visible;
            }


            if (hasScroller == true)
            {
                if (root.Children.FirstOrDefault() == null)
                {
                    if (Scroller.Content == null)
                    {
                        Scroller.Content = Frame;
                    }
                    root.Children.Add(Scroller);
                }
                else if (root.Children.FirstOrDefault().GetType() != typeof(ScrollViewer))
                {
                    root.Children.RemoveAt(0);
                    Scroller.Content = Frame;
                    root.Children.Add(Scroller);
                }
            }
            else
            {
                if (root.Children.FirstOrDefault() == null)
                {
                    if (Scroller.Content != null)
                    {
                        Scroller.Content = null;
                    }
                    root.Children.Add(Frame);
                }
                else if (root.Children.FirstOrDefault().GetType() != typeof(Frame))
                {
                    root.Children.RemoveAt(0);
                    Scroller.Content = null;
                    root.Children.Add(Frame);
                }
            }
        }

        public bool CanGoBackFrame => Frame?.CanGoBack ?? false;

        private void DroidFrameControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= DroidFrameControl_Loaded;
            NavigateToPage(Page, Parameter, Payload);
        }


        public bool TryClose()
        {
            CloseCallback?.Invoke();
            return true;
        }

        public bool TryGoBack()
        {
            if (Frame.CanGoBack)
            {
                Frame.GoBack();

                _payloadsHistory.TryPop(out var curPayload);
                if (_payloadsHistory.TryPeek(out var lastPayload))
                {
                    ApplyPageConfig(lastPayload);
                }
                else
                {
                    ApplyPageConfig(null);
                }
                return true;
            }
            else
            {
                CloseCallback?.Invoke();
            }
            return true;
        }

        public void NavigateToPage(Type page, object parameter, object payload)
        {
            _payloadsHistory.Push(payload);

            ApplyPageConfig(payload);

            if (Scroller?.Content != null && XamarinExtension.IsDROID)
            {
                Scroller.ScrollToVerticalOffset(0);
            }

            Frame.Navigate(page, parameter);
        }

        public void Present(UIElement element)
        {
            parent.Children.Add(element);
            _dismissPresentedCallback = () => { parent.Children.Remove(element); _dismissPresentedCallback = null; };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void DismissPresented() => _dismissPresentedCallback?.Invoke();
    }
}
