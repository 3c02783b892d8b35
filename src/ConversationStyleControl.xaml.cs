using Microsoft.UI.Composition;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media.Animation;
using ParallaxGalleryControl;
using Windows.ApplicationModel.DataTransfer;
using Windows.UI.ViewManagement;
using static Helpers.UserThemeHelpers;

namespace WhisperUI;

public sealed partial class ConversationStyleControl : UserControl, IComponentConnector
{
    ConversationStyleControlViewModel VM = IOC.Container.GetInstance<ConversationStyleControlViewModel>();
    readonly IWindowAccessor windowAccessor = IOC.Container.GetInstance<IWindowAccessor>();
    private readonly SimpleCommand RevealExplorerCommand;

    private ParallaxGallery ParallaxGalleryInstance;


    public ConversationStyleControl()
    {
        RevealExplorerCommand = new SimpleCommand(async c =>
        {
        });

        InitializeComponent();

        Loaded += ConversationStyleControl_Loaded;

    }


    private async void ConversationStyleControl_Loaded(object sender, RoutedEventArgs e)
    {
        VM.MenuItemSelected += (s, item) => ChangeColorProfile(item.ColorProfile);
        await VM.LoadAsync();
        var cache = SettingsToolkit.ReadSetting(SettingKeys.RespectThemeInApp);
        if (cache == null || (cache != null && (bool)cache == true))
        {

            var uiSettings = new UISettings();
            var profile = (ProfileColor)await LoadUserThemeSettingsAsync();
            var Mode = profile.AppColorMode;
            await Task.Delay(1);
            var themeDictionary = Mode switch
            {
                AppColorMode.Default =>
                (
                Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["Default"] as ResourceDictionary
                ),

                AppColorMode.DimGray => Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["DimGray"] as ResourceDictionary ,

                AppColorMode.BrightLight => Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["BrightLight"] as ResourceDictionary ,

                AppColorMode.BlackAndWhite => Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["BlackAndWhite"] as ResourceDictionary ,

                AppColorMode.AiDDark => Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["AiDDark"] as ResourceDictionary ,

                AppColorMode.AiDLight => Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["AiDLight"] as ResourceDictionary,
                _ => null ,
            };
            LLMChatAppColorModePackage package = themeDictionary.ToLLMChatAppColorModePackage();
            windowAccessor.SetSystemAccentColorOverride(package.RestSystemAccentColor);
            App.UserThemePackageHandler = package;

            App.IconsDecryptedColor = profile.OverallIconColor;
            Application.Current.Resources["LogoColor"] = profile.SymbolForegroundColor;

            Application.Current.Resources["SymbolForegroundColor"] = profile.SymbolForegroundColor;
            ;
            windowAccessor.SetSystemAccentColor(uiSettings.GetColorValue(UIColorType.Background));
        }
        else
        {
            var uiSettings = new UISettings();
            var profile = (ProfileColor)await LoadUserThemeSettingsAsync();
            var Mode = profile.AppColorMode;
            var themeDictionary = (ResourceDictionary)(Mode switch
            {
                AppColorMode.Default =>
                (
                Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["Default"]
                ),

                AppColorMode.DimGray => Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["DimGray"],

                AppColorMode.BrightLight => Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["BrightLight"],

                AppColorMode.BlackAndWhite => Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["BlackAndWhite"],

                AppColorMode.AiDDark => Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["AiDDark"],

                AppColorMode.AiDLight => Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["AiDLight"],
                _ => Application.Current.Resources
                    .MergedDictionaries[1].
                    ThemeDictionaries["Default"],
            });
            LLMChatAppColorModePackage package = themeDictionary.ToLLMChatAppColorModePackage();
            windowAccessor.SetSystemAccentColorOverride(package.RestSystemAccentColor);
            App.UserThemePackageHandler = package;


            Application.Current.Resources["LogoColor"] = profile.SymbolForegroundColor;

            App.IconsDecryptedColor = profile.OverallIconColor;

            Application.Current.Resources["SymbolForegroundColor"] = App.LogoDecryptedColor;

            Application.Current.Resources["SymbolForegroundColor"] = profile.SymbolForegroundColor;


            windowAccessor.SetSystemAccentColor(uiSettings.GetColorValue(UIColorType.Background));
        }




    }

