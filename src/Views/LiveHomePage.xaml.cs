using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml;
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Media.Animation;

namespace WhisperUI;




public sealed partial class LiveHomePage : Page
{


    public LiveHomePageViewModel VM = IOC.Container.GetInstance<LiveHomePageViewModel>();

    public LiveHomePage()
    {
        this.InitializeComponent();

        if (AppGlobalSettings.IsWhisperUIApp)
        {
            logotop.Visibility = Visibility.Collapsed;
        }

        this.Loaded += LiveHomePage_Loaded;
        VM.GetXamlRootCallback = () => { return this.XamlRoot; };
    }

    private void LiveHomePage_Loaded(object sender, RoutedEventArgs e)
    {

        this.Loaded -= LiveHomePage_Loaded;
        Task.Run(async () =>
        {
            /*
            在窗口已初始化后，执行内容加载等。
            */
            await Task.Delay(500);
            {
                IOC.RunAtUI(async () =>
                {
                    /*
                    执行异步启动项.
                    */
                    await VM.LoadAsync();
                });
            }
        });
    }


}
