using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Newtonsoft.Json;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics;
using dalnefen.Toolkit14;
using WhisperUI;

namespace WhisperUI;

public sealed partial class NetworkPage : MoviesFinder.NativeNavigable, IDismissable
{
    public static Dictionary<string, Action> RightMenus => new Dictionary<string, Action> {
        [Extension.Translate("IXREVIK_Code_Select")] =
            () => {
            },
        [Extension.Translate("IXREVIK_Code_Sort")] =
            () => {
            },
		[Extension.Translate("IXREVIK_Code_Add")] =
			() => {
                ConstantValues.NativeHandlers["NewServer"]?.Invoke(null);
			}
	};


    public NetworkPage()
    {
        InitializeComponent();
        this.Loaded += NetworkPage_Loaded;
    }


    public Action HideSelf { get; set; }

    private void NetworkPage_Loaded(object sender, RoutedEventArgs e)
    {
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        RaiseOnNavigatedTo(e.Content);
    }

    public void RaiseOnNavigatedTo(object e)
    {
        switch (e)
        {
            case "LOADSUBS":

                break;
        }
    }
}
