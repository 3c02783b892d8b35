using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace WhisperUI;

public sealed partial class ChatPDFPage : Page
{
    public Llama2ChatPageViewModel VM = IOC.Container.GetInstance<Llama2ChatPageViewModel>();
    public ChatPDFPage()
    {
        this.InitializeComponent();

        Loaded += ChatLLMPage_Loaded;
        VM.WindowAccessor.ColorChanged += WindowAccessor_ColorChanged;

        VM.GetXamlRootCallback = () => { return this.XamlRoot; };

        VM.RelativeProgress = rbar;
        filesListView.SelectionChanged += FilesListView_SelectionChanged;

    }

    private void FilesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var lv = sender as ListView;
        if (lv != null)
        {
            VM.SelectedFiles = new ObservableCollection<DocumentFileViewModel>(lv.SelectedItems.OfType<DocumentFileViewModel>());
            VM.RaisePropertyChanged("SelectedFiles");
        }


    }

    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Link;

    }

    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();
            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    VM.TryAddStorageItem(item);
                }
            }
        }


    }

    void WindowAccessor_ColorChanged(object sender, EventArgs e)
    {
        if (App.Current.Resources["ToggleButtonBackgroundChecked"] is Brush brush)
        {
            this.sendBtn.Foreground = brush;
            this.stopBtn.Foreground = brush;
            this.stopBtn.BorderBrush = brush;
            if (this.Resources["BoolToBrushConverter"] is BoolToBrushConverter btob)
            {
                btob.FalseBrush = brush;
            }
        }
    }
    private async void ChatLLMPage_Loaded(object sender, RoutedEventArgs e)
    {
        await Task.Delay(500);

        IOC.RunAtUI(async () =>
        {
            await this.VM.LoadAsync();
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
