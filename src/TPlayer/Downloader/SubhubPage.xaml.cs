using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Subtle.Model;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using WhisperUI;
using WhisperUI.Apps.Downloader;
using Windows.Storage;
using Page = Microsoft.UI.Xaml.Controls.Page;
using Windows.ApplicationModel.DataTransfer;

namespace TPlayer.Views;

public sealed partial class SubhubPage : Page, INotifyPropertyChanged
{
    public SubhubPageViewModel VM = IOC.Container.GetInstance<SubhubPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();

    public event PropertyChangedEventHandler PropertyChanged;

    public SubhubPage()
    {
        InitializeComponent();

        // Set combox box languages
        languages.ItemsSource = OSDbConfig.Languages;
        {
            var langs = OSDbConfig.Languages.
                        Select(c => c.Iso6392).
                        ToList();

            languages.SelectedIndex = langs.IndexOf(AppGlobalSettings.LanguageIso6392);
        }

        VM.GetXamlRootCallback = () => XamlRoot;

        rootGrid.AllowDrop = true;
        rootGrid.DragOver += Grid_DragOver;
        rootGrid.Drop += Grid_Drop;

        if (AppGlobalSettings.IsUno5App)
        {
            this.ThemeColorVM.GetXamlRootCallback = () => XamlRoot;
            this.ThemeColorVM.DarkThemeColor = (41, 43, 48);
            this.ThemeColorVM.LightThemeColor = (219, 219, 219);
            this.ThemeColorVM.BrushCallback = (c) => Background = c;
            this.ThemeColorVM.ReloadThemeColor();

            downloadNowBtn.Visibility = Visibility.Collapsed;
            downloadNowBtn2.Visibility = Visibility.Visible;

            if (AppGlobalSettings.IsSkiaMacOSApp || Debugger.IsAttached)
            {
                try
                {
                    Windows.UI.ViewManagement.ApplicationView.GetForCurrentView()
                        .TryResizeView(AppGlobalSettings.PreferWindowSize);

                    Windows.UI.ViewManagement.ApplicationView.GetForCurrentView().VisibleBoundsChanged += (s, e) =>
                    {
                        AppGlobalSettings.WindowWidth = (uint)s.VisibleBounds.Width;
                        AppGlobalSettings.WindowHeight = (uint)s.VisibleBounds.Height;
                    };
                }
                catch (Exception)
                {
                }
            }
        }

        Loaded += SubhubPage_Loaded;
    }

    private async void SubhubPage_Loaded(object sender, RoutedEventArgs e)
    {
        await ThemeColorVM.LoadAsync();
    }


    private void languages_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.FirstOrDefault() is Subtle.Model.Responses.Language item)
        {
            AppGlobalSettings.LanguageIso6392 = item.Iso6392;
        }
    }

    #region ########## File Drag Drop ##########

    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = DataPackageOperation.Link;
    }

    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();
            if (items.Count > 0)
            {
                if (items.Any(c => c.IsOfType(StorageItemTypes.File)))
                {
                    var file = items.FirstOrDefault(c => c.IsOfType(StorageItemTypes.File)) as StorageFile;
                    VM.SelectStorageFile(file);
                }
            }
        }
    }

    #endregion

}
