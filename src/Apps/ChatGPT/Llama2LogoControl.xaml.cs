using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using dalnefen.Toolkit14;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Win32;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace WhisperUI;

public class Llama2LogoControlViewModel : ViewModelBase
{
    public Func<XamlRoot> GetXamlRootCallback;
    public Func<UIElement> UISource;

    public XamlCommand<string> ClickCommand;

    public Llama2LogoControlViewModel()
    {

        ClickCommand = new XamlCommand<string>(async (c) =>
        {
            if (AppGlobalSettings.UseLlamaCppServer)
            {
                var settingsFile = "llama2settings.json";
                if (AppGlobalSettings.UseLlamaCppServer)
                {
                    settingsFile = "llama3v6settings.json";
                }

                if (AppGlobalSettings.IsVoiceAssistantApp)
                {
                    settingsFile = "llama3v2voicesettings.json";
                    if (AppGlobalSettings.IsIOSApp)
                    {
                        settingsFile = "llama3v2iosvoicesettings.json";
                    }
                }

                SetttingsGroup settings = await SettingsUIHelper.GetByNameAsync(settingsFile);
                NativeResource.ReplaceNativeLibrary(settings);

                var navController = new ParallaxGalleryControl.SettingsUINavigationController(settings);
                navController.Version = 2;
                navController.GotFocusableControl += (a, b) =>
                {
                    if (a is Control i)
                    {
                        i.Focus(FocusState.Programmatic);
                    }
                };
                await WinUI3Helper.DisplayDialogAsync(GetXamlRootCallback(), new LogoControl(), navController);
            }
        });

    }
}

[Microsoft.UI.Xaml.Data.Bindable]
public sealed partial class Llama2LogoControl : UserControl
{
    public static Llama2LogoControl Instance;
    public static string LlamaCppModel;
    public Llama2LogoControlViewModel VM = IOC.Container.GetInstance<Llama2LogoControlViewModel>();
    public Llama2LogoControl()
    {
        Instance = this;
        InitializeComponent();
        maintxt.Text = ApplicationShared.UpdateAppName();
        VM.GetXamlRootCallback = () => { return this.XamlRoot; };
        VM.UISource = () => { return this; };
        this.Loaded += Llama2LogoControl_Loaded;
    }

    private async void Llama2LogoControl_Loaded(object sender, RoutedEventArgs e)
    {
        await UpdateModelPathAsync();
    }

    public async Task UpdateModelPathAsync()
    {
        if (LlamaCppModel.IsNotEmptyItems())
        {
            maintxt.Text = LlamaCppModel.Split("-generated-").FirstOrDefault().Replace("-8192", string.Empty);
            return;
        }

        var modelGPTPath = await GPTCommon.GetCurrentModelGPTPathAsync();
        if (modelGPTPath.IsNotEmptyItems())
        {
            maintxt.Text = new FileInfo(modelGPTPath).Name;
        }
    }
}
