using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using ParallaxGalleryControl;
using System.ComponentModel;
using System.Threading.Tasks;
using Windows.ApplicationModel.VoiceCommands;
using Windows.ApplicationModel.Wallet;
using Windows.Foundation;
using Windows.System;
using Windows.UI.ApplicationSettings;
using Windows.UI.Popups;
using Page = Microsoft.UI.Xaml.Controls.Page;


namespace WhisperUI;

public sealed partial class ShellIWPage : Microsoft.UI.Xaml.Controls.Page
{
    public ShellIWPageViewModel VM = IOC.Container.GetInstance<ShellIWPageViewModel>();

    public ShellIWPage()
    {
        InitializeComponent();

        UIMessageCenter.Action = c =>
        {
        };

        Loaded += Page_Loaded;

        VM.GetXamlRootCallback = () =>
        {
            return this.XamlRoot;
        };

        VM.AddNewCallback = c =>
        {
            root.Children.Add(c);
        };
        VM.AddNewGrid = root;

        logvb.Visibility = Visibility.Visible;
        navUI.Visibility = Visibility.Visible;
        navUI.SelectionChanged += async (a, b) => { await NavigateToMenuItem(b); };

        VM.PropertyChanged += (a, b) =>
        {
            if (b.PropertyName == "CanGoBack")
            {
                if (VM.CanGoBack)
                {
                    ReAlignGoBackButtonScreenPosition();
                }
            }
        };

        SizeChanged += ShellPage_SizeChanged;
    }

    private void ShellPage_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        ReAlignGoBackButtonScreenPosition();
    }

    private void ReAlignGoBackButtonScreenPosition()
    {
        var targetButton = ViewManagementService.FindVisualChild<Button>(navUI);
        if (targetButton != null)
        {
            var transform = (targetButton.TransformToVisual(this) as MatrixTransform);
            if (transform != null)
            {
                gobackbtnrender.TranslateX = transform.Matrix.OffsetX - 110;
                gobackbtnrender.TranslateY = transform.Matrix.OffsetY;
            }
        }
    }

    public object MainGrid
    {
        get { return root; }
    }

    private async void Page_Loaded(object sender, RoutedEventArgs e)
    {
        await Task.Delay(500);
        IOC.RunAtUI(async () =>
        {
            await VM.LoadAsync();
        });
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
    }

    private async Task NavigateToMenuItem(MenuItem menu)
    {
        if (VM.Frames.ContainsKey(menu.Title))
        {
            VM.Frame = VM.Frames[menu.Title];
            if (menu.PageType != null)
            {
                if (menu.PageType == VM.Frame.CurrentSourcePageType && VM.Frame.Content is IReloadData reloadable)
                {
                    //If invoked menu is same as current page, reload its data
                    await reloadable.ReloadDataAsync();
                }
                else
                {
                    VM.Frame.Navigate(menu.PageType, menu.Parameter);
                }
            }
            VM.RaisePropertyChanged(nameof(VM.CanGoBack));
        }
    }

    public UIElementCollection Root => root.Children;
}
