using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.ComponentModel;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace WhisperUI;

public sealed partial class AIFaceBlendPage : Page
{
    public AIFaceBlendPageViewModel VM = IOC.Container.GetInstance<AIFaceBlendPageViewModel>();

    public AIFaceBlendPage()
    {
        InitializeComponent();
        VM.PropertyChanged += VM_PropertyChanged;
    }

    private void VM_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(AIFaceBlendPageViewModel.SourceVisibility))
            SourceColumn.Width = VM.SourceVisibility == Visibility.Visible
                ? new GridLength(1, GridUnitType.Star)
                : new GridLength(0);

        if (e.PropertyName == nameof(AIFaceBlendPageViewModel.SourcePath) && !string.IsNullOrEmpty(VM.SourcePath))
            SourceImage.Source = LoadBitmap(VM.SourcePath);

        if (e.PropertyName == nameof(AIFaceBlendPageViewModel.TargetPath) && !string.IsNullOrEmpty(VM.TargetPath))
            TargetImage.Source = AIFaceBlendPageViewModel.IsVideoFile(VM.TargetPath) ? null : LoadBitmap(VM.TargetPath);

        if (e.PropertyName == nameof(AIFaceBlendPageViewModel.OutputFilePath) && !string.IsNullOrEmpty(VM.OutputFilePath))
            OutputImage.Source = AIFaceBlendPageViewModel.IsVideoFile(VM.OutputFilePath) ? null : LoadBitmap(VM.OutputFilePath);

        if (e.PropertyName == nameof(AIFaceBlendPageViewModel.TargetThumbnailPath) && !string.IsNullOrEmpty(VM.TargetThumbnailPath))
            TargetImage.Source = LoadBitmap(VM.TargetThumbnailPath);

        if (e.PropertyName == nameof(AIFaceBlendPageViewModel.OutputThumbnailPath) && !string.IsNullOrEmpty(VM.OutputThumbnailPath))
            OutputImage.Source = LoadBitmap(VM.OutputThumbnailPath);
    }

    private static BitmapImage LoadBitmap(string path)
    {
        var bmp = new BitmapImage();
        bmp.UriSource = new Uri($"file:///{path.Replace('\\', '/')}?t={DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}");
        return bmp;
    }

    private void ModeBar_SelectionChanged(Microsoft.UI.Xaml.Controls.SelectorBar sender, Microsoft.UI.Xaml.Controls.SelectorBarSelectionChangedEventArgs args)
    {
        VM.SelectedModeIndex = sender.Items.IndexOf(sender.SelectedItem);
    }

    private void SourceDropZone_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = DataPackageOperation.Copy;
        e.DragUIOverride.Caption = "Drop source face";
    }

    private async void SourceDropZone_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();
            foreach (var item in items)
                if (item is StorageFile f) { VM.SetSourceFile(f.Path); break; }
        }
    }

    private void TargetDropZone_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = DataPackageOperation.Copy;
        e.DragUIOverride.Caption = "Drop photo";
    }

    private async void TargetDropZone_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();
            foreach (var item in items)
                if (item is StorageFile f) { VM.SetTargetFile(f.Path); break; }
        }
    }

    private async void SourceDropZone_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        await VM.BrowseFileAsync(isSource: true);
    }

    private async void TargetDropZone_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        await VM.BrowseFileAsync(isSource: false);
    }

    private void DropZone_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        if (sender is Border b)
            b.BorderBrush = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AccentFillColorDefaultBrush"];
    }

    private void DropZone_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        if (sender is Border b)
            b.BorderBrush = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["CardStrokeColorDefaultBrush"];
    }
}
