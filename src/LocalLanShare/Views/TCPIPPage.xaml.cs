using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage;
using WinRT;

#pragma warning disable CA1416

namespace WhisperUI;

public sealed partial class TCPIPPage : Page
{
    public TCPIPControlViewModel VM = IOC.Container.GetInstance<TCPIPControlViewModel>();
    public TCPIPPage()
    {
        DataContext = VM;
        this.InitializeComponent();
        VM.GetXamlRootCallback = () => this.XamlRoot;
        HomePage_Share.Text = "Code_HomePage_Share".Translate();
        HomePage_Start.Text = "Code_HomePage_Start".Translate();
        HomePage_Advance.Text = "Code_HomePage_Advance".Translate();
        HomePage_ListenAt.Content = "Code_HomePage_ListenAt".Translate();
        HomePage_Port.Content = "Code_HomePage_Port".Translate();
        HomePage_STOP.Text = "Code_HomePage_STOP".Translate();
        Loaded += TCPIPPage_Loaded;
    }

    private async void TCPIPPage_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadAsync();
    }
}
