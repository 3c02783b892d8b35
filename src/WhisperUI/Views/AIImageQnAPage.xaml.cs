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
        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
        }

        private async void Grid_Drop(object sender, DragEventArgs e)
        {
            if (!e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems)) return;
            var file = (await e.DataView.GetStorageItemsAsync()).OfType<Windows.Storage.StorageFile>()
                .FirstOrDefault(f => Llama2ChatPageViewModel.PhotoExtensions.Contains(f.FileType.ToLowerInvariant()));
            if (file != null) VM.SelectedImagePath = file.Path;
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            await VM.LoadAIModelsAsync();
            QuestionInput.Focus(FocusState.Programmatic);
            ConversationScroll.ChangeView(0, ConversationScroll.ScrollableHeight, null);
        }
    }
}
