using dalnefen.Toolkit14;
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.ViewManagement;

namespace WhisperUI;

[Singleton]
public class ThemeColorViewModel : ViewModelBase
{
    public Func<Microsoft.UI.Xaml.XamlRoot> GetXamlRootCallback;
    public ThemeColorViewModel()
    {
        _UISettings = new UISettings();
        _UISettings.ColorValuesChanged += delegate (UISettings a, object b)
        {
            IOC.RunAtUI(ReloadThemeColor);
        };
    }

    public async override Task LoadAsync()
    {
    }

    public Microsoft.UI.Xaml.ApplicationTheme AppTheme => Microsoft.UI.Xaml.Application.Current.RequestedTheme;

    public (byte r, byte g, byte b) DarkThemeColor { get; set; }
    public (byte r, byte g, byte b) LightThemeColor { get; set; }

    private readonly UISettings _UISettings;

    public Action<Microsoft.UI.Xaml.Media.Brush> BrushCallback { get; set; }

    public void ReloadThemeColor()
    {
        if (AppTheme == Microsoft.UI.Xaml.ApplicationTheme.Dark)
        {
            BrushCallback?.Invoke(new Microsoft.UI.Xaml.Media.SolidColorBrush(Color.FromArgb(255, DarkThemeColor.r, DarkThemeColor.g, DarkThemeColor.b)));
        }
        else
        {
            BrushCallback?.Invoke(new Microsoft.UI.Xaml.Media.SolidColorBrush(Color.FromArgb(255, LightThemeColor.r, LightThemeColor.g, LightThemeColor.b)));
        }
    }
}
