using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Windows.System;
using ParallaxGalleryControl;
using Windows.ApplicationModel.DataTransfer;
using System.Diagnostics;

namespace WhisperUI
{
    public sealed partial class Llama2ChatPage : Page
    {
        public Llama2ChatPageViewModel VM = IOC.Container.GetInstance<Llama2ChatPageViewModel>();
        public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();
        private Brush _cacheBrush;

        public Llama2ChatPage()
        {
            this.InitializeComponent();
            this.Loaded += Llama2ChatPage_Loaded;
            VM.WindowAccessor.ColorChanged += WindowAccessor_ColorChanged;
            VM.GetXamlRootCallback = () => this.XamlRoot;
            VM.RelativeProgress = rbar; this.VM.ResetMessageCallback = (c) =>
           {
               IOC.RunAtUI(() =>
               {
                   msgSource.ItemsSource = null;
                   msgSource.ItemsSource = c;
               });
           };
            this.KeyDown += Llama2ChatPage_KeyDown;
            presets.PresetSelected = (prompt) => { VM.InputMessage = prompt; VM.SendCommand.Execute(null); };
            if (AppGlobalSettings.IsChatPDFApp || AppGlobalSettings.IsChatGPTApp)
            {
                toplogo.Visibility = Visibility.Collapsed;
            }
            //! ChatPDF 界面初始化
            if (AppGlobalSettings.IsChatPDFApp || AppGlobalSettings.IsUno5App)
            {
                toplogo.Visibility = Visibility.Collapsed;
                attachmentBtn.Visibility = Visibility.Collapsed;
            }
            //! IntelliAIChatApp 界面初始化
            if (AppGlobalSettings.IsIntelliAIChatApp)
            {
                if (AppGlobalSettings.IsSkiaMacOSApp || Debugger.IsAttached)
                {
                    attachmentBtn.Visibility = Visibility.Visible;
                }
            }
            if (!AppGlobalSettings.IsIOSApp)
            {
                this.resetBtn.PointerEntered += (s, e) =>
                {
                    resetNewTopicText.Visibility = Visibility.Visible;
                };
                this.resetBtn.PointerExited += (s, e) =>
                {
                    resetNewTopicText.Visibility = Visibility.Collapsed;
                };
            }
            this.attachmentBtn.PointerEntered += (s, e) =>
            {
                attachNewTopicText.Visibility = Visibility.Visible;
            };
            this.attachmentBtn.PointerExited += (s, e) =>
            {
                attachNewTopicText.Visibility = Visibility.Collapsed;
            };
            if (AppGlobalSettings.IsUno5App)
            {
                toplogo.Visibility = Visibility.Collapsed;
                if (AppGlobalSettings.IsIntelliAIChatApp && AppGlobalSettings.IsSkiaMacOSApp)
                {
                    listenBtn.Visibility = Visibility.Collapsed;
                }
                VM.OnMessageReceived += (s, e) =>
                {
                    if (e == "MessageAdded")
                    {
                        scrolller.ScrollToVerticalOffset(scrolller.ScrollableHeight);
                    }
                };
            }
            rootGrid.AllowDrop = true;
            rootGrid.DragOver += Grid_DragOver;
            rootGrid.Drop += Grid_Drop;
            if (AppGlobalSettings.IsUno5App)
            {
                ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
                ThemeColorVM.DarkThemeColor = (41, 43, 48);
                ThemeColorVM.LightThemeColor = (219, 219, 219);
                ThemeColorVM.BrushCallback = (c) =>
                {
                    this.Background = c;
                    if (_cacheBrush != null)
                    {
                        _cacheBrush = c;
                        if (inputGrid.Background != null)
                        {
                            inputGrid.Background = _cacheBrush;
                        }
                    }
                };
                ThemeColorVM.ReloadThemeColor();
            }

        }

        private void Llama2ChatPage_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Escape)
            {
                VM.Stop();
            }
        }

        private void WindowAccessor_ColorChanged(object? sender, EventArgs e)
        {
            var resource = Application.Current.Resources["ToggleButtonBackgroundChecked"] as Brush;
            if (resource != null)
            {
                if (AppGlobalSettings.IsIOSApp)
                {
                    this.resetBtn.Foreground = resource;

                }
                else
                {
                    resetBtn.Background = resource;
                }
                attachmentBtn.Background = resource;
                sendBtn.Foreground = resource;
                listenBtn.Foreground = resource;
                stopBtn.Foreground = resource;
                stopBtn.BorderBrush = resource;
                var converter = Resources["BoolToBrushConverter"] as BoolToBrushConverter;
                if (converter != null)
                {
                    converter.FalseBrush = resource;
                }
            }
        }

        void Grid_DragOver(object sender, Microsoft.UI.Xaml.DragEventArgs e)
        {
            e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Link;
        }

        async void Grid_Drop(object sender, Microsoft.UI.Xaml.DragEventArgs e)
        {
            if (e.DataView.Contains(StandardDataFormats.StorageItems))
            {
                var items = await e.DataView.GetStorageItemsAsync();

                if (items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        await this.VM.TryAddStorageItem(item);
                    }
                }
            }
        }

        private async void Llama2ChatPage_Loaded(object sender, RoutedEventArgs e)
        {
            await LoadViewModelDelayedAsync();
        }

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
