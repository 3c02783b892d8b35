using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Core;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

namespace WhisperUI
{
    public sealed partial class LLaVAChatPage : Page
    {
        public Llama2ChatPageViewModel VM = IOC.Container.GetInstance<Llama2ChatPageViewModel>();

        public LLaVAChatPage()
        {
            this.InitializeComponent();
            this.maintxt.Text = ApplicationShared.UpdateAppName();
            this.Loaded += ChatLLMPage_Loaded;

            VM.WindowAccessor.ColorChanged += WindowAccessor_ColorChanged;
            VM.GetXamlRootCallback = () => this.XamlRoot;
            VM.RelativeProgress = this.rbar;
        }

        private void WindowAccessor_ColorChanged(object sender, System.EventArgs e)
        {
            var brush = Microsoft.UI.Xaml.Application.Current.Resources["ToggleButtonBackgroundChecked"] as Microsoft.UI.Xaml.Media.Brush;
            if (brush != null)
            {
                this.resetBtn.Background = brush;
                this.sendBtn.Foreground = brush;
                this.stopBtn.Foreground = brush;
                this.stopBtn.BorderBrush = brush;

                var conv = this.Resources["BoolToBrushConverter"] as BoolToBrushConverter;
                if (conv != null)
                {
                    conv.FalseBrush = brush;
                }
            }
        }

        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            e.AcceptedOperation = DataPackageOperation.Link;
        }

        private async void Grid_Drop(object sender, DragEventArgs e)
        {
            if (e.DataView.Contains(StandardDataFormats.StorageItems))
            {
                var items = await e.DataView.GetStorageItemsAsync();
                if (items.Count > 0)
                {
                    foreach (var i in items)
                    {
                        await this.VM.TryAddPhotoStorageItem(i);
                    }
                }
            }
        }

        private void ChatLLMPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= ChatLLMPage_Loaded;
            Task.Run(async () =>
            {
                await Task.Delay(500);
                IOC.RunAtUI(async () =>
                {
                    await this.VM.LoadAsync();
                });
            });
        }

        private void ResetBtn_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            this.resetNewTopicText.Visibility = Visibility.Visible;
        }

        private void ResetBtn_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            this.resetNewTopicText.Visibility = Visibility.Collapsed;
        }
    }
}
