using dalnefen.ScorpioPlayer.Core.NewPlayback;
using dalnefen.Toolkit14;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Generic = System.Collections.Generic;

namespace WhisperUI
{
    public sealed partial class PlaylistSwitherControl : UserControl, IUIViewLazyer, INotifyPropertyChanged
    {
        PlaylistPageViewModel VM;
        public SimpleCommand ShowCommand;
        string[] _labels;

        public event System.EventHandler<UIViewLazyerEventArgs> Selected;
        public string TextTitle { get; set; }
        public event PropertyChangedEventHandler? PropertyChanged;
        public event EventHandler<TypedEventArgs<object>> ViewClicked;
        public string Id
        {
            get
            {
                return VM?.PlaylistType;
            }
        }
        public IIndicator Indicator
        {
            get; set;
        }
        public Microsoft.UI.Xaml.UIElement CreateView
        {
            get
            {
                return this;
            }
        }

        public IUIElementPresenter UIElementPresenter
        {
            get;
            set;
        }

        public PlaylistSwitherControl(string json = null)
        {
            if (json != null)
            {
                var data = json.FromJSONObject<dalnefen.Toolkit14.bp<string, string[]>>(new dalnefen.Toolkit14.bp<string, string[]>("", new string[0]));
                _labels = data.Labels;
                this.TextTitle = data?.Title;
            }

            ShowCommand = new SimpleCommand((where) =>
            {
                if (XamarinExtension.IsDROID)
                {
                    AppGlobalSettings.TryVibration();
                    Selected?.Invoke(this, new UIViewLazyerEventArgs { });

                    if (UIElementPresenter != null)
                    {
                        if (_labels.IsNotEmptyItems())
                        {
                            XamarinExtension.BuildMenu<string>(_labels, (s) =>
                            {
                                ViewClicked?.Invoke(this, new TypedEventArgs<object> { Value = s });
                            }, (s) =>
                            {
                                return s ?? "";
                            }, null,
                            null, "", "", false, null, null,
                            false, true, null, null, null, UIElementPresenter);
                        }

                    }
                }
            });
            this.InitializeComponent();
        }

        public PlaylistSwitherControl()
        {
            ShowCommand = new SimpleCommand(async (where) =>
            {
                AppGlobalSettings.TryVibration();
                Selected?.Invoke(this, new UIViewLazyerEventArgs { });

            });
            this.InitializeComponent();

        }
        public void ClickedOnItem(object item)
        {
            var s = item?.ToString();
            if (s != null && s.IsNotEmptyItems())
            {

                this.TextTitle = s;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(TextTitle)));
            }

        }

    }
}
