using System.Collections.Concurrent;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using WhisperUI;
using WinRT;
using Application = Microsoft.UI.Xaml.Application;

namespace WhisperUI;

public sealed partial class ModelsPage : Page
{
    public ModelsPageViewModel VM = IOC.Container.GetInstance<ModelsPageViewModel>();

    public ModelsPage()
    {
        this.InitializeComponent();

        this.Loaded += ModelsPage_Loaded;
        VM.GetXamlRootCallback = () =>
        {
            return this.XamlRoot;
        };
    }

    private async void ModelsPage_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadAsync();

    }
}
