using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using System.Runtime.InteropServices.ComTypes;
using System.Text.Json;
using System.Net.Http;

namespace WhisperUI
{
	public sealed partial class AppSelectionPage : Page
	{
        public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

        public SimpleCommand PhotoPageCommand;

        public SimpleCommand VideoPageCommand;

		public AppSelectionPage()
		{
			this.InitializeComponent();
            
            this.Loaded += AppSelectionPage_Loaded;

            PhotoPageCommand = new SimpleCommand(async (nothing) =>
            {
                AppGlobalSettings.RuntimeIsAIPhotoVideoUpscalerApp = false;
                AppGlobalSettings.RuntimeIsMegaZoomApp = true;

                MainWindow.NavigateRootCallback?.Invoke(typeof(MegaZoomPage));
            });

            VideoPageCommand = new SimpleCommand(async (nothing) =>
            {
                AppGlobalSettings.RuntimeIsAIPhotoVideoUpscalerApp = true;
                AppGlobalSettings.RuntimeIsMegaZoomApp = false;

                MainWindow.NavigateRootCallback?.Invoke(typeof(VideoUpscalerPage));
            });


            if (AppGlobalSettings.IsUno5App)
            {
                this.ThemeColorVM.GetXamlRootCallback = () =>
                {
                    return this.XamlRoot;
                };
                this.ThemeColorVM.DarkThemeColor = new()
                {
                    Item1 = 41,
                    Item2 = 43,
                    Item3 = 48,
                };
                this.ThemeColorVM.LightThemeColor = new()
                {
                    Item1 = 219,
                    Item2 = 219,
                    Item3 = 219,
                };
                this.ThemeColorVM.BrushCallback = (c) =>
                {
                    this.Background = c;
                };

                this.ThemeColorVM.ReloadThemeColor();
            }
		}

        private async void AppSelectionPage_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
