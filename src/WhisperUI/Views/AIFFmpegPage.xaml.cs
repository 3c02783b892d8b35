#pragma warning disable 1591

using System;
using System.Linq;
using Microsoft.UI.Xaml;
using Windows.Storage;

namespace WhisperUI
{
    public sealed partial class AIFFmpegPage : 
        global::Microsoft.UI.Xaml.Controls.Page
    {

        /// <summary>
        /// Wires up the view model for this page and any event handlers necessary
        /// </summary>
        public AIFFmpegPage()
        {
            VM = IOC.Container.GetInstance<AIFFmpegPageViewModel>();
            
            ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();
           
            InitializeComponent();  // Initialize the component
            VM.GetXamlRootCallback = ()=>this.XamlRoot;
            this.Loaded += AIFFmpegPage_Loaded;
            if (AppGlobalSettings.IsUno5App)
            {
                ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
                ThemeColorVM.DarkThemeColor = (41, 43, 48);
                ThemeColorVM.LightThemeColor = (219, 219, 219);
                ThemeColorVM.BrushCallback = c => this.Background = c;
                ThemeColorVM.ReloadThemeColor();
            }
        }
        
        /// <summary>
        /// Control loaded initialization
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void AIFFmpegPage_Loaded(object sender, RoutedEventArgs e)
        {
            await ThemeColorVM.LoadAsync();
            await VM.LoadAsync();
        }
        
        public AIFFmpegPageViewModel VM { get; }

        public ThemeColorViewModel ThemeColorVM { get; }
        private void Grid_DragOver(global::System.Object sender, global::Microsoft.UI.Xaml.DragEventArgs e)
        {
            e.AcceptedOperation =Windows.ApplicationModel.DataTransfer.DataPackageOperation.Link;
        }
        private async void Grid_Drop(global::System.Object sender, global::Microsoft.UI.Xaml.DragEventArgs e)
        {
            
            if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
            {
                var items = await e.DataView.GetStorageItemsAsync();
                if (items.Count > 0)
                {
                    if (items.Any(x=>x.IsOfType(Windows.Storage.StorageItemTypes.File)))
                    {
                        var file = items.FirstOrDefault(x => x.IsOfType(Windows.Storage.StorageItemTypes.File)) as StorageFile;
                        if (file!=null)
                        {
                            if (GlobalApp.IsAvailable(file))
                            {
                                VM.PickFileCommand?.Execute(file);
                            }
                        }
                    }
                }

            }
        }
    }
}

#pragma warning restore 1591
