using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI;

public sealed partial class LogoModelControl : UserControl
{
    public static LogoModelControl Instance;
    public static string LlamaCppModel;
    public LogoModelControlViewModel VM = IOC.Container.GetInstance<LogoModelControlViewModel>();
    public LogoModelControl()
    {
        Instance = this;
        InitializeComponent();
        VM.GetXamlRootCallback = () => this.XamlRoot;
        VM.UISource = () => this;
        this.Loaded += LogoModelControl_Loaded;
    }

    private async void LogoModelControl_Loaded(object sender, RoutedEventArgs e)
    {
        await UpdateModelPathAsync();
    }

    public async Task UpdateModelPathAsync()
    {
        String gptpath = await GPTCommon.GetCurrentModelGPTPathAsync();
        if (gptpath.IsNotEmptyItems())
        {
            if (AppGlobalSettings.IsAIVideoUpscalerApp)
            {
                gptpath = "IXREVIK_Code_Settings".Translate();
            }
            else if (AppGlobalSettings.IsStableDiffusionApp)
            {
                var fp16files = Directory.Exists(gptpath) ? Directory.GetFiles(gptpath, "*fp16.safetensors").FirstOrDefault() : null;
                if (fp16files.IsNotEmptyItems())
                {
                    gptpath = fp16files;
                }
            }
            else
            {
                gptpath = "IXREVIK_Code_Settings".Translate();
            }
            maintxt.Text = Path.GetFileNameWithoutExtension(gptpath);
        }
    }
}

public class LogoModelControlViewModel : dalnefen.Toolkit14.ViewModelBase
{
    public Func<XamlRoot> GetXamlRootCallback;
    public Func<UIElement> UISource;
    public XamlCommand<String> ClickCommand;
    public LogoModelControlViewModel()
    {
        ClickCommand = new XamlCommand<String>(async (String c) =>
        {
            var navController =
            new ParallaxGalleryControl.SettingsUINavigationController(await ApplicationShared.GetUserPageGroupAsync());
            navController.Version = 2;
            navController.GotFocusableControl += (a, b) =>
            {
                if (a is Control d)
                {
                    d.Focus(FocusState.Programmatic);
                }
            };
            await WinUI3Helper.DisplayDialogAsync(GetXamlRootCallback(), new LogoControl(), navController);
        });
    }
}
