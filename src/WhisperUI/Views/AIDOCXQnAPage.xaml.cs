using System;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.System;

namespace WhisperUI
{
    public sealed partial class AIDOCXQnAPage : Page
    {
        public AIDOCXQnAPageViewModel VM { get; }

        public ThemeColorViewModel ThemeColorVM { get; }

        public AIDOCXQnAPage()
        {
            VM = IOC.Container.GetInstance<AIDOCXQnAPageViewModel>();
            ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();
            this.InitializeComponent();

            VM.ScrollToBottomCallback = () =>
            {
                if (chatScrollViewer != null)
                {
                    chatScrollViewer.ChangeView(null, chatScrollViewer.ScrollableHeight, null, false);
                }
            };
            VM.GetXamlRootCallback = () => this.XamlRoot;

            this.Loaded += AIDOCXQnAPage_Loaded;
            this.Unloaded += Page_Unloaded;

            VM.AskProgressBar = askProgressBar;
            VM.AskProgressBar.MinDuration = TimeSpan.FromSeconds(20);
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

        private async void AIDOCXQnAPage_Loaded(object sender, RoutedEventArgs e)
        {
            await ThemeColorVM.LoadAsync();
            await VM.LoadAsync();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            VM.ChatMessages.CollectionChanged -= OnChatMessagesChanged;
        }

        private void OnChatMessagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                this.DispatcherQueue.TryEnqueue(() =>
                {
                    chatScrollViewer.ChangeView(null, chatScrollViewer.ScrollableHeight, null);
                });
            }
        }

        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            e.AcceptedOperation = DataPackageOperation.Copy;
            e.DragUIOverride.Caption = "Drop DOCX/Word file here";
        }

        private async void Grid_Drop(object sender, DragEventArgs e)
        {
            if (!e.DataView.Contains(StandardDataFormats.StorageItems))
            {
                return;
            }

            var items = await e.DataView.GetStorageItemsAsync();
            if (items.Count == 0 || !items.Any(c => c.IsOfType(StorageItemTypes.File)))
            {
                return;
            }

            var file = items.FirstOrDefault(c => c.IsOfType(StorageItemTypes.File)) as StorageFile;
            if (file != null && GlobalApp.IsAvailable(file))
            {
                string extension = file.FileType.ToLower();
                if (extension == ".docx" || extension == ".doc")
                {
                    VM.PickDOCXCommand?.Execute(file);
                }
            }
        }

        private void QuestionTextBox_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter && VM.CanAskQuestion)
            {
                e.Handled = true;
                VM.AskQuestionCommand?.Execute(null);
            }
        }
    }
}
