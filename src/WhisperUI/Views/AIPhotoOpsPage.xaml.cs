using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI;

public sealed partial class AIPhotoOpsPage : Page
{
    public AIPhotoOpsPageViewModel VM = IOC.Container.GetInstance<AIPhotoOpsPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public AIPhotoOpsPage()
    {
        InitializeComponent();
        Loaded += AIPhotoOpsPage_Loaded;
        Unloaded += AIPhotoOpsPage_Unloaded;

        VM.GetXamlRootCallback = () => this.XamlRoot;
        VM.RelativeProgress = rbar;

        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = (c) => Background = c;
            ThemeColorVM.ReloadThemeColor();
        }


        // Enable file drop on the entire page
        AllowDrop = true;
        DragOver += Grid_DragOver;
        Drop += async (s, e) => await VM.HandleDropAsync(e.DataView);
    }




    void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = DataPackageOperation.Copy; 
    }


    async void AIPhotoOpsPage_Loaded(object sender, RoutedEventArgs e)
    {
        await LoadViewModelDelayedAsync();
    }

    void AIPhotoOpsPage_Unloaded(object sender, RoutedEventArgs e)
    {
        Unloaded -= AIPhotoOpsPage_Unloaded;
        Loaded -= AIPhotoOpsPage_Loaded;
        VM.CancelCommand?.Execute(null);
        VM.RelativeProgress = null;
        VM.GetXamlRootCallback = null;
    }

    async Task LoadViewModelDelayedAsync()
    {
        await Task.Delay(500);
        IOC.RunAtUI(async () => {
            await VM.LoadAsync();
        });
    }
}
