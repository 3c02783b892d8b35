using System;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Foundation;
using dalnefen.Toolkit14;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;

namespace WhisperUI;

public sealed partial class ShellMainPage : Page
{
    private string _navtoTT;

    public ShellMainPageViewModel VM = IOC.Container.GetInstance<ShellMainPageViewModel>();
    
    public ShellMainPage()
    {
        InitializeComponent();
        UIMessageCenter.Action = (c) =>
        {
        };
        Loaded += Page_Loaded;
        VM.GetXamlRootCallback = () => XamlRoot;
        VM.AddNewCallback = (c) =>
        {
            root.Children.Add(c);
        };
        VM.AddNewGrid = root;
        logvb.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
        navUI.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
        navUI.SelectionChanged += async (a, b) =>
        {
            await NavigateToMenuItem(b);
        };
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
        var button
            = ViewManagementService.FindVisualChild<Button>(navUI);
        // this is the finall position on the UI matters
        if (button != null)
        {
            var transform = (button.TransformToVisual(this) as Microsoft.UI.Xaml.Media.MatrixTransform);
            if (transform != null)
            {
                gobackbtnrender.TranslateX = transform.Matrix.OffsetX - 110;
                gobackbtnrender.TranslateY = transform.Matrix.OffsetY;
            }
        }
    }
    
    public object MainGrid { get => root; }

    async void Page_Loaded(object sender, RoutedEventArgs e)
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
        if (!VM.Frames.ContainsKey(menu.Title))
        {
        }
        else
        {
            VM.Frame = VM.Frames[menu.Title];
            if (menu.PageType is not null)
            {
                if (menu.PageType == VM.Frame.CurrentSourcePageType)
                {
                    if (VM.Frame.Content is IReloadData data)
                    {
                        await data.ReloadDataAsync();
                    }
                    else VM.Frame.Navigate(menu.PageType, menu.Parameter);
                }
                else VM.Frame.Navigate(menu.PageType, menu.Parameter);
            }

            VM.RaisePropertyChanged(nameof(VM.CanGoBack));
        }
    }



    public UIElementCollection Root { get => root.Children; }
   
}
