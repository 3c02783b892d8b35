using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using WhisperUI.Apps.WhisperUI;

namespace WhisperUI;

public sealed partial class HeicConversionPage : Page
{
    public WhisperUI.Apps.WhisperUI.HeicConversionPageViewModel VM = IOC.Container.GetInstance<WhisperUI.Apps.WhisperUI.HeicConversionPageViewModel>();
    public HeicConversionPage()
    {
        this.InitializeComponent();

        VM.GetXamlRootCallback = () => this.XamlRoot;

        this.Loaded += HeicConversionPage_Loaded;

        if (AppGlobalSettings.IsAacStudioApp)
        {
            dragdroptext.Text = "AacStudio_DragDropPhotoFolderHereToOpen".Translate();

            if (AppGlobalSettings.IsSkiaMacOSApp)
            {
                dragdroptext.Text = "AacStudio_ClickDragDropPhotoFolderHereToOpen".Translate();
            }
        }
        if (AppGlobalSettings.IsImageConversionStudioApp)
        {
            dragdroptext.Text = "AacStudio_DragDropPhotoFolderHereToOpen".Translate();

            if (AppGlobalSettings.IsSkiaMacOSApp)
            {
                dragdroptext.Text = "AacStudio_ClickDragDropPhotoFolderHereToOpen".Translate();
            }
        }
        if (AppGlobalSettings.IsHevcStudioApp)
        {
            dragdroptext.Text = "HevcStudio_DragDropVideosFolderHereToOpen".Translate();

            if (AppGlobalSettings.IsSkiaMacOSApp)
            {
                dragdroptext.Text = "HevcStudio_ClickDragDropVideosFolderHereToOpen".Translate();
            }
        }



        this.rootGrid.AllowDrop = true;
        this.rootGrid.DragOver += Grid_DragOver;
        this.rootGrid.Drop += Grid_Drop;
    }

    private async void HeicConversionPage_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadAsync();
    }


    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = DataPackageOperation.Link;
    }

    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(StandardDataFormats.StorageItems))
        {
            IReadOnlyList<IStorageItem> items = await e.DataView.GetStorageItemsAsync();
            if (items.Count <= 0)
            {
                return;
            }

            if (items.Any(c => c.IsOfType(StorageItemTypes.File) || c.IsOfType(StorageItemTypes.Folder)))
            {
                var cts = new CancellationTokenSource();
                VM.CancellationToken = cts;
                foreach (IStorageItem item in items)
                {
                    if (item is StorageFile file)
                    {
                        VM.SelectedItem.Add(new HeicFileItem()
                        {
                            Path = file.Path,
                            CancellationToken = cts
                        });
                        continue;

                    }
                    else if (item is StorageFolder folder)
                    {
                        var files = await folder.GetFilesAsync();
                        if (files.IsNotEmptyItems())
                        {
                            foreach (StorageFile subItem in files)
                            {
                                VM.SelectedItem.Add(new HeicFileItem()
                                {
                                    Path = subItem.Path,
                                    Folder = folder.Path,
                                    CancellationToken = cts
                                });
                            }
                        }
                    }
                }
                VM.RaisePropertyChanged(nameof(VM.CanDrop));
                cts = null;
            }
        }
    }
}
