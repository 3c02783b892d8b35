#nullable disable
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI;

public sealed partial class AssistantMaxChatPage : Page
{
    private Brush _cacheBrush;

    public AssistantMaxPageViewModel VM = IOC.Container.GetInstance<AssistantMaxPageViewModel>();

    public AssistantMaxChatPageViewModel EditorVM = IOC.Container.GetInstance<AssistantMaxChatPageViewModel>();

    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public AssistantMaxChatPage()
    {
        InitializeComponent();
        VM.ScrollToBottomCallback = new(() =>
        {
            if (chatScrollViewer is not null)
            {
                chatScrollViewer.ChangeView(null, chatScrollViewer.ScrollableHeight, null, false);
            }
        });

        Loaded += AssistantMaxChatPage_Loaded;
        VM.GetXamlRootCallback = new(() =>
        {
            return XamlRoot;
        });
        VM.RelativeProgress = rbar;
        VM.WindowAccessor.ColorChanged += WindowAccessor_ColorChanged;
        KeyDown += AssistantMaxChatPage_KeyDown;

        if (!AppGlobalSettings.IsIOSApp)
        {
            resetBtn.PointerEntered += (s, e) =>
            {
                resetNewTopicText.Visibility = Visibility.Visible;
            };

            resetBtn.PointerExited += (s, e) =>
            {
                resetNewTopicText.Visibility = Visibility.Collapsed;
            };
        }

        attachmentBtn.PointerEntered += (s, e) =>
        {
            attachNewTopicText.Visibility = Visibility.Visible;
        };

        attachmentBtn.PointerExited += (s, e) =>
        {
            attachNewTopicText.Visibility = Visibility.Collapsed;
        };

        if (AppGlobalSettings.IsUno5App)
        {
            if (AppGlobalSettings.IsIntelliAIChatApp)
            {
                if (AppGlobalSettings.IsSkiaMacOSApp)
                {
                    listenBtn.Visibility = Visibility.Collapsed;
                }
            }
        }

        rootGrid.AllowDrop = true;
        rootGrid.DragOver += Grid_DragOver;
        rootGrid.Drop += Grid_Drop;

        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = new(() =>
            {
                return XamlRoot;
            });

            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);

            ThemeColorVM.BrushCallback = new((c) =>
            {
                Background = c;

                if (_cacheBrush is not null)
                {
                    _cacheBrush = c;

                    if (inputGrid.Background is not null)
                    {
                        inputGrid.Background = _cacheBrush;
                    }
                }
            });
            ThemeColorVM.ReloadThemeColor();
        }
    }

    private void AssistantMaxChatPage_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key is Windows.System.VirtualKey.Escape)
        {
            VM.StopRespondingCommand?.Execute(null);
        }
    }

    private void WindowAccessor_ColorChanged(object sender, EventArgs e)
    {
        if (Application.Current.Resources["ToggleButtonBackgroundChecked"] is Brush brush)
        {
            if (AppGlobalSettings.IsIOSApp)
            {
                resetBtn.Foreground = brush;
            }
            else
            {
                resetBtn.Background = brush;
            }

            attachmentBtn.Background = brush;
            sendBtn.Foreground = brush;
            listenBtn.Foreground = brush;

            stopBtn.Foreground = brush;
            stopBtn.BorderBrush = brush;

            if (Resources["BoolToBrushConverter"] is BoolToBrushConverter c)
            {
                c.FalseBrush = brush;
            }
        }
    }

    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Link;
    }

    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();

            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    await VM.TryAddStorageItem(item);
                }
            }
        }
    }

    private async void AssistantMaxChatPage_Loaded(object sender, RoutedEventArgs e)
    {
        await Task.Delay(500);

        IOC.RunAtUI(async () =>
        {
            await VM.LoadAsync();
        });
    }

    #region Misc

    private void ClearWebViewHost()
    {
        webViewHost.Children.Clear();
    }

    private async Task DelayedLoadAsync()
    {
        await Task.Delay(500);

        IOC.RunAtUI(async () =>
        {
            await VM.LoadAsync();
        });
    }

    #endregion
}
