using Microsoft.UI.Xaml.Controls;
using Newtonsoft.Json;
using System;

using System.Threading.Tasks;
using dalnefen.Toolkit14;

namespace WhisperUI;

[Singleton]
public class FaceFusionWebPageViewModel : ViewModelBase
{
    private readonly IHttpStartServer httpStartServer;

    public FaceFusionWebPageViewModel(ICustomEvent customEvent, IHttpStartServer httpStartServer)
    {
        this.UseLocalDispather = true;

        CustomEvent = customEvent;
        this.httpStartServer = httpStartServer;
    }

    public ICustomEvent CustomEvent { get; }

    public WebView2 WebView2 { get; private set; }

    public Action Callback { get; set; }

    public override async Task LoadAsync()
    {
        if (WebView2 == null)
        {
            await httpStartServer.StartServerAsync();
           
            WebView2 = new WebView2() { Opacity = 1 };

            using (MakeBusy())
            {
                await WebView2.EnsureCoreWebView2Async();
                string url = IOC.Container.GetInstance<IAppSettings>().StableDiffusionServerUrl;
                WebView2.Source = new Uri(url);
            }
        }
    }
}
