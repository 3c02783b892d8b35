using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using System;
using System.Threading.Tasks;
using System.Text.Json;

namespace WhisperUI;

public sealed partial class ImagineItPage : Page
{
  public StableDiffusionPageViewModel VM = IOC.Container.GetInstance<StableDiffusionPageViewModel>();


  public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();
  public ImagineItPage()
  {
    this.InitializeComponent();
    this.Loaded += ImagineItPage_Loaded;
    VM!.GetXamlRootCallback = () => this.XamlRoot;
    VM!.RelativeProgress = rbar;
    if (AppGlobalSettings.IsUno5App)
    {
      ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
      ThemeColorVM.DarkThemeColor = (41, 43, 48);
      ThemeColorVM.LightThemeColor = (219, 219, 219);
      ThemeColorVM.BrushCallback = (c) => this.Background = c;
      ThemeColorVM.ReloadThemeColor();
    }
  }

  private async void ImagineItPage_Loaded(object sender, RoutedEventArgs e)
  {
    await Task.Delay(500);
    IOC.RunAtUI(async () => { await VM!.LoadAsync(); });
  }

  private async Task LoadViewModelDelayedAsync()
  {
    await Task.Delay(500);
    IOC.RunAtUI(async () => { await VM!.LoadAsync(); });
  }
}
