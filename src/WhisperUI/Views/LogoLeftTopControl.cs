using Microsoft.UI.Xaml.Controls;

using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Windows.System;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

namespace WhisperUI;

public sealed partial class LogoLeftTopControl : UserControl
{
    public SimpleCommand BackCommand;
    public LogoLeftTopControl()
    {
        InitializeComponent();
        if (AppGlobalSettings.IsSkiaMacOSApp)
        {
            appNameText.Margin = new Thickness(0, 0, 0, 0);
        }
        this.BackCommand = new SimpleCommand((_ =>
        {
            AppGlobalSettings.RuntimeIsAIPhotoVideoUpscalerApp = null;
            AppGlobalSettings.RuntimeIsMegaZoomApp = null;
            MainWindow.NavigateRootCallback?.Invoke(typeof(AppSelectionPage));
        }));

        MainWindow.NavigateRootChanged += (object a, EventArgs b) =>
        {
            if (AppGlobalSettings.IsAIPhotoVideoUpscalerAppForced)
            {
                if (a is AppSelectionPage)
                {
                    backbutton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    backbutton.Visibility = Visibility.Visible;
                }
            }
        };

    }
}
