#pragma warning disable 1591

using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI
{
    public sealed partial class AIBatchImageResizerPage : Page
    {
        public AIBatchImageResizerPage()
        {
            this.InitializeComponent();

            this.Loaded += AIBatchImageResizerPage_Loaded;
            this.Unloaded += AIBatchImageResizerPage_Unloaded;

            VM.GetXamlRootCallback = () => this.XamlRoot;
            VM.RelativeProgress = rbar;

            // Uno5: 自行套用 ThemeColor
            if (AppGlobalSettings.IsUno5App)
            {
                ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
                ThemeColorVM.DarkThemeColor = (41, 43, 48);
                ThemeColorVM.LightThemeColor = (219, 219, 219);
                ThemeColorVM.BrushCallback = (c) => this.Background = c;
                ThemeColorVM.ReloadThemeColor();
            }

            // 允許接收檔案拖曳
            this.AllowDrop = true;
        }

        public AIBatchImageResizerPageViewModel VM = IOC.Container.GetInstance<AIBatchImageResizerPageViewModel>();
        public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

        #region 處理拖曳

        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
            e.DragUIOverride.Caption = "AIBatchImageResizer_DragDropHint".Translate().IfEmptyUse("Drop images here");
            e.DragUIOverride.IsCaptionVisible = true;
        }

        private async void Grid_Drop(object sender, DragEventArgs e)
        {
            await VM.HandleDropAsync(e.DataView);
        }

        #endregion

        #region 生命週期

        private async void AIBatchImageResizerPage_Loaded(object sender, RoutedEventArgs e)
        {
            await InitializeAfterLoadedAsync();
        }

        private async Task InitializeAfterLoadedAsync()
        {
            // 等待 UI 完全載入後再初始化
            await Task.Delay(500);

            IOC.RunAtUI(async () =>
            {
                await VM.LoadAsync();
            });
        }

        private void AIBatchImageResizerPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // 清空 Loaded 事件
            this.Unloaded -= AIBatchImageResizerPage_Unloaded;
            this.Loaded -= AIBatchImageResizerPage_Loaded;

            // 取消正在進行的處理
            VM.CancelCommand?.Execute(null);

            VM.RelativeProgress = null;
            VM.GetXamlRootCallback = null;
        }

        #endregion

    }
}
