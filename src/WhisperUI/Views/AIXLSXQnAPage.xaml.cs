using System;
using System.IO;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Dispatching;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI;

public sealed partial class AIXLSXQnAPage : Page
{
    public AIXLSXQnAPageViewModel VM { get; }

    public ThemeColorViewModel ThemeColorVM { get; }

    public AIXLSXQnAPage()
    {
        VM = IOC.Container.GetInstance<AIXLSXQnAPageViewModel>();
        ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();
        InitializeComponent();

        VM.ScrollToBottomCallback = () =>
        {
            chatScrollViewer?.ChangeView(null, chatScrollViewer.ScrollableHeight, null, false);
        };

        VM.GetXamlRootCallback = () => XamlRoot;
        this.Loaded += AIXLSXQnAPage_Loaded;
        this.Unloaded += Page_Unloaded;
        VM.AskProgressBar = askProgressBar;
        VM.AskProgressBar.MinDuration = TimeSpan.FromSeconds(20);

        VM.ChatMessages.CollectionChanged += OnChatMessagesChanged;

        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => XamlRoot;
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = (c) =>
            {
                this.Background = c;
            };

            ThemeColorVM.ReloadThemeColor();
        }
    }

    private async void AIXLSXQnAPage_Loaded(object sender, RoutedEventArgs e)
    {
        await ThemeColorVM.LoadAsync();
        await VM.LoadAsync();
    }

    private void Page_Unloaded(object sender, RoutedEventArgs e)
    {
        VM.ChatMessages.CollectionChanged -= OnChatMessagesChanged;
    }

    private void OnChatMessagesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
        {
            // Scroll to bottom when new message is added
            _ = DispatcherQueue.TryEnqueue(() =>
            {
                chatScrollViewer.ChangeView(null, chatScrollViewer.ScrollableHeight, null);
            });
        }
    }

    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = DataPackageOperation.Copy;
        e.DragUIOverride.Caption = "Drop XLSX/Excel file here";
    }

    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();
            if (items.Count > 0)
            {
                if (items.Any(c => c.IsOfType(Windows.Storage.StorageItemTypes.File)))
                {
                    var file = items.FirstOrDefault(c => c.IsOfType(Windows.Storage.StorageItemTypes.File)) as Windows.Storage.StorageFile;
                    if (file != null && GlobalApp.IsAvailable(file) is true)
                    {
                        var type = file.FileType.ToLower();
                        if (type is ".xlsx" or ".xls")
                        {
                            VM.PickXLSXCommand?.Execute(file);
                        }
                    }
                }
            }
        }
    }

    private void QuestionTextBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == Windows.System.VirtualKey.Enter && VM.CanAskQuestion)
        {
            e.Handled = true;
            VM.AskQuestionCommand?.Execute(null);
        }
    }
}
