using System;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI;

public sealed partial class TTSSpeakerPage : Page
{
    public TTSSpeakerPage()
    {
        this.InitializeComponent();
        this.Loaded += TTSSpeakerPage_Loaded;

        VM.GetXamlRootCallback = () => this.XamlRoot;

        VM.SelectedItemChangedCallback = () =>
        {
            if (VM.SelectedItem != null)
            {
                gv.SelectedItem = VM.SelectedItem;
            }
        };

    }

    public TTSSpeakerPageViewModel VM = IOC.Container.GetInstance<TTSSpeakerPageViewModel>();

    protected override void OnNavigatingFrom(Microsoft.UI.Xaml.Navigation.NavigatingCancelEventArgs e)
    {
        base.OnNavigatingFrom(e);
        VM.MediaPlayerInstance.Stop();
        VM.MediaPlayerInstance.Pause();
    }

    private async void TTSSpeakerPage_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {

            await VM.Setup();
            gv.ItemsSource = VM.Items;

        }
        catch (Exception ex)
        {

        }

    }

    private void gv_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (e.ClickedItem is TTSVoiceCloneViewModel item)
        {
            VM.SelectedItem = item;
        }
    }
}
