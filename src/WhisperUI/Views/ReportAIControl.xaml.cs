using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System.Runtime.InteropServices.WindowsRuntime;

namespace WhisperUI;

public sealed partial class ReportAIControl : UserControl
{
    public ReportAIControl()
    {
        this.InitializeComponent();
    }
}

public sealed partial class EditorPage : Page
{
    public WhisperUI.Apps.WhisperUI.EditorPageViewModel VM = IOC.Container.GetInstance<WhisperUI.Apps.WhisperUI.EditorPageViewModel>();
    public EditorPage()
    {
        this.InitializeComponent();
        Loaded += EditorPage_Loaded;
        VM.GetTextCallback = () =>
        {
            return editor.Text;
        };
        VM.SetTextCallback = (c) =>
        {
            editor.Text = c;
        };
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        if (e.Parameter is TranscribeResult result)
        {
            if (result.JSON?.IsNotEmptyItems() == true)
            {
                this.VM.SuggestFile = result.DisplayName;
                editor.Text = result.JSON;
            }
        }

    }

    private void EditorPage_Loaded(object sender, RoutedEventArgs e)
    {
        this.Loaded -= EditorPage_Loaded;
    }
}
