using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI
{
    public sealed partial class AIImageQnAPage : Page
    {
        public AIImageQnAPageViewModel VM = IOC.Container.GetInstance<AIImageQnAPageViewModel>();
        public AIImageQnAPage()
        {
            this.InitializeComponent();
            VM.RelativeProgress = this.rbar;
            VM.RelativeProgress.MinDuration = TimeSpan.FromSeconds(30);
            Loaded += Page_Loaded;
        }
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            await VM.LoadAIModelsAsync();
            QuestionInput.Focus(FocusState.Programmatic);
            ConversationScroll.ChangeView(0, ConversationScroll.ScrollableHeight, null);
        }
    }
}
