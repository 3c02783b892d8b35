using dalnefen.Toolkit14;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;
using Newtonsoft.Json;
using System;

namespace WhisperUI;

public sealed partial class FaceFusionWebPage : Microsoft.UI.Xaml.Controls.Page
{
    public FaceFusionWebPageViewModel VM = IOC.Container.GetInstance<FaceFusionWebPageViewModel>();
    
    public FaceFusionWebPage()
    {
        InitializeComponent();
        
        this.Loaded += ThePage_Loaded;
    }
    
    private async void ThePage_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        await VM.LoadAsync();
        
        if (VM.WebView2 != null)
        {
            VM.Callback?.Invoke();
            webViewHost.Children.Add(VM.WebView2); // 添加WebView2控件到页面布局中
            VM.Callback = () =>
            {
                webViewHost.Children.Clear();
            };
        }
    }
}
