using System;
using CliWrap;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Newtonsoft.Json;
using Windows.Foundation;
using Windows.Foundation.Collections;
using WinRT;

namespace WhisperUI;

public sealed partial class NewProjectControl
{
    public NewProjectControl()
    {
        InitializeComponent();
        this.Loaded += NewProjectControl_Loaded;
    }

    private async void NewProjectControl_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadAsync();
    }

    public NewProjectControlViewModel VM = IOC.Container.GetInstance<NewProjectControlViewModel>();
}
