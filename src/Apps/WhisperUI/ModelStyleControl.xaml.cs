using dalnefen;
using dalnefen.Toolkit14;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using System.ComponentModel;
using Windows.Foundation;
using Windows.System;
using Windows.UI;
using Windows.UI.ViewManagement;
using Colors = Microsoft.UI.Colors;
using WinRT.Interop;

namespace WhisperUI;

public sealed partial class ModelStyleControl : UserControl
{
    private ModelStyleControlViewModel VM = IOC.Container.GetInstance<ModelStyleControlViewModel>();

    public ModelStyleControl()
    {
        InitializeComponent();

        Loaded += ModelStyleControl_Loaded;
    }

    private async void ModelStyleControl_Loaded(object sender, RoutedEventArgs e)
    {
        VM.MenuItemSelected += ColorsItemsBoard_Click;
        await VM.LoadAsync();
    }

    /// <summary>
    ///     按所选菜单项的颜色配置设置系统强调色
    /// </summary>
    private void ColorsItemsBoard_Click(object sender, ConversationStyleMenuItem menuItem)
    {
        var settings = new UISettings();
        var uiColor = settings.GetColorValue(UIColorType.AccentDark1);


        int colorProfile = menuItem.ColorProfile;
        switch (colorProfile)
        {
            case 0:
                var yellowColor = VM.WindowAccessor.GetSystemAccentColor();
                // 产生自黄色
                yellowColor.R = 255;
                yellowColor.G = 0xC1;
                yellowColor.B = 0x48;
                if (AppGlobalSettings.IsFastTranscribeApp)
                {
                    // 产生自绿色
                    yellowColor.R = 0x5d;
                    yellowColor.G = 0xB5;
                    yellowColor.B = 0x1E;
                }

                VM.WindowAccessor.SetSystemAccentColor(yellowColor);
                break;
            case 1:
                var blueColor = VM.WindowAccessor.GetSystemAccentColor();
                // 产生自蓝色
                blueColor.R = 39;
                blueColor.G = 110;
                blueColor.B = 234;
                VM.WindowAccessor.SetSystemAccentColor(blueColor);
                break;
            case 2:
                var micaColor = VM.WindowAccessor.GetSystemAccentColor();
                // 产生自Mica颜色
                micaColor.R = 0;
                micaColor.G = 104;
                micaColor.B = 128;
                VM.WindowAccessor.SetSystemAccentColor(micaColor);
                break;
            default:
                var systemUiColor = settings.GetColorValue(UIColorType.Accent);
                VM.WindowAccessor.SetSystemAccentColor(systemUiColor);
                break;
        }
    }
}
