using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace WhisperUI
{
    public sealed partial class FasterWhisperPage : Page
    {
        public FasterWhisperPageViewModel VM = IOC.Container.GetInstance<FasterWhisperPageViewModel>();

        public FasterWhisperPage()
        {
            this.InitializeComponent();
            maintxt.Text = ApplicationShared.UpdateAppName();
            VM.WindowAccessor.ColorChanged += WindowAccessor_ColorChanged;
            this.Loaded += FasterWhisperPage_Loaded;
            VM.GetXamlRootCallback = () => this.XamlRoot;
        }

        private void WindowAccessor_ColorChanged(object sender, EventArgs e)
        {
            if (Application.Current.Resources["ToggleButtonBackgroundChecked"] is Brush brush)
            {
                cancelBtn.Foreground = brush;
                ring.Foreground = brush;
                borderline.BorderBrush = brush;
                sendBtn.Foreground = brush;
                if (this.Resources["BoolToBrushConverter"] is BoolToBrushConverter converter)
                {
                    converter.FalseBrush = brush;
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
                    if (items.Any(item => item.IsOfType(StorageItemTypes.File)))
                    {
                        foreach (var item in items)
                        {
                            if (item is StorageFile file)
                            {
                                VM.InputFiles.Add(file.Path);
                                VM.RaisePropertyChanged("CanDrop");
                                VM.RaisePropertyChanged("ReferenceAudioPath");
                            }
                        }
                    }
                }
            }
        }

        private async void FasterWhisperPage_Loaded(object sender, RoutedEventArgs e) => await LoadViewModelDelayedAsync();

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
