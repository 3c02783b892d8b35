#nullable enable
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using WhisperUI;


namespace WhisperUI
{
    public sealed partial class HelloWorldPage : Page
    {

        public HelloWorldPage()
        {
            System.Console.WriteLine(">>> HelloWorldPage: Constructor START");
            try
            {
                InitializeComponent();
                System.Console.WriteLine(">>> HelloWorldPage: InitializeComponent DONE");
                PackageInfoText.Text = "ID: " + AppInfo.PackageFamilyName;
                IsFFmpegAppText.Text = $"IsAIFFmpegApp: {AppGlobalSettings.IsAIFFmpegApp}";
                System.Console.WriteLine(">>> HelloWorldPage: PackageFamilyName = " + AppInfo.PackageFamilyName);
                System.Console.WriteLine($">>> HelloWorldPage: IsAIFFmpegApp = {AppGlobalSettings.IsAIFFmpegApp}");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($">>> HelloWorldPage: EXCEPTION: {ex}");
            }
            System.Console.WriteLine(">>> HelloWorldPage: Constructor END");
        }
    }
}
