using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.Text.Json;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Pickers;
namespace WhisperUI;

public sealed partial class DLStatusBarControl : UserControl
{
    public DLStatusBarControl()
    {
        InitializeComponent();
        if (AppGlobalSettings.UseFloatWindow is false)
            floatBtn.Visibility = Visibility.Collapsed;

        if (AppGlobalSettings.IsYtDlpApp || AppGlobalSettings.IsYtDlpMusicApp || AppGlobalSettings.IsAudioGrabberProApp)
        {
            uploadLabel.Visibility = Visibility.Collapsed;
            statusBtn.Visibility = Visibility.Collapsed;
        }

        if (AppGlobalSettings.IsHeicStudioApp || AppGlobalSettings.IsAacStudioApp || AppGlobalSettings.IsTTSApp || AppGlobalSettings.IsFasterSpeechStudioApp || AppGlobalSettings.IsStableDiffusionApp ||
            AppGlobalSettings.IsImageConversionStudioApp || AppGlobalSettings.IsBatchPhotoColorizerApp || AppGlobalSettings.IsBatchPhotoFaceChangerApp ||
            AppGlobalSettings.IsChatGPTApp || AppGlobalSettings.IsSoftDeckApp || AppGlobalSettings.IsConvertCaseApp || AppGlobalSettings.IsSubtitleDownloaderApp || AppGlobalSettings.IsPodcastDLApp
            || AppGlobalSettings.IsHevcStudioApp)
        {
            downloadLabel.Visibility = Visibility.Collapsed;
            uploadLabel.Visibility = Visibility.Collapsed;
            statusBtn.Visibility = Visibility.Collapsed;
        }
        if (AppGlobalSettings.IsFasterSpeechStudioApp)
        {
            speakerLabel.Visibility = Visibility.Visible;
        }
        this.Loaded += DLStatusBarControl_Loaded;
        this.Unloaded += DLStatusBarControl_Unloaded;

        RevealExplorerCommand = new SimpleCommand(async c =>
        {
            if (AppGlobalSettings.IsTTSApp || AppGlobalSettings.IsFasterSpeechStudioApp)
            {
                var folder = FileSystemService.TTSRootFolder;
                if (folder != null && folder.IsNotEmptyItems() && Directory.Exists(folder))
                {
                    await GlobalApp.OpenFileAsync(folder);
                }
            }
            else if (AppGlobalSettings.UseSaveLocation)
            {
                var path = AppGlobalSettings.SaveLocationPath;
                if (path != null && path.IsNotEmptyItems() && Directory.Exists(path))
                {
                    await GlobalApp.OpenFileAsync(path);
                }
            }
        });
        ChangeSaveFolderCommand = new SimpleCommand(async _ =>
        {
            await PickFolderAsync();
        });
    }

    private void DLStatusBarControl_Unloaded(object sender, RoutedEventArgs e)
    {
        VM.StopListen();
    }

    private async void DLStatusBarControl_Loaded(object sender, RoutedEventArgs e)
    {
        //for media probe, don't need to init
        if (AppGlobalSettings.IsMediaInfoProbeApp)
        {
            return;
        }

        await VM.LoadAsync();
        VM.StartListen();

        UpdateSaveLocation(AppGlobalSettings.UseSaveLocation);
    }

    private DLStatusBarControlViewModel VM = IOC.Container.GetInstance<DLStatusBarControlViewModel>();

    private void UpdateSaveLocation(bool value)
    {
        Task.Run(async () =>
        {
            try
            {
                if (value)
                {
                    var folderPath = await GlobalApp.GetFutureAccessListFolderAsync("UseSaveLocation");
                    if (folderPath.IsNotEmptyItems())
                    {
                        IOC.RunAtUI(() =>
                        {
                            AppGlobalSettings.SaveLocationPath = folderPath;
                            SaveLocationText.Text = folderPath;
                            VM.DownloadManager.UpdateCurrentDirectory(folderPath);
                        });
                    }
                    else
                    {
                        if (((AppGlobalSettings.IsTTSApp || AppGlobalSettings.IsFasterSpeechStudioApp) && AppGlobalSettings.TTSAskedChangedFolder) is false &&
                             (!AppGlobalSettings.IsFRPCUIApp && !AppGlobalSettings.IsChatPDFApp))
                        {
                            IOC.RunAtUI(async () =>
                            {
                                if ((AppGlobalSettings.IsTTSApp || AppGlobalSettings.IsFasterSpeechStudioApp) && AppGlobalSettings.TTSAskedChangedFolder is false)
                                    AppGlobalSettings.TTSAskedChangedFolder = true;

                                await WinUI3Helper.DisplayDialogAsync(XamlRoot,
                                    AppGlobalSettings.IsHeicStudioApp || AppGlobalSettings.IsAacStudioApp || AppGlobalSettings.IsImageConversionStudioApp ? "HeicStudio_YouCanChangeDownloadTargetFolderAnytimeInSettings".Translate() : "WM_YouCanChangeDownloadTargetFolderAnytimeInSettings".Translate(),
                                    AppGlobalSettings.IsHeicStudioApp || AppGlobalSettings.IsAacStudioApp || AppGlobalSettings.IsImageConversionStudioApp ? "HeicStudio_DoYouWantToSetupDownloadTargetFolder".Translate() : "WM_DoYouWantToSetupDownloadTargetFolder".Translate(),
                                    new WinUI3Helper.DialogButtonAction("CM_PickRecordingFolder".Translate(), async () =>
                                    {
                                        await PickFolderAsync();
                                    }));
                            });
                        }
                    }
                }
                else
                {
                    await RemoveSaveLocationAsync();
                }
            }
            catch (FileNotFoundException)
            {
                await RemoveSaveLocationAsync();
            }
        });
    }

    private async Task RemoveSaveLocationAsync()
    {
        var savedFolder = await GlobalApp.GetFutureAccessListFolderAsync("UseSaveLocation");
        if (savedFolder.IsNotEmptyItems())
        {
            GlobalApp.RemoveFutureAccessList("UseSaveLocation");
            DispatcherQueue.TryEnqueue(() =>
            {
                SaveLocationText.Text = string.Empty;
                if (AppGlobalSettings.UseSaveLocation)
                    AppGlobalSettings.UseSaveLocation = false;
            });
        }
    }

    private async Task PickFolderAsync()
    {
        var folderPicker = new FolderPicker
        {
            SuggestedStartLocation = PickerLocationId.Downloads,
            FileTypeFilter = { "*" },
            CommitButtonText = "UseAsDownloadLocation".Translate(),
        };

        GlobalApp.Initialize(folderPicker);

        StorageFolder result = await folderPicker.PickSingleFolderAsync();
        if (result != null)
        {
            GlobalApp.AddUpdateFutureAccessList("UseSaveLocation", result);
            AppGlobalSettings.UseSaveLocation = true; // a folder picked is used (as the chat status bar does), else it would be removed again
            UpdateSaveLocation(AppGlobalSettings.UseSaveLocation);
        }
        else
        {
            var folderPath = await GlobalApp.GetFutureAccessListFolderAsync("UseSaveLocation");
            if (folderPath.IsEmptyItems())
            {
                if (AppGlobalSettings.IsTTSApp || AppGlobalSettings.IsFasterSpeechStudioApp) return;
                await PickFolderAsync();
            }
        }
    }

    private SimpleCommand RevealExplorerCommand;
    private SimpleCommand ChangeSaveFolderCommand;
}
