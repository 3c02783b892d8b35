using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace WhisperUI;

public sealed partial class IxrevikCodeSettingsV2Dialog : ContentDialog
{
    public IxrevikCodeSettingsV2DialogViewModel VM = new();

    public IxrevikCodeSettingsV2Dialog()
    {
        InitializeComponent();
        this.Closing += (s, e) =>
        {
            VM.SaveProviderToProfile();
            try { IxrevikInterop.sx_config_refresh(); } catch { }
        };
    }

    private void OpenFile_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button btn && btn.Tag is string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    // Create the file with a template
                    var dir = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    File.WriteAllText(path, "# ixrevik code configuration\r\n# Key=Value format, one per line\r\n# Lines starting with # are comments\r\n\r\n");
                }
                Process.Start(new ProcessStartInfo { FileName = path, UseShellExecute = true });
            }
            catch { }
        }
    }

    private async void BrowseServerExe_Click(object sender, RoutedEventArgs e)
    {
        var path = await PickFileAsync(".exe");
        if (path != null) VM.ServerExePath = path;
    }

    private async void BrowseModel_Click(object sender, RoutedEventArgs e)
    {
        var path = await PickFileAsync(".gguf");
        if (path != null) VM.ModelFilePath = path;
    }

    private async void BrowseVision_Click(object sender, RoutedEventArgs e)
    {
        var path = await PickFileAsync(".gguf");
        if (path != null) VM.VisionFilePath = path;
    }

    private async Task<string?> PickFileAsync(string extension)
    {
        try
        {
            var picker = new FileOpenPicker();
            picker.FileTypeFilter.Add(extension);
            picker.FileTypeFilter.Add("*");
            var hwnd = WindowNative.GetWindowHandle(App.MainWindow);
            InitializeWithWindow.Initialize(picker, hwnd);
            var file = await picker.PickSingleFileAsync();
            return file?.Path;
        }
        catch { return null; }
    }

    private async void BrowseStartupDir_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var picker = new FolderPicker();
            picker.FileTypeFilter.Add("*");
            var hwnd = WindowNative.GetWindowHandle(App.MainWindow);
            InitializeWithWindow.Initialize(picker, hwnd);
            var folder = await picker.PickSingleFolderAsync();
            if (folder != null)
            {
                VM.StartupDirectory = folder.Path;
            }
        }
        catch { }
    }

    private async void ClaudeLogin_Click(object sender, RoutedEventArgs e)
    {
        Hide();
        await Task.Delay(200);
        var dialog = new IxrevikCodeClaudeLoginDialog
        {
            XamlRoot = this.XamlRoot,
        };
        await dialog.ShowAsync();
    }

    private void EditProfile_Click(object sender, RoutedEventArgs e)
    {
        VM.OpenActiveProfileInEditor();
    }

    private async void CodexLogin_Click(object sender, RoutedEventArgs e)
    {
        Hide();
        await Task.Delay(200);
        var dialog = new IxrevikCodeCodexLoginDialog
        {
            XamlRoot = this.XamlRoot,
        };
        await dialog.ShowAsync();
    }
}
