using System.Threading.Tasks;
using dalnefen.Toolkit14;
using System;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace WhisperUI
{
    public sealed partial class ShellPage : Page
    {
        public ShellPageViewModel VM = IOC.Container.GetInstance<ShellPageViewModel>();
        public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();
        public ShellPage()
        {
            InitializeComponent();

            if (AppGlobalSettings.IsWhisperUIApp)
            {
                HeroOverlayImage.Visibility = Visibility.Visible;

            }

            if (AppGlobalSettings.IsSkiaMacOSApp)
            {
                HeroOverlayImage.Visibility = Visibility.Collapsed;

            }

            dalnefen.Toolkit14.UIMessageCenter.Action = (c) => { };



            this.Loaded += Page_Loaded;

            VM.GetXamlRootCallback = () => { return this.XamlRoot; };
            VM.AddNewCallback = (c) =>
            {
                root.Children.Add(c);

            };


            VM.AddNewGrid = root;
            logvb.Visibility = Visibility.Visible;

            navUI.Visibility = Visibility.Visible;
            navUI.SelectionChanged += async (a, b) =>
            {
                await NavigateToMenuItem(b);
            };

            VM.PropertyChanged += (a, b) =>
            {
                if (b.PropertyName == "CanGoBack")
                {
                    if (VM.CanGoBack == true)
                    {
                        ReAlignGoBackButtonScreenPosition();

                    }
                }
            };


            if (AppGlobalSettings.IsUno5App)
            {

                ThemeColorVM.GetXamlRootCallback = () => { return this.XamlRoot; };
                ThemeColorVM.DarkThemeColor = ((41, 43, 48));
                ThemeColorVM.LightThemeColor = ((219, 219, 219));

                ThemeColorVM.BrushCallback = (c) =>
                {
                    this.Background = c;
                };

                ThemeColorVM.ReloadThemeColor();
            }


            this.SizeChanged += ShellPage_SizeChanged;


        }


        private void ShellPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReAlignGoBackButtonScreenPosition();
        }

        void ReAlignGoBackButtonScreenPosition()
        {
            var nextbtn = ViewManagementService.FindVisualChild<Button>(navUI);
            if (nextbtn != null)
            {



                var transform = nextbtn.TransformToVisual(this) as Microsoft.UI.Xaml.Media.MatrixTransform;

                if (transform != null)
                {
                    gobackbtnrender.TranslateX = transform.Matrix.OffsetX - 110;
                    gobackbtnrender.TranslateY = transform.Matrix.OffsetY;

                }



            }
        }






        public object MainGrid
        {
            get { return root; }
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _ = LoadViewModelDelayedAsync();
        }

        async Task NavigateToMenuItem(MenuItem menu)
        {
            if (VM.Frames.ContainsKey(menu.Title))
            {
                VM.Frame = VM.Frames[menu.Title];

                if (menu.PageType != null)
                {
                    if (VM.Frame.CurrentSourcePageType == menu.PageType && VM.Frame.Content is IReloadData iReloadData)
                    {
                        await iReloadData.ReloadDataAsync();
                    }
                    else
                    {
                        VM.Frame.Navigate(menu.PageType, menu.Parameter);

                    }
                }

                VM.RaisePropertyChanged("CanGoBack");
            }
        }

        public UIElementCollection Root => root.Children;

        private async Task LoadViewModelDelayedAsync()
        {
            await System.Threading.Tasks.Task.Delay(500);

            IOC.RunAtUI(async () =>
            {
                await VM.LoadAsync();
            });
        }
    }
}
