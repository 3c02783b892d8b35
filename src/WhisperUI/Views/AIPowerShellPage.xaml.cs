using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.System;
using Windows.UI.Core;
using Microsoft.UI.Dispatching;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace WhisperUI
{
    public sealed partial class AIPowerShellPage : Page
    {
        public AIPowerShellPageViewModel VM = IOC.Container.GetInstance<AIPowerShellPageViewModel>();

        public AIPowerShellPage()
        {
            this.InitializeComponent();

            // Subscribe to scroll event from VM
            VM.ScrollToBottomCallback = () =>
            {
                // Use DispatcherQueue for UI thread updates
                DispatcherQueue.TryEnqueue(() =>
                {
                    ChatScrollViewer.ScrollToVerticalOffset(ChatScrollViewer.ScrollableHeight);
                });
            };
            VM.RelativeProgress = generateProgressBar;
            VM.RelativeProgress.MinDuration = TimeSpan.FromSeconds(30);
        }

        private async void CopyMessageButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.Tag is string content && !string.IsNullOrEmpty(content))
            {
                try
                {
                    var package = new DataPackage();
                    package.SetText(content);

                    Clipboard.SetContent(package);

                    // Optional: Show feedback (e.g., briefly change button icon or show a tooltip)
                    var originalContent = button.Content;
                    var originalOpacity = button.Opacity;

                    // Change content to a "Checkmark" icon briefly
                    button.Content = new FontIcon { Glyph = "\uE73E", FontSize = 16, Foreground = new SolidColorBrush(Microsoft.UI.Colors.LimeGreen) };
                    button.Opacity = 1; // Ensure fully visible for feedback

                    await Task.Delay(1500); // Wait 1.5 seconds

                    // Revert back to original content and opacity
                    button.Content = originalContent;
                    button.Opacity = originalOpacity;
                }
                catch (Exception ex)
                {
                    // Handle potential clipboard errors
                    Debug.WriteLine($"Error copying to clipboard: {ex.Message}");
                }
            }
        }

        private void UserInputBox_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                // Check if shift is held, if so, don't handle, allow new line.
                var shiftState = InputKeyboardSource.GetKeyStateForCurrentThread(VirtualKey.Shift);
                if ((shiftState & CoreVirtualKeyStates.Down) != CoreVirtualKeyStates.Down)
                {
                    if (VM.GenerateCommandCommand.CanExecute(null))
                    {
                        VM.GenerateCommandCommand.Execute(null); // Trigger the command

                        // Mark the event as handled to prevent the Enter key from adding a newline.
                        e.Handled = true;
                    }
                }
                // If the command cannot execute (e.g., already running), the event is not handled,
                // and shift+Enter behavior can proceed as normal.
            }
        }
    }

}
