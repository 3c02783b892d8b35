using Microsoft.UI.Composition;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Linq;
using Windows.System;
using Windows.UI;

namespace WhisperUI;

public sealed partial class MediaInfoPagePage : Page
{

    public MediaInfoPageViewModel VM = IOC.Container.GetInstance<MediaInfoPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();


    public MediaInfoPagePage()
    {
        this.InitializeComponent();

        VM.GetXamlRootCallback = () => this.XamlRoot;

        Loaded += MediaInfoPage_Loaded;


        if (AppGlobalSettings.IsChatVideoApp)
        {
            this.logo.Visibility = Visibility.Collapsed;
            this.openFileBtn.Visibility = Visibility.Collapsed;
            this.closeBtn.Visibility = Visibility.Collapsed;
        }

        rootGrid.AllowDrop = true;
        rootGrid.DragOver += Grid_DragOver;
        rootGrid.Drop += Grid_Drop;

        fileInfoGrid.AllowDrop = true;
        fileInfoGrid.DragOver += Grid_DragOver;
        fileInfoGrid.Drop += Grid_Drop;

        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;

            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = (c) => this.Background = c;
            ThemeColorVM.ReloadThemeColor();

            if (AppGlobalSettings.IsSkiaMacOSApp)
            {
                this.btnInfo.Visibility = Visibility.Collapsed;
                this.btnTop.Visibility = Visibility.Collapsed;
            }
        }
    }

    private async void MediaInfoPage_Loaded(object sender, RoutedEventArgs e)
    {
        await this.ThemeColorVM.LoadAsync();

        await VM.LoadAsync();
    }

    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Link;
    }

    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();
            if (items.Count > 0)
            {
                if (items.Any(c => c.IsOfType(Windows.Storage.StorageItemTypes.File)))
                {
                    var file = items.FirstOrDefault(c => c.IsOfType(Windows.Storage.StorageItemTypes.File)) as Windows.Storage.StorageFile;
                    if (file != null)
                    {
                        if (GlobalApp.IsAvailable(file))
                        {
                            VM.OpenFileCommand?.Execute(file);
                        }
                    }
                }
            }
        }
    }
}
