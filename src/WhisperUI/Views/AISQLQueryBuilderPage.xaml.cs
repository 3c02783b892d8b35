using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System;
using Windows.Foundation;
using Windows.Foundation.Collections;


namespace WhisperUI;

public sealed partial class AISQLQueryBuilderPage : Page
{
    public AISQLQueryBuilderPageViewModel VM = IOC.Container.GetInstance<AISQLQueryBuilderPageViewModel>();

    public AISQLQueryBuilderPage()
    {
        this.InitializeComponent();            
        VM.RelativeProgress = rbar;
        VM.RelativeProgress.MinDuration = TimeSpan.FromSeconds(2);
    }

    private async void OpenSettingsDialog_Click(object sender, RoutedEventArgs e)
    {
        var settingsDialog = new SQLConnectionSettingsDialog
        {
            XamlRoot = this.XamlRoot
        };
        
        await settingsDialog.ShowAsync();
    }
}
