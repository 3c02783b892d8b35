using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using WhisperUI.Apps.WhisperUI;

namespace WhisperUI;

public sealed partial class GPTModelsPage : Page
{
    public WhisperUI.Apps.WhisperUI.GPTModelsPageViewModel VM = IOC.Container.GetInstance<WhisperUI.Apps.WhisperUI.GPTModelsPageViewModel>();

    public GPTModelsPage()
    {
        this.InitializeComponent();

        this.Loaded += GPTModelsPage_Loaded;
        VM.GetXamlRootCallback = () => { return this.XamlRoot; };
    }

    private async void GPTModelsPage_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadModelsAsync();
    }
}
