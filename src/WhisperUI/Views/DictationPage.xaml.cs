using System;
using System.Linq;
using ComputeSharp.SwapChain.Shaders;
using ComputeSharp.WinUI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT;

namespace WhisperUI;

public sealed partial class DictationPage : Page
{
    private AnimatedComputeShaderPanel panel;

    public DictationPageViewModel VM = IOC.Container.GetInstance<DictationPageViewModel>();

    public DictationPage()
    {
        InitializeComponent();
        Loaded += DictationPage_Loaded;

        VM.GetXamlRootCallback = () => this.XamlRoot;
    }

    private async void DictationPage_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadAsync();

        AudioDevice mainAudioDevice = VM.Devices.Where(c => c.IsWorkingDevice == true).FirstOrDefault();

        if (mainAudioDevice != null)
            VM.SelectedItem = mainAudioDevice;
        else if (VM.Devices.Count > 0)
            VM.SelectedItem = VM.Devices[0];
        

        panel = new AnimatedComputeShaderPanel
        {
            PixelWidth = 5000,
            PixelHeight = 5000,
            RunningInForeground = false,
            RunningInBackground = false
        };

        panel.BufferUpdateCallback = (TimeSpan delta) =>
        {
            return new HelloWorld((float)delta.TotalSeconds);
        };

        waveBorder.Child = panel;

        VM.PropertyChanged += (a, b) =>
        {
            panel.IsPaused = !VM.IsRecording;
        };
    }
}
