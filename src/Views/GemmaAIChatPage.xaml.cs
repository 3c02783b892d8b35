using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics;
using Windows.UI.Popups;
using Windows.UI.WebUI;

namespace WhisperUI;

public sealed partial class GemmaAIChatPage : Page
{
    public Llama2ChatPageViewModel VM = IOC.Container.GetInstance<Llama2ChatPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();
    public GemmaAIChatPage()
    {
        this.InitializeComponent();
        this.Loaded += GemmaAIChatPage_Loaded;
        VM.WindowAccessor.ColorChanged += WindowAccessor_ColorChanged;
        VM.GetXamlRootCallback = () => this.XamlRoot;
        VM.RelativeProgress = rbar;
        VM.ResetMessageCallback = (c) => IOC.RunAtUI(() =>
        {
            msgSource.ItemsSource = null;
            msgSource.ItemsSource = c;
        });
        this.KeyDown += GemmaAIChatPage_KeyDown;
        if (!AppGlobalSettings.IsIOSApp)
        {
            resetBtn.PointerEntered += (s, e) => resetNewTopicText.Visibility = Visibility.Visible;
            resetBtn.PointerExited += (s, e) => resetNewTopicText.Visibility = Visibility.Collapsed;
        }
        attachmentBtn.PointerEntered += (s, e) => attachNewTopicText.Visibility = Visibility.Visible;
        attachmentBtn.PointerExited += (s, e) => attachNewTopicText.Visibility = Visibility.Collapsed;
        if (AppGlobalSettings.IsUno5App)
        {
            VM.OnMessageReceived += (s, e) =>
            {
                if (e is "MessageAdded")
                { 
                    scrolller.ScrollToVerticalOffset(scrolller.ScrollableHeight);
                }
            };
        }
        rootGrid.AllowDrop = true;

        // Attach event handlers for Drag and Drop.
        rootGrid.DragOver += Grid_DragOver;
        rootGrid.Drop += Grid_Drop;
    }

    private void WindowAccessor_ColorChanged(object? sender, EventArgs e)
    {
        var color = Application.Current.Resources["ToggleButtonBackgroundChecked"] as Brush;
        if (color is not null)
        {
            rootGrid.Background = color;
        }

    }

    private async void GemmaAIChatPage_Loaded(object sender, RoutedEventArgs e)
    {
        //wait 0.5s for UI to load
        await Task.Delay(500);

        IOC.RunAtUI(async () =>
        {
            await VM.LoadAsync();
        });
    }

    private void GemmaAIChatPage_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key is Windows.System.VirtualKey.Enter)
        {
            VM.SendCommand?.Execute(null);
        }

    }

    // Handle DragOver event.
    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
    }

    // Handle Drop event.
    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        // Check if the dragged data contains file items.
        if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();

            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    var file = item as Windows.Storage.StorageFile;

                    if (file != null)
                    {
                        VM.SuggestFile = file.Path;
                        VM.AddAttachmentCommand?.Execute(null);
                    }
                }
            }
        }
    }

    private string GetInputText()
    {
        return inputBox.Text;
    }

    private void SetInputText(string text)
    {
        IOC.RunAtUI(() =>
        {
            inputBox.Text = text;
        });
    }

    private async Task LoadAfterDelayAsync()
    {
        await Task.Delay(500);
        IOC.RunAtUI(async () =>
        {
            await VM.LoadAsync();
        });
    }
}
