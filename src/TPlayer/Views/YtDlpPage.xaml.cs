#pragma warning disable 1591 // 为缺少 XML 注释的公共可见类型或成员禁用警告
#pragma warning disable 414  // 禁用未读取字段的警告
#pragma warning disable 169  // 禁用未被使用的成员的警告

namespace TPlayer.Views
{
    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Controls;
    using Microsoft.UI.Xaml.Controls.Primitives;
    using Microsoft.UI.Xaml.Data;
    using Microsoft.UI.Xaml.Input;
    using Microsoft.UI.Xaml.Markup;
    using Microsoft.UI.Xaml.Media;
    using Microsoft.UI.Xaml.Navigation;
    using Microsoft.UI.Xaml.Shapes;
    using System;
    using WhisperUI;
    using WinRT;
    using static WhisperUI.AppGlobalSettings;
    public sealed partial class YtDlpPage : global::Microsoft.UI.Xaml.Controls.Page , global::System.ComponentModel.INotifyPropertyChanged
    {
        public WhisperUI.YtDlpPageViewModel VM = WhisperUI.IOC.Container.GetInstance<WhisperUI.YtDlpPageViewModel>();
        public WhisperUI.ThemeColorViewModel ThemeColorVM = WhisperUI.IOC.Container.GetInstance<WhisperUI.ThemeColorViewModel>();
        public YtDlpPage()
        {
            this.InitializeComponent();

            if (WhisperUI.AppGlobalSettings.IsYtDlpMusicApp)
            {
                downloadNowBtn.Background = Application.Current.Resources["Brush3"] as Brush;
                downloadNowBtn2.Background = Application.Current.Resources["Brush3"] as Brush;
            }

            if (WhisperUI.AppGlobalSettings.IsYtDlpApp)
            {
                downloadNowBtn.Background = Application.Current.Resources["Brush6"] as Brush;
                downloadNowBtn2.Background = Application.Current.Resources["Brush6"] as Brush;
            }

            if (WhisperUI.AppGlobalSettings.IsPodcastDLApp)
            {
                downloadNowBtn.Background = Application.Current.Resources["Brush7"] as Brush;
                downloadNowBtn2.Background = Application.Current.Resources["Brush7"] as Brush;
            }

            if (WhisperUI.AppGlobalSettings.IsUno5App)
            {
                downloadNowBtn.Visibility = Visibility.Collapsed;
                downloadNowBtn2.Visibility = Visibility.Visible;
            }



            VM.GetXamlRootCallback = () => XamlRoot;


            if (WhisperUI.AppGlobalSettings.IsUno5App)
            {
                ThemeColorVM.GetXamlRootCallback = () => XamlRoot;
                ThemeColorVM.DarkThemeColor = (41, 43, 48);
                ThemeColorVM.LightThemeColor = (219, 219, 219);
                ThemeColorVM.BrushCallback = (c) =>
                {
                    Background = c;
                };
                ThemeColorVM.ReloadThemeColor();
                Loaded += YtDlpPage_Loaded;
            }
        }

        private async void YtDlpPage_Loaded(object sender, RoutedEventArgs e)
        {
            await ThemeColorVM.LoadAsync();
        }



        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (e.Parameter is string s)
            {
                VM.QueryText = s;
            }
        }

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }


}

#pragma warning restore 1591
#pragma warning restore 414
#pragma warning restore 169
