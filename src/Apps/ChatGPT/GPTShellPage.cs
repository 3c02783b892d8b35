using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using ParallaxGalleryControl;
using WhisperUI;
using WinRT;

namespace WhisperUI
{
    public sealed partial class GPTShellPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        private string _navtoTT;

        public GPTShellPageViewModel VM = IOC.Container.GetInstance<GPTShellPageViewModel>();

        public GPTShellPage()
        {
            this.InitializeComponent();

            this.maintxt.Text=ApplicationShared.UpdateAppName();
            if ((!AppGlobalSettings.AdaptiveTheme) && AppGlobalSettings.UseLightTheme)
                this.maintxt.Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Black);


            dalnefen.Toolkit14.UIMessageCenter.Action = (string c) => { };

            this.Loaded += Page_Loaded;

            this.VM.AddNewCallback = (c) => { this.root.Children.Add(c); };
            this.VM.AddNewGrid = this.root;

            this.logvb.Visibility = Visibility.Visible;

            this.navUI.Visibility = Visibility.Visible;
            this.navUI.SelectionChanged += async (NavigationCapsule a, global::dalnefen.Toolkit14.MenuItem b) => { await NavigateToMenuItem(b); };


            this.VM.PropertyChanged += (a, b) =>
            {
                if (b.PropertyName == nameof(VM.CanGoBack) && VM.CanGoBack == true)
                {
                    ReAlignGoBackButtonScreenPosition();
                }
            };
            this.SizeChanged += ShellPage_SizeChanged;
        }


        private void ShellPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReAlignGoBackButtonScreenPosition();
        }

        private void ReAlignGoBackButtonScreenPosition()
        {
            var item = global::WhisperUI.ViewManagementService.FindVisualChild<global::Microsoft.UI.Xaml.Controls.Button>(this.navUI);

            if (item != null)
            {
                var transform = item.TransformToVisual(this) as Microsoft.UI.Xaml.Media.MatrixTransform;
                if (transform != null)
                { 
                    this.gobackbtnrender.TranslateX = transform.Matrix.OffsetX-110;
                    this.gobackbtnrender.TranslateY = transform.Matrix.OffsetY;
                }
            }
        }

        public object MainGrid { get => this.root; }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            await VM.LoadAsync();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }



 
        private async Task NavigateToMenuItem(global::dalnefen.Toolkit14.MenuItem menu)
        {
            if (this.VM.Frames.ContainsKey((menu.Title)))
            {
                if (menu.PageType != null)
                {
                    if (menu.PageType == VM.Frame.CurrentSourcePageType && (VM.Frame.Content is dalnefen.Toolkit14.IReloadData old))
                    {
                        await old.ReloadDataAsync();
                    }
                    else
                        VM.Frame.Navigate(menu.PageType, menu.Parameter);
                }
                VM.RaisePropertyChanged(nameof(VM.CanGoBack));
            }
        }



        public UIElementCollection Root { get => this.root.Children; }
    }
}
