using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System.Runtime.CompilerServices;
using WinRT;
using WhisperUI;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace WhisperUI;

#nullable disable

public sealed partial class PDFHomePage : Microsoft.UI.Xaml.Controls.Page, Microsoft.UI.Xaml.Markup.IComponentConnector{
private string _group;

    public PDFHomePageViewModel VM = IOC.Container.GetInstance<PDFHomePageViewModel>();
#pragma warning disable IL3000 // Avoid accessing Assembly file path when publishing as a single file

    public PDFHomePage()
    {
        InitializeComponent();
        this.Loaded += PDFHomePage_Loaded;
        VM.GetXamlRootCallback = () => this.XamlRoot;
    }

    private async void PDFHomePage_Loaded(object sender, RoutedEventArgs e)
    {
        gv.ItemsSource = VM.ToolsOf(_group);
    }
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        if (e.Parameter is string g)
        {
            _group = g;
        }
    }
}
#pragma warning restore IL3000 // Avoid accessing Assembly file path when publishing as a single file
public class PDFToolItem : dalnefen.Toolkit14.ViewModelBase
{
    public string ID => Key.IfEmptyUse(DisplayName.Key);
    public string Key { get; set; }
    public XamlCommand<PDFToolItem> Command { get; set; }
    public dalnefen.Toolkit14.SetttingsGroup.Translatable DisplayName { get; set; }
    public dalnefen.Toolkit14.SetttingsGroup.Translatable Description { get; set; }
    public dalnefen.Toolkit14.SetttingsGroup.Translatable PrimaryButon { get; set; }
    public dalnefen.Toolkit14.SetttingsGroup.Translatable GroupName { get; set; }
    public string Icon { get; set; }
    public string Group { get; set; }
    public bool CombineFiles { get; set; }
    public int OrderIndex { get; set; }
    public bool ConvertBoolToOn { get; set; }
}
public record PDFFile(string Name, string Base64, string MD5);
