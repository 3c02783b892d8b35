using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using WhisperUI;
using dalnefen.Toolkit14;

namespace WhisperUI;

public sealed partial class SubscriptionPage : Page
{
    SubscriptionPageViewModel VM { get; } = IOC.Container.GetInstance<SubscriptionPageViewModel>();

    public SubscriptionPage()
    {
        this.InitializeComponent();
        Loaded += Page_Loaded;
    }

    public static bool IsEmbed { get; set; }

    public async Task ReloadAsync() { await VM.LoadAsync(); }

    async void Page_Loaded(object sender, RoutedEventArgs e) => await VM.LoadAsync();

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is string s)
        {
            if (s == "List")
            {
                VM.PageType = SubscriptionPageType.List;
            }
        }
    }

    private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
    {
        using var _ = VM.CustomEvent.StartOp("SetupSubscription");
        if (VM.UserId.IsNotEmptyItems())
        {
            XamarinExtension.NavigateModal(this, typeof(DocumentPage), "ios_premium.html", embed: true);
        }
    }
}
