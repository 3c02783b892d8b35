using System;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.System;
using WhisperUI.ViewModels;

namespace WhisperUI
{
    public sealed partial class AIMediaToolkitPage : Page
    {
        public AIMediaToolkitPageViewModel VM { get; } = IOC.Container.GetInstance<AIMediaToolkitPageViewModel>();
        public ThemeColorViewModel ThemeColorVM { get; } = IOC.Container.GetInstance<ThemeColorViewModel>();

        public AIMediaToolkitPage()
        {
            this.InitializeComponent();
            VM.GetXamlRootCallback = () => this.XamlRoot;
            this.Loaded += AIMediaToolkitPage_Loaded;

            if (AppGlobalSettings.IsUno5App)
            {
                ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
                ThemeColorVM.DarkThemeColor = (41, 43, 48);
                ThemeColorVM.LightThemeColor = (219, 219, 219);
                ThemeColorVM.BrushCallback = (c) => Background = c;
                ThemeColorVM.ReloadThemeColor();
            }
        }

        async void AIMediaToolkitPage_Loaded(object sender, RoutedEventArgs e)
        {
            await ThemeColorVM.LoadAsync();
            await VM.LoadAsync();
            VM.ScrollToBottomCallback = () =>
            {
                this.SafeExecuteAfterSuspendTimer(300, () =>
                {
                    if (this.ChatListView.Items.Count > 0)
                    {
                        this.ChatListView.ScrollIntoView(this.ChatListView.Items[this.ChatListView.Items.Count - 1]);
                    }
                });
            };
        }

        #region Event Handlers

        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            e.AcceptedOperation = DataPackageOperation.Link;
        }

        private async void Grid_Drop(object sender, DragEventArgs e)
        {
            if (e.DataView.Contains(StandardDataFormats.StorageItems))
            {
                var items = await e.DataView.GetStorageItemsAsync();
                if (items.Count > 0)
                {
                    // Chercher un fichier dans les éléments déposés
                    var file = items.FirstOrDefault(item => item.IsOfType(StorageItemTypes.File)) as StorageFile;
                    if (file != null)
                    {
                        bool isMediaAvailable = GlobalApp.IsAvailable(file);
                        if (isMediaAvailable)
                        {
                            VM.PickFileCommand?.Execute(file);
                        }
                    }
                }
            }
        }

        private void InputTextBox_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                if (!string.IsNullOrWhiteSpace(VM.UserPrompt))
                {
                    VM.GenerateCommandCommand?.Execute(null);
                    e.Handled = true;
                }
            }
        }

        private void DropZone_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            if (!VM.HasMediaFile)
            {
                VM.PickFileCommand?.Execute(null);
            }
        }

        private void SuggestionChip_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.Tag is string prompt)
            {
                VM.UserPrompt = prompt;
                InputTextBox.Focus(FocusState.Programmatic);
            }
        }

        private void ExecuteButton_Click(object sender, RoutedEventArgs e)
        {
            // Run the command of the message clicked, not only the latest one.
            if ((sender as FrameworkElement)?.DataContext is MediaToolkitChatMessage message) VM.GeneratedCommand = message.Content;
            VM.ExecuteCommandCommand?.Execute(null);
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            var command = ((sender as FrameworkElement)?.DataContext as MediaToolkitChatMessage)?.Content ?? VM.GeneratedCommand;
            if (!string.IsNullOrEmpty(command))
            {
                var package = new DataPackage();
                package.SetText(command);
                Clipboard.SetContent(package);
            }
        }

        #endregion

    }
}
