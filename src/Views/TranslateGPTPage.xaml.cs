using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel;

namespace WhisperUI;

public sealed partial class TranslateGPTPage : Page
{
    public TranslateGPTPage()
    {
        this.InitializeComponent();
        this.Loaded += this.TranslateGPTPage_Loaded;
        this.VM.WindowAccessor.ColorChanged += WindowAccessor_ColorChanged;
        this.VM.GetXamlRootCallback = () => this.XamlRoot;
        this.VM.RelativeProgress = rbar;
        this.resetBtn.PointerEntered += (s, e) => this.resetNewTopicText.Visibility = Visibility.Visible;
        this.resetBtn.PointerExited += (s, e) => this.resetNewTopicText.Visibility = Visibility.Collapsed;

        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219,219,219);
            ThemeColorVM.BrushCallback = (c) => this.Background = c;
            ThemeColorVM.ReloadThemeColor();

            if (System.Diagnostics.Debugger.IsAttached)
            {
                this.sendBtn.Content = "Translate";
            }
        }
    }

    private void WindowAccessor_ColorChanged(object? sender, EventArgs e)
    {
        if (Application.Current.Resources["ToggleButtonBackgroundChecked"] is Microsoft.UI.Xaml.Media.Brush brush)
        {
            this.resetBtn.Background = brush;
            this.sendBtn.Foreground = brush;
            this.stopBtn.Foreground = brush;
            this.stopBtn.BorderBrush = brush;
            var converter= this.Resources["BoolToBrushConverter"] as BoolToBrushConverter;
            if (converter != null)
                { 
                converter.FalseBrush = brush;
                }
        }
    }

    public Llama2ChatPageViewModel VM = IOC.Container.GetInstance<Llama2ChatPageViewModel>();

    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    private async void TranslateGPTPage_Loaded(object sender, RoutedEventArgs e)
    {
        if (AppGlobalSettings.IsUno5App)
        {
            var list = AppGlobalSettings.SettingsFiles
              .SelectMany(c => c.Items) // Flatten Items
              .Where(c => c.Key == "About")
              .ToList();

            string add = string.Empty;
            DateTime today = DateTime.Today;

            // Check if today is between November 1st and November 24th
            bool isBetweenNovember1And24 = today.Month == 11 && today.Day >= 1 && today.Day <= 24;

            if (isBetweenNovember1And24)
            {
                add = "\nContact developer about custom Apps & Services\nLet\'s build an AI app you\'ll love.\nFrom idea to launch, we\'ll help you create it.Message me for a free consultation.";
            }

            SetttingsGroup g = new SetttingsGroup([
               new SetttingsGroup.Setting("Others",[
                   new SetttingsGroup.Item("About", $"WhisperAI\nStart Date:{AppGlobalSettings.LaunchDate}\nVersion: {Package.Current.Id.Version.Major}.{Package.Current.Id.Version.Minor}.{Package.Current.Id.Version.Revision}.{Package.Current.Id.Version.Build}\n{add}","null", (a,b) =>
                   {
                       if (a is Control c)
                       {
                           c.Focus(FocusState.Programmatic);
                       }
                   })
                   ])
               ]);
            await g.LoadAsync();
        }


        if (VM.ActiveLLM is null)
        {
            await Task.Delay(500);
            IOC.RunAtUI(async () =>
            {

                await VM.LoadAsync();
            });
        }

        VM.PropertyChanged -= VM_PropertyChanged;
        VM.PropertyChanged += VM_PropertyChanged;
    }

    private async void VM_PropertyChanged(object? s, PropertyChangedEventArgs b)
    {
        if (b.PropertyName == nameof(VM.TargetLanguage) || (b.PropertyName == nameof(VM.SourceLanguage) ||
         (b.PropertyName == nameof(VM.ActiveLLM) ||
             (b.PropertyName == nameof(VM.TargetLanguageOverride)))))
        {
            await VM.LoadAsync();
        }
    }
}
