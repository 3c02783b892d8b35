#pragma warning disable CS0101
#pragma warning disable CS0105
#pragma warning disable CS0108
#pragma warning disable CS0162
#pragma warning disable CS0164
#pragma warning disable CS0219
#pragma warning disable CS0414
#pragma warning disable CS8019
#pragma warning disable CS8305
#pragma warning disable CS8500
#pragma warning disable CS8600
#pragma warning disable CS8601
#pragma warning disable CS8602
#pragma warning disable CS8603
#pragma warning disable CS8604
#pragma warning disable CS8605
#pragma warning disable CS8618
#pragma warning disable CS8619
#pragma warning disable CS8620
#pragma warning disable CS8622
#pragma warning disable CS8625
#pragma warning disable CS8629
#pragma warning disable CS8631
#pragma warning disable CS8632
#pragma warning disable CS8633
#pragma warning disable CS8645
#pragma warning disable CS8714
#pragma warning disable CS8784
#pragma warning disable CA2211
#pragma warning disable CA1416

#pragma warning disable IL2026
#pragma warning disable IL2070
#pragma warning disable IL2072
#pragma warning disable IDE0060
#pragma warning disable CA1050
#pragma warning disable CA1822
#pragma warning disable IDE0051
#pragma warning disable CA2211
#pragma warning disable CA1416

using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
#nullable disable warnings
#nullable enable annotations
#nullable disable annotations

#nullable disable warnings

namespace WhisperUI
{
    /// <summary>
    /// AIPPTXQnAPage.
    /// </summary>
    public sealed partial class AIPPTXQnAPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        public AIPPTXQnAPageViewModel VM
        { get; }

        public ThemeColorViewModel ThemeColorVM
        { get; }

        public AIPPTXQnAPage()
        {
            VM = IOC.Container.GetInstance<AIPPTXQnAPageViewModel>();
            ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();
            InitializeComponent();
            
            VM.ScrollToBottomCallback = () =>
            {
                if (chatScrollViewer != null)
                {
                    chatScrollViewer.ChangeView(null, chatScrollViewer.ScrollableHeight, null, false);
                }
            };
            
            VM.GetXamlRootCallback = () => 
            {
                return this.XamlRoot;
            };
            
            this.Loaded += AIPPTXQnAPage_Loaded;
            this.Unloaded += Page_Unloaded;
            VM.AskProgressBar = askProgressBar;
            VM.AskProgressBar.MinDuration = TimeSpan.FromSeconds(20);
            
            // Subscribe to chat messages collection changed
            VM.ChatMessages.CollectionChanged += OnChatMessagesChanged;
            
            if (AppGlobalSettings.IsUno5App)
            {
                ThemeColorVM.GetXamlRootCallback = () => { return this.XamlRoot; };
                ThemeColorVM.DarkThemeColor = (41, 43, 48);
                ThemeColorVM.LightThemeColor = (219, 219, 219);
                ThemeColorVM.BrushCallback = (c) =>
                {
                    this.Background = c;
                };
                ThemeColorVM.ReloadThemeColor();
            }
        }

        private async void AIPPTXQnAPage_Loaded(object sender, RoutedEventArgs e)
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
                this.DispatcherQueue.TryEnqueue(() =>
                {
                    chatScrollViewer.ChangeView(null, chatScrollViewer.ScrollableHeight, null);
                });
            }
        }

        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
            e.DragUIOverride.Caption = "Drop PPTX/PowerPoint file here";
        }
        
        private async void Grid_Drop(object sender, DragEventArgs e)
        {
            if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
            {
                var dropItems = await e.DataView.GetStorageItemsAsync();
                if (dropItems.Count > 0)
                {
                    if (dropItems.Any(c => c.IsOfType(Windows.Storage.StorageItemTypes.File)))
                    {
                        var firstTempFile = dropItems.FirstOrDefault(c => c.IsOfType(Windows.Storage.StorageItemTypes.File)) as Windows.Storage.StorageFile;
                        if (firstTempFile != null)
                        {
                            if (GlobalApp.IsAvailable(firstTempFile))
                            {
                                var fileType = firstTempFile.FileType.ToLower();
                                if (fileType == ".pptx" || fileType == ".ppt")
                                {
                                    VM.PickPPTXCommand?.Execute(firstTempFile);
                                }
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
}
