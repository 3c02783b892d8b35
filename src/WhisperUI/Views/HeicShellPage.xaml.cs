#pragma warning disable 1591

using System.Threading.Tasks;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace WhisperUI
{
    /// <summary>
    /// HeicShellPage.
    /// </summary>
    public sealed partial class HeicShellPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        public HeicShellPageViewModel VM =  IOC.Container.GetInstance<HeicShellPageViewModel>();
        public ThemeColorViewModel ThemeColorVM =  IOC.Container.GetInstance<ThemeColorViewModel>();
        /// <summary>
        /// HeicShellPage Constructor
        /// </summary>
        public HeicShellPage()
        {
            this.InitializeComponent();

                   if (AppGlobalSettings.IsMediaInfoProbeApp)
                    {
                        downloadConrol.Visibility = Visibility.Collapsed;
                    }

               UIMessageCenter.Action = (c) =>
                {
                  
                };
            Loaded += Page_Loaded;
            VM.AddNewCallback = (element) =>
             {
                 root.Children.Add(
                     element
                     );
             };
            VM.AddNewGrid = root;
            logvb.Visibility = Visibility.Visible;
            navUI.Visibility = Visibility.Visible;
            navUI.SelectionChanged += async (a,b)=>
            {
                await NavigateToMenuItem(b);
            };
            VM.PropertyChanged += (a, b) =>
            {
                if(b.PropertyName == "CanGoBack")
                    if (VM.CanGoBack)
                    {
                        ReAlignGoBackButtonScreenPosition();
                    }
            };
            SizeChanged += ShellPage_SizeChanged;
            if (AppGlobalSettings.IsUno5App)
            {
                ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
                ThemeColorVM.DarkThemeColor = (41, 43, 48);
                ThemeColorVM.LightThemeColor = (219, 219, 219);
                ThemeColorVM.BrushCallback = (c) =>
                {
                    this.Background = (c);
                };
                ThemeColorVM.ReloadThemeColor();
            }
        }
        private void ShellPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReAlignGoBackButtonScreenPosition();
        }
        private void ReAlignGoBackButtonScreenPosition()
        {
            var button = ViewManagementService.FindVisualChild<Button>(this.navUI);
            if(button != null)
            {
                var pos = button.TransformToVisual(this) as MatrixTransform;
                if(pos != null)
                {
                    gobackbtnrender.TranslateX = pos.Matrix.OffsetX - 110;
                    gobackbtnrender.TranslateY = pos.Matrix.OffsetY;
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
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            await VM.LoadAsync();
        }
        private async Task NavigateToMenuItem(MenuItem menu)
        {
            if (VM.Frames.ContainsKey(menu.Title) )
            {

                if (menu.PageType != null )
                {
                    if (menu.PageType == VM.Frame.CurrentSourcePageType && VM.Frame.Content is IReloadData x)//如果之前已经实例化的页面类型和当前要实例化的相同
                    {
                        await x.ReloadDataAsync();
                    }
                    else
                    {
                        VM.Frame.Navigate(menu.PageType, menu.Parameter);
                    }

                }
                VM.RaisePropertyChanged(nameof(VM.CanGoBack));


            }

        }
    public UIElementCollection Root
        {
            get
            {
                return root.Children;
            }
        }
    }
}

#pragma warning restore 1591
