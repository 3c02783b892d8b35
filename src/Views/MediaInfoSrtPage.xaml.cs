using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace WhisperUI;

public sealed partial class MediaInfoSrtPage : Page
{
    public MediaInfoPageViewModel VM = IOC.Container.GetInstance<MediaInfoPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public MediaInfoSrtPage()
    {
        this.InitializeComponent();

        VM.GetXamlRootCallback = () => this.XamlRoot;
        Loaded += MediaInfoSrtPage_Loaded;

        if (AppGlobalSettings.IsChatVideoApp)
        {
            logo.Visibility = Visibility.Collapsed;
            browseBtn.Visibility = Visibility.Collapsed;
            closeBtn.Visibility = Visibility.Collapsed;

            VM.SelectedSubtitle = () =>
            {
                var selectedUrl = (list.SelectedItem as MediaInfoCaptionTrack)?.Url;
                if (selectedUrl == null)
                {
                    if (list.ItemsSource is ObservableCollection<MediaInfoCaptionTrack> items && items?.Count == 1)
                    {
                        return items.First().Url;
                    }
                }
                return selectedUrl;
            };
            VM.SelectedMediaInfoTrack = () =>
            {
                var selectedItem = tracksList.SelectedItem as MediaInfoInternalTrack;
                if (selectedItem == null)
                {
                    if (tracksList.ItemsSource is ObservableCollection<MediaInfoInternalTrack> items && items?.Count == 1)
                    {
                        return items.First();
                    }
                }
                return selectedItem;
            };
            VM.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(VM.Subtitles))
                {
                    subtitlesBar.Visibility = VM.Subtitles.IsEmptyItems() ? Visibility.Collapsed : Visibility.Visible;
                }

                if (e.PropertyName == nameof(VM.MediaInfoTracks))
                {
                    tracksBar.Visibility = VM.MediaInfoTracks.IsEmptyItems() ? Visibility.Collapsed : Visibility.Visible;
                }

                if (e.PropertyName == nameof(VM.MediaStreams))
                {
                    streamsBar.Visibility = VM.MediaStreams.IsEmptyItems() ? Visibility.Collapsed : Visibility.Visible;
                }
            };
        }

        rootGrid.AllowDrop = true;
        rootGrid.DragOver += Grid_DragOver;
        rootGrid.Drop += Grid_Drop;

        subtitlesBar.AllowDrop = true;
        subtitlesBar.DragOver += Grid_DragOver;
        subtitlesBar.Drop += Grid_Drop;

        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;
            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = c => this.Background = c;
            ThemeColorVM.ReloadThemeColor();
        }
    }

    private void List_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (e.ClickedItem is MediaInfoStreamTrack item)
        {
            VM.ReferenceAudioPath = item.Source;
        }
    }

    private async void MediaInfoSrtPage_Loaded(object sender, RoutedEventArgs e)
    {
        await ThemeColorVM.LoadAsync();
        await VM.LoadAsync();
    }

    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Link;
    }

    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();
            if (items.Count > 0)
            {
                if (items.Any(c => c.IsOfType(Windows.Storage.StorageItemTypes.File)))
                {
                    var file = items.FirstOrDefault(c => c.IsOfType(Windows.Storage.StorageItemTypes.File)) as Windows.Storage.StorageFile;
                    if (file != null && GlobalApp.IsAvailable(file))
                    {
                        VM.ReferenceAudioPath = file.Path;
                        VM.PlaybackCommand?.Execute(null);
                    }
                }
            }
        }
    }
}
