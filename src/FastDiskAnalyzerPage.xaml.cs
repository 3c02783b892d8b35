using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Diagnostics;
using System.IO;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI
{
    public sealed partial class FastDiskAnalyzerPage : Page
    {
        public FastDiskAnalyzerPageViewModel VM = IOC.Container.GetInstance<FastDiskAnalyzerPageViewModel>();

        public FastDiskAnalyzerPage()
        {
            this.InitializeComponent();
            this.DataContext = VM;

            this.Loaded += (s, e) =>
            {
                VM.StartTcpDebugServer();
                VM.TreemapDataRequested += (node) =>
                {
                    TreemapView.SetData(node);
                };
                TreemapView.NodeSelected += (node) =>
                {
                    VM.StatusText = $"{node.Name} \u2014 {DiskFolderItem.FormatBytes(node.Size)}";
                };
                TreemapView.ContextMenuAction += async (node, action) =>
                {
                    switch (action)
                    {
                        case "open":
                            try
                            {
                                string dir = Path.GetDirectoryName(node.Path);
                                if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                                    Process.Start(new ProcessStartInfo { FileName = dir, UseShellExecute = true });
                            }
                            catch { }
                            break;
                        case "copy":
                            var pkg = new DataPackage();
                            pkg.SetText(node.Path);
                            Clipboard.SetContent(pkg);
                            break;
                        case "delete":
                            await ConfirmAndDelete(node.Path);
                            break;
                    }
                };
            };
        }

        private void OnOpenInExplorerClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuFlyoutItem mfi && mfi.Tag is string path)
            {
                try
                {
                    string dir = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                        Process.Start(new ProcessStartInfo { FileName = dir, UseShellExecute = true });
                }
                catch { }
            }
        }

        private void OnCopyPathClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuFlyoutItem mfi && mfi.Tag is string path)
            {
                var pkg = new DataPackage();
                pkg.SetText(path);
                Clipboard.SetContent(pkg);
            }
        }

        private async void OnDeleteItemClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuFlyoutItem mfi && mfi.Tag is string path)
                await ConfirmAndDelete(path);
        }

        private async void OnFolderListKeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Delete && VM.SelectedFolderItem != null)
            {
                await ConfirmAndDelete(VM.SelectedFolderItem.FullPath);
                e.Handled = true;
            }
        }

        private async System.Threading.Tasks.Task ConfirmAndDelete(string path)
        {
            var result = await new ContentDialog
            {
                Title = "Delete",
                Content = $"Are you sure you want to delete?\n\n{path}",
                PrimaryButtonText = "Delete",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = this.XamlRoot
            }.ShowAsync();

            if (result == ContentDialogResult.Primary)
            {
                try
                {
                    if (Directory.Exists(path))
                        Directory.Delete(path, recursive: true);
                    else if (File.Exists(path))
                        File.Delete(path);
                    VM.RefreshAfterDelete(path);
                }
                catch (Exception ex)
                {
                    await new ContentDialog
                    {
                        Title = "Error",
                        Content = $"Failed to delete:\n{ex.Message}",
                        CloseButtonText = "OK",
                        XamlRoot = this.XamlRoot
                    }.ShowAsync();
                }
            }
        }
    }
}
