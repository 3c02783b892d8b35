using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace WhisperUI
{
    public sealed partial class TTSShellPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        public TTSShellPageViewModel VM = IOC.Container.GetInstance<TTSShellPageViewModel>();
        public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();
        public TTSShellPage()
        {
            this.InitializeComponent();

            if (AppGlobalSettings.IsSkiaMacOSApp)
            {
                if (AppGlobalSettings.IsFasterSpeechStudioApp)
                {
                    HeroOverlayImage.Visibility = Visibility.Visible;
                }
            }

            VM.GetXamlRootCallback = () => { return XamlRoot; };
            dalnefen.Toolkit14.UIMessageCenter.Action = (c) =>
            {
            };
            this.Loaded += Page_Loaded;

            VM.AddNewCallback = (c) =>
            {
                this.root.Children.Add(c);
            };
            VM.AddNewGrid = this.root;
            this.logvb.Visibility = Microsoft.UI.Xaml.Visibility.Visible;

            this.navUI.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
            this.navUI.SelectionChanged += (async (a, b) =>
            {
                await NavigateToMenuItem(b);
            });

            VM.PropertyChanged += (a, b) =>
            {
                if (b.PropertyName == "CanGoBack")
                {
                    if (VM.CanGoBack)
                    {
                        ReAlignGoBackButtonScreenPosition();
                    }
                }
            };
            if (AppGlobalSettings.IsUno5App)
            {
                ThemeColorVM.GetXamlRootCallback = () => { return XamlRoot; };
                ThemeColorVM.DarkThemeColor = (41, 43, 48);
                ThemeColorVM.LightThemeColor = (219, 219, 219);
                ThemeColorVM.BrushCallback = (c) =>
                {
                    this.Background = c;
                };
                ThemeColorVM.ReloadThemeColor();
            }
            this.SizeChanged += ShellPage_SizeChanged;
        }
        private void ShellPage_SizeChanged(object sender, Microsoft.UI.Xaml.SizeChangedEventArgs e)
        {
            this.ReAlignGoBackButtonScreenPosition();
        }
        private void ReAlignGoBackButtonScreenPosition()
        {
            var goBtn = ViewManagementService.FindVisualChild<Button>(this.navUI);
            if (goBtn != null)
            {
                var gt = goBtn.TransformToVisual(this) as MatrixTransform;
                if (gt != null)
                {
                    this.gobackbtnrender.TranslateX = gt.Matrix.OffsetX - 110;
                    this.gobackbtnrender.TranslateY = gt.Matrix.OffsetY;
                }

            }
        }
        public object MainGrid { get => root; }
        private async void Page_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            await LoadViewModelDelayedAsync();
        }
        private async Task NavigateToMenuItem(dalnefen.Toolkit14.MenuItem menu)
        {
            if (VM.Frames.ContainsKey(menu.Title))
            {
                if (menu.PageType != null)
                {
                    if (menu.PageType == VM.Frame.CurrentSourcePageType && (this.VM.Frame.Content as dalnefen.Toolkit14.IReloadData) is { } handler)
                    {
                        await handler.ReloadDataAsync();
                    }
                    else
                    {
                        VM.Frame.Navigate(menu.PageType, menu.Parameter);
                    }
                }
                VM.RaisePropertyChanged(nameof(VM.CanGoBack));
            }
        }
        public Microsoft.UI.Xaml.Controls.UIElementCollection Root => this.root.Children;

        private async Task LoadViewModelDelayedAsync()
        {
            await Task.Delay(500);
            IOC.RunAtUI(async () =>
            {

                await VM.LoadAsync();
            });
        }
    }
}
