using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Input;
using Windows.System;
using Windows.UI.Core;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI
{
    public sealed partial class AISSHPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        public AISSHPageViewModel VM = IOC.Container.GetInstance<AISSHPageViewModel>();
        
        public AISSHPage()
        {
            InitializeComponent();
            VM.ScrollToBottomCallback = () =>
            {
                IOC.RunAtUI(() =>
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
                    DataPackage dataPackage = new DataPackage();
                    dataPackage.SetText(content);
                    Clipboard.SetContent(dataPackage);
                    
                    // Provide visual feedback
                    object originalContent = button.Content;
                    double originalOpacity = button.Opacity;
                    
                    FontIcon successIcon = new FontIcon
                    {
                        Glyph = "\uE73E",
                        Foreground = new SolidColorBrush(Microsoft.UI.Colors.LimeGreen),
                        FontSize = 16
                    };
                    
                    button.Content = successIcon;
                    button.Opacity = 1;
                    
                    await System.Threading.Tasks.Task.Delay(1500);
                    
                    button.Content = originalContent;
                    button.Opacity = originalOpacity;
                }
                catch (Exception)
                {
                    // Handle clipboard errors silently
                }
            }
        }
        
        private void UserInputBox_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                // Shift+Enter for new line, Enter to send
                if (!InputKeyboardSource.GetKeyStateForCurrentThread(VirtualKey.Shift).HasFlag(CoreVirtualKeyStates.Down))
                {
                    if (VM.GenerateCommandCommand.CanExecute(null))
                    {
                        VM.GenerateCommandCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
