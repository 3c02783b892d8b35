using System;
using System.Threading.Tasks;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml.Controls;

namespace TPlayer.Views
{
    public sealed partial class DLHomePage : Microsoft.UI.Xaml.Controls.Page, global::WhisperUI.IHaveScrollerView, global::dalnefen.Toolkit14.IReloadData
    {
        private DLItemsPageViewModel VM = WhisperUI.IOC.Container.GetInstance<DLItemsPageViewModel>();

        public DLHomePage()
        {
            this.InitializeComponent();
            this.Loaded += HomePage_Loaded;
            VM.DispatcherQueue = this.DispatcherQueue;
            lv.ViewChanged += lv_ViewChanged;
        }

        private async void HomePage_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            await ReloadDataAsync();
        }
        private async void lv_ViewChanged(object sender, Microsoft.UI.Xaml.Controls.ScrollViewerViewChangedEventArgs e)
        {
            if (RateLimitor.CanEnter("HomePage_ISupportIncrementalLoading", TimeSpan.FromSeconds(3)))
            {
                if (VM.Items is Microsoft.UI.Xaml.Data.ISupportIncrementalLoading loading)
                {
                    await loading.LoadMoreItemsAsync(3);
                }
            }
        }

        public void Goto(double verticalPosition)
        {
            lv.ChangeView(null, verticalPosition, null, false);
        }

        private async void Button_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            if (sender is Button button)
            {
                if(button.DataContext is IPromoteAppItem app)
                {
                    await Windows.System.Launcher.LaunchUriAsync(new Uri(app.Uri));
                }
            }
        }
        public async Task ReloadDataAsync()
        {
            await VM.LoadAsync();
        }
        public async Task EditModeAsync()
        {

        }

        public async void UpdateGroupData(dalnefen.Toolkit14.SetttingsGroup group)
        {

        }
    }
}
