using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using ParallaxGalleryControl;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace WhisperUI
{
    public sealed partial class AIXLSXGeneratorPage : Page
    {
        public AIXLSXGeneratorPageViewModel VM = IOC.Container.GetInstance<AIXLSXGeneratorPageViewModel>();

        public AIXLSXGeneratorPage()
        {
            this.InitializeComponent();

            this.VM.RelativeProgress = this.generateProgressBar;
            this.VM.RelativeProgress.MinDuration = TimeSpan.FromSeconds(30);
        }

        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            if (e.DataView.Contains(StandardDataFormats.StorageItems))
            {
                e.AcceptedOperation = DataPackageOperation.Copy;
                e.DragUIOverride.Caption = "Drop files to add";
            }
        }

        private async void Grid_Drop(object sender, DragEventArgs e)
        {
            if (e.DataView.Contains(StandardDataFormats.StorageItems))
            {
                List<StorageFile> storageFiles = (await e.DataView.GetStorageItemsAsync()).OfType<StorageFile>().ToList();

                if (storageFiles.Count > 0)
                {
                    await VM.AddFilesAsync(storageFiles);
                }
            }
        }
    }
}
