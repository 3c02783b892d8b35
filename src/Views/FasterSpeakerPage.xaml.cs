using System.Diagnostics;

using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Animation;

using System.Runtime.InteropServices.Marshalling;

using Windows.Media.Protection.PlayReady;
using Windows.Security.Authentication.Web.Core;
using Windows.Storage;

namespace WhisperUI;

public sealed partial class FasterSpeakerPage : Page
{
    private bool _macOS => Debugger.IsAttached || AppGlobalSettings.IsSkiaMacOSApp;

    public FasterSpeakerPageViewModel VM = IOC.Container.GetInstance<FasterSpeakerPageViewModel>();
    public FasterSpeakerPage()
    {
        InitializeComponent();
        Loaded += FasterSpeakerPage_Loaded;
        VM.GetXamlRootCallback = () => this.XamlRoot;
        VM.SelectedItemChangedCallback = () =>
        {
            if (VM.SelectedItem is not null)
            {
                gv.SelectedItem = VM.SelectedItem;
            }
        };

        if (_macOS)
        {
            gv.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
            gv2.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
        }
    }

    public static SpeakerWAV OneOffPayload { get; set; }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        if (e.Parameter is SpeakerWAV speakerWAV)
        {
            VM.ParentFastTTSItem = speakerWAV;
        }
    }

    protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
    {
        base.OnNavigatingFrom(e);
        VM.MediaPlayerInstance.Stop();
        VM.MediaPlayerInstance.Pause();
    }

    private async void FasterSpeakerPage_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadAsync();
        gv.ItemsSource = VM.Items;
        ic.ItemsSource = VM.Groups();
    }

    private void gv_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (e.ClickedItem is TTSVoiceCloneViewModel clickedItem)
        {
            VM.SelectedItem = clickedItem;
            if (clickedItem?.SpeakerWAV?.RuntimeObj is FastTTSItem { num_speakers: > 1 } && VM.ParentFastTTSItem is null)
            {
                if (AppGlobalSettings.IsSkiaMacOSApp)
                {
                    OneOffPayload = clickedItem?.SpeakerWAV;
                }
                VM.Navigation.Navigate(typeof(FasterSpeakerPage), clickedItem?.SpeakerWAV);
            }
        }
    }
}
