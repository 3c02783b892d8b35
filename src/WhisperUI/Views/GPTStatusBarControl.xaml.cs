#pragma warning disable CS0105
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using global::Microsoft.UI.Xaml.Controls;
using global::Microsoft.UI.Xaml.Documents;
using global::Microsoft.UI.Xaml.Media;
using global::Microsoft.UI.Xaml.Media.Animation;
using WinRT;
namespace WhisperUI
{
    public sealed partial class GPTStatusBarControl : 
        global::Microsoft.UI.Xaml.Controls.UserControl
    {
        
        private WhisperU.GPTStatusBarControlViewModel VM = IOC.Container.GetInstance<WhisperU.GPTStatusBarControlViewModel>();

        private SimpleCommand RevealExplorerCommand;
        private SimpleCommand ChangeSaveFolderCommand;
        private SimpleCommand UseDefaultFolderCommand;

        public GPTStatusBarControl()
        {

            this.RevealExplorerCommand = new SimpleCommand(async (c) =>
            {
                if (AppGlobalSettings.UseSaveLocation)
                {
                    var path = AppGlobalSettings.SaveLocationPath;
                    if (path != null && path.IsNotEmptyItems() && Directory.Exists(path))
                    {
                        await Windows.System.Launcher.LaunchFolderPathAsync(path);
                    }
                }
            });
            this.RevealExplorerCommand.CanBeExecute = false;
            this.ChangeSaveFolderCommand = new SimpleCommand(async c =>
            {
                await PickFolderAsync();
            });
            this.UseDefaultFolderCommand = new SimpleCommand(async c =>
            {
                RemoveSaveLocation();
            });
            this.InitializeComponent();
            this.Loaded += GPTStatusBarControl_Loaded;
            this.UpdateThemeColor();
            this.VM.WindowAccessor.ColorChanged += WindowAccessor_ColorChanged;
        }

        private void WindowAccessor_ColorChanged(object sender, EventArgs e)
        {
            this.UpdateThemeColor();
        }

        private void UpdateThemeColor()
        {
            if (Microsoft.UI.Xaml.Application.Current.Resources["ToggleButtonBackgroundChecked"] is Microsoft.UI.Xaml.Media.Brush buttonColor)
            {
                this.root.Background = buttonColor;
            }
        }

        private async void GPTStatusBarControl_Loaded(object sender, RoutedEventArgs e)
        {
            await this.VM.LoadAsync();
            this.UpdateCurrentModelFolder();
        }
        private void UpdateCurrentModelFolder()
        {
            if (AppGlobalSettings.UseSaveLocation)
            {
                var path = AppGlobalSettings.SaveLocationPath;
                if (path.IsNotEmptyItems() && Directory.Exists(path))
                {
                    this.RevealExplorerCommand.CanBeExecute = true;
                    this.SaveLocationText.Text = path;
                }
            }
        }
        private void RemoveSaveLocation()
        {
            this.RevealExplorerCommand.CanBeExecute = false;
            AppGlobalSettings.UseSaveLocation = false;
            AppGlobalSettings.SaveLocationPath = null;
        }
        private async Task PickFolderAsync()
        {

            var folderPicker = new Windows.Storage.Pickers.FolderPicker
            {
                SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.Downloads,
                FileTypeFilter = { "*" },
                CommitButtonText = Extension.Translate("UseAsDownloadLocation"),
            };

            GlobalApp.Initialize(folderPicker);

            global::Windows.Storage.StorageFolder folder = await folderPicker.PickSingleFolderAsync();

            if (folder is not null)
            {

                this.RevealExplorerCommand.CanBeExecute = true;
                AppGlobalSettings.UseSaveLocation = true;
                AppGlobalSettings.SaveLocationPath = folder.Path;
            }
            this.UpdateCurrentModelFolder();

        }
    } 
}
