using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media.Animation;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Storage;
using Windows.System;




namespace WhisperUI
{
    public sealed partial class DLShellPage : Page
    {
        public DLShellPageViewModel VM = IOC.Container.GetInstance<DLShellPageViewModel>();
        public DLShellPage()
        {
            this.InitializeComponent();

            if (AppGlobalSettings.IsYouTubeNextApp)
            {
                // Hide Bottom AStatus Bar for YouTube Next App
                root.Children.Remove(bottomBar);
            }


            UIMessageCenter.Action = (m) => { }; // Native app does not popup dialog at root
            Loaded += Page_Loaded;
            VM.AddNewCallback = (c) => { root.Children.Add(c); }; // Your UIElement AddNew callback here
            VM.AddNewGrid = this.root;  // Some UIElement can directly add to this grid without a container.


            logvb.Visibility = Visibility.Visible;

            navUI.Visibility = Visibility.Visible;
            navUI.SelectionChanged += async (a, b) =>
            {
                await this.NavigateToMenuItem(b);
            };


            this.VM.PropertyChanged += (a, b) =>
            {
                if (b.PropertyName == nameof(this.VM.CanGoBack))
                {
                    if (this.VM.CanGoBack)
                    {
                        this.ReAlignGoBackButtonScreenPosition();
                    }
                }
            };


            // Declare action for handling Settings Group List pageNavigationEvent

            ConstantValues.NativeHandlers["PageNavigation"] = async (c) =>
            {
                var vm = IOC.Container.GetInstance<DLShellPageViewModel>();
                var selectedSetting = c.SelectedItem?.DefaultValue;
                var pageType = c.SelectedItem?.Values?.FirstOrDefault()?.Type;
                var argument = c.SelectedItem?.Values?.FirstOrDefault()?.DefaultValue;
                if (pageType.IsNotEmptyItems())
                {
                    var type = Type.GetType(pageType);
                    if (type != null)
                    {
                        vm.Frame.Navigate(type, argument);
                    }
                }
                return null;
            };

            this.SizeChanged += this.ShellPage_SizeChanged;
        }


        private void ShellPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ReAlignGoBackButtonScreenPosition();
        }

        private void ReAlignGoBackButtonScreenPosition()
        {
            var ctrl = ViewManagementService.FindVisualChild<Button>(this.navUI);
            if (ctrl != null)
            {
                var transform = ctrl.TransformToVisual(this) as Microsoft.UI.Xaml.Media.MatrixTransform;

                if (transform != null)
                {
                    this.gobackbtnrender.TranslateX = transform.Matrix.OffsetX - 110;
                    this.gobackbtnrender.TranslateY = transform.Matrix.OffsetY;
                }
            }
        }

        public object MainGrid
        {
            get
            {
                return this.root;
            }
        }


        async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Delay(500);
            await IOC.RunAtUI(async () => await VM.LoadAsync());
        }

        private async Task NavigateToMenuItem(MenuItem menu)
        {
            if (VM.Frames.ContainsKey(menu.Title))
            {
                VM.Navigation.AppFrame = VM.Frame = VM.Frames[menu.Title];
                if (menu.PageType != null)
                {
                    if (menu.PageType == VM.Frame.CurrentSourcePageType && VM.Frame.Content is IReloadData r)
                    {
                        await r.ReloadDataAsync();
                    }
                    else
                    {
                        _ = VM.Frame.Navigate(menu.PageType, menu.Parameter);
                    }
                }
                VM.RaisePropertyChanged(nameof(VM.CanGoBack));
            }
        }



        public UIElementCollection Root
        {
            get { return this.root.Children; }
        }
    }
}
