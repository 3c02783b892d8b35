using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using dalnefen.Toolkit14;

namespace WhisperUI;

public class DLStatusBarControlViewModel : ViewModelBase
{

    private readonly IDownloadManager downloadManager;
    public DLStatusBarControlViewModel(IDownloadManager downloadManager)
    {
        InitCommands();
        this.downloadManager = downloadManager;
        downloadManager.MessageReceived += DownloadManager_MessageReceived;
    }

    private void DownloadManager_MessageReceived(object? sender, string e)
    {
        this.Message = e ?? string.Empty;
    }

    void InitCommands()
    {
        FloatCommand = new(async _ =>
        {
            (GlobalApp.Window as MainWindow)?.ShowHideWindowCommand?.Execute(this);
        });
        StatusCommand = new(async _ =>
        {
            var dlMgr = IOC.Container.GetInstance<DLShellPageViewModel>();
            dlMgr.Frame.Navigate(typeof(Aria2NgPage), "#!/status");
        });
    }
    public SimpleCommand StatusCommand;
    public SimpleCommand FloatCommand;
    string _ConnectionState;
    public string ConnectionState { get => _ConnectionState; set => Set(nameof(ConnectionState), ref _ConnectionState, value); }
    string _ConnectionUpload;
    public string ConnectionUpload { get => _ConnectionUpload; set => Set(nameof(ConnectionUpload), ref _ConnectionUpload, value); }
    string _ConnectionSpeaker;
    public string ConnectionSpeaker { get => _ConnectionSpeaker; set => Set(nameof(ConnectionSpeaker), ref _ConnectionSpeaker, value); }
    string _ConnectionDownload;
    public string ConnectionDownload { get => _ConnectionDownload; set => Set(nameof(ConnectionDownload), ref _ConnectionDownload, value); }

    string _Message;
    public string Message { get => _Message; set => Set(nameof(Message), ref _Message, value); }
    public IDownloadManager DownloadManager => downloadManager;
    public YtDlpPageViewModel? _currentYtDlpPageViewModel;

    public override async Task LoadAsync()
    {
        if (AppGlobalSettings.IsFasterSpeechStudioApp)
        {
            UpdateAudioLabel();
            AppGlobalSettings.PropertyChanged += (a, b) =>
            {
                UpdateAudioLabel();
            };
        }
    }

    private void UpdateAudioLabel()
    {
        if (AppGlobalSettings.TTSFastTTSItemSpeakerFilePath?.IsNotEmptyItems() == true)
        {
            ConnectionSpeaker = $"{AppGlobalSettings.TTSFastTTSItem} - {Path.GetFileNameWithoutExtension(AppGlobalSettings.TTSFastTTSItemSpeakerFilePath)}";

        }
        else
        {
            ConnectionSpeaker = AppGlobalSettings.TTSFastTTSItem;
        }
    }

    public YtDlpPageViewModel CurrentYtDlpPageViewModel => _currentYtDlpPageViewModel ?? (_currentYtDlpPageViewModel = IOC.Container.GetInstance<YtDlpPageViewModel>());

    System.Threading.Timer timer;
    public void StartListen()
    {
        if (AppGlobalSettings.IsFasterSpeechStudioApp)
        {
            return;
        }
        StopListen();
        timer = new((o) =>
        {
            _ConnectionState = $"D {DownloadManager.Speed.Item1.PerSec()}, U {DownloadManager.Speed.Item2.PerSec()}";
            _ConnectionUpload = DownloadManager.Speed.Item2.PerSec() ?? "";
            if ((AppGlobalSettings.IsYtDlpApp || AppGlobalSettings.IsYtDlpMusicApp || AppGlobalSettings.IsAudioGrabberProApp) && CurrentYtDlpPageViewModel != null)
            {
                var speed_bsp = CurrentYtDlpPageViewModel.Messages.Sum(c => c.BytesPerSeconds);
                _ConnectionDownload = speed_bsp.PerSec() ?? "";
            }
            else
            {
                _ConnectionDownload = DownloadManager.Speed.Item1.PerSec() ?? "";
            }
            RaisePropertyChanged(nameof(ConnectionState)); RaisePropertyChanged(nameof(ConnectionUpload)); RaisePropertyChanged(nameof(ConnectionDownload));
        }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
    }
    public void StopListen()
    {
        timer?.Dispose();
        timer = null;
    }
}
