using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Input;
using Windows.Storage.Streams;
using Windows.Storage;
using WinRT.Interop;
using Windows.Graphics;
using Windows.Graphics.Imaging;
using Windows.Graphics.DirectX;
using System.Text.Json;
using System.Threading.Tasks;

namespace WhisperUI;

public sealed partial class TranslateProPage : Page
{
    public Llama2ChatPageViewModel VM = IOC.Container.GetInstance<Llama2ChatPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public TranslateProPage()
    {
        InitializeComponent();
        Loaded += TranslateProPage_Loaded;
        VM.WindowAccessor.ColorChanged += WindowAccessor_ColorChanged;

        VM.GetXamlRootCallback = () => { return XamlRoot; };

        VM.RelativeProgress = rbar;
        resetBtn.PointerEntered += (object s, PointerRoutedEventArgs e) =>
        {
            resetNewTopicText.Visibility = Visibility.Visible;
        };

        resetBtn.PointerExited += (object s, PointerRoutedEventArgs e) =>
        {
            resetNewTopicText.Visibility = Visibility.Collapsed;
        };

        

        // Uno Platform 5
        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => { return XamlRoot; };
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = (Brush c) =>
            {
                this.Background = c;
            };
            ThemeColorVM.ReloadThemeColor();
            if (System.Diagnostics.Debugger.IsAttached == true)
            {
                sendBtn.Content = "Translate";
            }
        }
         
    }

    void WindowAccessor_ColorChanged(object sender, EventArgs e)
    {
        var res = Application.Current.Resources;
        var brush = res["ToggleButtonBackgroundChecked"] as Brush;
        if (brush != null)
        {
            resetBtn.Background = brush;
            sendBtn.Foreground = brush;
            stopBtn.Foreground = brush;
            stopBtn.BorderBrush = brush;
            // 获取转换器
            var converter = Resources["BoolToBrushConverter"] as BoolToBrushConverter;
            if (converter != null)
            {
                converter.FalseBrush = brush;
            }
        }
    }

    async void TranslateProPage_Loaded(object sender, RoutedEventArgs e)
    {
        await LoadAfterDelayAsync();
        VM.PropertyChanged += VM_PropertyChanged;
    }

    private async void VM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "TargetLanguage")
        {
            await VM.LoadAsync();
        }

        if (e.PropertyName == "SourceLanguage")
        {
            await VM.LoadAsync();
        }

        if (e.PropertyName == "ActiveLLM")
        {
            await VM.LoadAsync();
        }

        if (e.PropertyName == "TargetLanguageOverride")
        {
            await VM.LoadAsync();
        }

    }

    async Task LoadAfterDelayAsync()
    {
        await Task.Delay(500);
        IOC.RunAtUI(async () =>
        {
            await VM.LoadAsync();

        });
    }
}