    public static void ChangeColorProfile(int colorProfile)
    {
        UISettings uiSettings = new UISettings();
        uiSettings.GetColorValue(UIColorType.AccentDark1);
        var wm = IOC.Container.GetInstance<IWindowAccessor>();
        if (AppGlobalSettings.IsLLAMA2App == true || AppGlobalSettings.IsLLAMA3App == true ||
            AppGlobalSettings.IsPhi3MiniApp == true || AppGlobalSettings.IsVoiceAssistantApp ||
            AppGlobalSettings.IsIntelliAIChatApp == true || AppGlobalSettings.IsLLaVAApp == true || AppGlobalSettings.IsCodeLlamaApp == true
            || AppGlobalSettings.IsAzureOpenAIChatApp == true)
        {
            switch (colorProfile)
            {

                case 0:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 145;
                        g.G = 72;
                        g.B = 135;
                        wm.SetSystemAccentColor(g);

                        break;
                    }
                case 1:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 0;
                        g.G = 158;
                        g.B = 242;
                        wm.SetSystemAccentColor(g);
                        break;
                    }
                case 2:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 0;
                        g.G = 104;
                        g.B = 128;
                        wm.SetSystemAccentColor(g);
                        break;
                    }
                case 3:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 64;
                        g.G = 53;
                        g.B = 130;
                        wm.SetSystemAccentColor(g);

                        break;
                    }
                default:
                    {
                        var clr = uiSettings.GetColorValue(UIColorType.Accent);
                        wm.SetSystemAccentColor(clr);


                        break;
                    }
            }
        }
        else if (AppGlobalSettings.IsMistral7BApp == true)
        {
            switch (colorProfile)
            {

                case 0:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 145;
                        g.G = 72;
                        g.B = 135;
                        wm.SetSystemAccentColor(g);
                        break;
                    }
                case 1:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 255;
                        g.G = 193;
                        g.B = 72;
                        wm.SetSystemAccentColor(g);
                        break;
                    }
                case 2:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 0;
                        g.G = 104;
                        g.B = 128;
                        wm.SetSystemAccentColor(g);
                        break;
                    }
                case 3:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 64;
                        g.G = 53;
                        g.B = 130;
                        wm.SetSystemAccentColor(g);

                        break;
                    }
                default:
                    {
                        var clr = uiSettings.GetColorValue(UIColorType.Accent);
                        wm.SetSystemAccentColor(clr);
                        break;
                    }
            }
        }
        else if (AppGlobalSettings.IsChatPDFApp == true)
        {
            var g = wm.GetSystemAccentColor();
            g.R = 21;
            g.G = 71;
            g.B = 52;
            wm.SetSystemAccentColor(g);
        }
        else
        {
            switch (colorProfile)
            {

                case 0:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 145;
                        g.G = 72;
                        g.B = 135;
                        wm.SetSystemAccentColor(g);
                        break;
                    }
                case 1:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 39;
                        g.G = 110;
                        g.B = 234;
                        wm.SetSystemAccentColor(g);
                        break;
                    }
                case 2:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 0;
                        g.G = 104;
                        g.B = 128;
                        wm.SetSystemAccentColor(g);
                        break;
                    }
                case 3:
                    {
                        var g = wm.GetSystemAccentColor();
                        g.R = 64;
                        g.G = 53;
                        g.B = 130;
                        wm.SetSystemAccentColor(g);

                        break;
                    }
                default:
                    {
                        var clr = uiSettings.GetColorValue(UIColorType.Accent);
                        wm.SetSystemAccentColor(clr);


                        break;
                    }
            }
        }
    }
    private void TeachingTip_Loaded(object sender, RoutedEventArgs e)
    {
        var parent = (sender as TeachingTip).Parent as Grid;
        if (parent != null)
        {
            var target = parent.Children.Where(c => c != sender).FirstOrDefault() as FrameworkElement;
            if (target != null)
            {
                (sender as TeachingTip).Target = target;
            }
        }
    }


}


#pragma warning restore IDE0011 // 添加大括号
#pragma warning restore IDE0066 // 转换 switch 语句以使用 switch 表达式
#pragma warning restore IDE0060 // 删除未使用的参数
#pragma warning restore IDE0059 // 不需要赋值
#pragma warning restore IDE0063 // 使用简单的 "using" 语句
#pragma warning restore IDE0044 // 添加只读修饰符
#pragma warning restore IDE0052 // 删除未读的私有成员
#pragma warning restore IDE0018 // 内联变量声明
#pragma warning restore IDE0090 // 使用 "new(...)"
#pragma warning restore IDE0305 // 简化收集初始化表达式
#pragma warning restore IDE0017 // 简化对象初始化
#pragma warning restore IDE0028 // 简化集合初始化
#pragma warning restore IDE0047
#pragma warning restore IDE0079 // 删除不必要的忽略
#pragma warning restore IDE0028 // 简化集合初始化
#pragma warning restore IDE0028 // 简化集合初始化
#pragma warning restore IDE0028 // 简化集合初始化
#pragma warning restore IDE0028 // 简化集合初始化
#pragma warning restore IDE0019 // 使用模式匹配
#pragma warning restore IDE0090
#pragma warning restore IDE0047 // 删除不必要的括号
#pragma warning restore IDE0042 // 解构变量
#pragma warning restore IDE0028 // 简化集合初始化
#pragma warning restore IDE0018 // 内联变量声明
#pragma warning restore IDE0060 // 删除未使用的参数
#pragma warning restore IDE0090

#pragma warning restore IDE0007 // 使用隐式类型
