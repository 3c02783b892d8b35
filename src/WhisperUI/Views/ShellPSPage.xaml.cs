using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;

namespace WhisperUI;

public sealed partial class ShellPSPage : Page
{
    private async Task LoadAndNavigateAsync()
    {
        await Task.Delay(500);
        IOC.RunAtUI(async () =>
        {
            await VM.LoadAsync();
            await NavigateToMenuItem(VM.MenuItems.First());
        });
    }

    public ShellPageViewModel VM = IOC.Container.GetInstance<ShellPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public ShellPSPage()
    {
        InitializeComponent();

        dalnefen.Toolkit14.UIMessageCenter.Action = (c) =>
        {

        };

        this.Loaded += Page_Loaded;
        VM.GetXamlRootCallback = () =>
        {
            return this.XamlRoot;
        };
        VM.AddNewCallback = (c) =>
        {
            this.root.Children.Add(c);
        };
        VM.AddNewGrid = root;
        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () =>
            {
                return this.XamlRoot;
            };
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = (c) =>
            {
                this.Background = c;
            };
            ThemeColorVM.ReloadThemeColor();
        }
        this.NavView.BackRequested += NavView_BackRequested;
        VM.PropertyChanged += (a, b) =>
        {
            if (b.PropertyName == nameof(VM.CanGoBack))
            {
                NavView.IsBackEnabled = VM.CanGoBack;
            }
        };
    }

    private void NavView_BackRequested(NavigationView sender, NavigationViewBackRequestedEventArgs args)
    {
        if (VM.Frame.CanGoBack)
            VM.Frame.GoBack();
    }

    public object MainGrid => root;

    private async void NavView_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
    {
        var item = args.SelectedItem as NavigationViewItem;
        if (item != null)
        {
            switch (item.Tag.ToString())
            {
                case "PickFile":
                    statusBar.Visibility = Visibility.Visible;
                    await NavigateToMenuItem(VM.MenuItems.Skip(0).First());
                    break;
                case "Dictation":
                    statusBar.Visibility = Visibility.Visible;
                    await NavigateToMenuItem(VM.MenuItems.Skip(1).First());
                    break;
                case "Editor":
                    statusBar.Visibility = Visibility.Visible;
                    await NavigateToMenuItem(VM.MenuItems.Skip(2).First());
                    break;
                case "Models":
                    statusBar.Visibility = Visibility.Collapsed;
                    await NavigateToMenuItem(VM.MenuItems.Skip(3).First());
                    break;
            }
        }
    }

    private async void Page_Loaded(object sender, RoutedEventArgs e)
    {
        await this.LoadAndNavigateAsync();
        await IOC.ExecAITask(async () =>
        {

        }, AppBehaviorDoWhenNoInternet.DoNothing);
    }

    private async Task NavigateToMenuItem(dalnefen.Toolkit14.MenuItem menu)
    {
        if (VM.Frames.ContainsKey(menu.Title))
        {
            if (menu.PageType != null)
            {
                if (menu.PageType == VM.Frame.CurrentSourcePageType)
                {
                    if (VM.Frame.Content is dalnefen.Toolkit14.IReloadData reload)
                    {
                        await reload.ReloadDataAsync();
                        return;
                    }
                }
                VM.Frame.Navigate(menu.PageType, menu.Parameter);
            }

            VM.RaisePropertyChanged(nameof(VM.CanGoBack));
        }
    }

    public UIElementCollection Root => root.Children;
}
