#pragma warning disable 1591

using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI
{
    /// <summary>
    /// AIAskTubePage
    /// </summary>
    public sealed partial class AIAskTubePage : Page
    {
        /// <summary>
        /// VM
        /// </summary>
        public global::WhisperUI.AIAskTubePageViewModel VM { get; }

        /// <summary>
        /// ThemeColorVM
        /// </summary>
        public global::WhisperUI.ThemeColorViewModel ThemeColorVM { get; }

        public AIAskTubePage()
        {
            VM = IOC.Container.GetInstance<WhisperUI.AIAskTubePageViewModel>();
            ThemeColorVM = IOC.Container.GetInstance<WhisperUI.ThemeColorViewModel>();
            this.InitializeComponent();
            VM.GetXamlRootCallback = () => this.XamlRoot;
            this.Loaded += AIAskTubePage_Loaded;
            this.Unloaded += Page_Unloaded;
            
            // Connect the relative progress bar to the ViewModel
            VM.AskProgressBar = this.askProgressBar;
            VM.AskProgressBar.MinDuration = TimeSpan.FromSeconds(20);
            
            // Subscribe to chat messages changes to auto-scroll
            VM.ChatMessages.CollectionChanged += OnChatMessagesChanged;
            
            if (AppGlobalSettings.IsUno5App)
            {
                ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
                ThemeColorVM.DarkThemeColor = (41, 43, 48);
                ThemeColorVM.LightThemeColor = (219, 219, 219);
                ThemeColorVM.BrushCallback = c => this.Background = c;
                ThemeColorVM.ReloadThemeColor();
            }
        }

        private async void AIAskTubePage_Loaded(object sender, RoutedEventArgs e)
        {
            await ThemeColorVM.LoadAsync();
            await VM.LoadAsync();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            VM.ChatMessages.CollectionChanged -= OnChatMessagesChanged;
        }

        private void OnChatMessagesChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Auto-scroll to bottom when new messages are added
                DispatcherQueue.TryEnqueue(() =>
                {
                    chatScrollViewer.ChangeView(null, chatScrollViewer.ScrollableHeight, null);
                });
            }
        }

        private void YouTubeUrlTextBox_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Enter && VM.CanLoadVideo)
            {
                e.Handled = true;
                VM.LoadVideoCommand?.Execute(null);
            }
        }
        
        private void QuestionTextBox_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Enter && VM.CanAskQuestion)
            {
                e.Handled = true;
                VM.AskQuestionCommand?.Execute(null);
            }
        }
    }
}

#pragma warning restore 1591
