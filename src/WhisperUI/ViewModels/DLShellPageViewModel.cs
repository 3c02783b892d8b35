using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Windows.AppLifecycle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;

namespace WhisperUI;

[Singleton]
public class DLShellPageViewModel : ViewModelBase
{
    #region 构造函数
     
    readonly IPlatformFeature _platformFeature;
    readonly ISPIMDbService sPIMDbService;
    readonly IMemCacheIDGroup memCacheIDGroup;
    readonly IUserNotificationCenter userNotificationCenter;
    readonly IDeviceTunnel _deviceTunnel;
    readonly IUserManagement userManagement;
    readonly IAppSettings appSettings;
    readonly IHttpStartServer httpStartServer;
    readonly ICustomEvent customEvent;
    public INavigation Navigation { get; } 
    public Action<UIElement> AddNewCallback
    {
        get;
        set;
    }

    public Grid AddNewGrid
    {
        get; set;
    }

    public IDownloadManager DownloadManager { get; }

    public ObservableCollection<dalnefen.Toolkit14.MenuItem> MenuItems = new();
    public Dictionary<string, Frame> Frames = new();

    public DLShellPageViewModel(INavigation navigation,             
        IHttpStartServer httpStartServer,
        ICustomEvent customEvent,
        IDownloadManager downloadManager)
    {
        UseLocalDispather = true;

        InitCommands();
        Navigation = navigation;
        this.httpStartServer = httpStartServer;
        this.customEvent = customEvent;
        this.DownloadManager = downloadManager;
    }

    public SimpleCommand ProfileCommand;
    public SimpleCommand SignCommand;

    void InitCommands()
    {
        ProfileCommand = new SimpleCommand(async (_) =>
        {
        });

        SignCommand = new SimpleCommand(async (_) =>
        {
        });
    }

    object? _item;
    public object? SelectedItem
    {
        get => _item;
        set => Set(ref _item, value);
    }

    ObservableCollection<ActionItem>? _actionMenus;
    public ObservableCollection<ActionItem>? ActionMenus
    {
        get => _actionMenus;
        set => Set(ref _actionMenus, value);
    }

    Frame? _frame;
    public Frame? Frame
    {
        get => _frame;
        set => Set(ref _frame, value);
    }

    public override async Task LoadAsync()
    {
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("ShellPageViewModel_LoadAsync");

        await httpStartServer.StartServerAsync();

        var isApp = AppGlobalSettings.IsYtDlpApp || AppGlobalSettings.IsYtDlpMusicApp || AppGlobalSettings.IsAudioGrabberProApp;

        if (isApp == true)
        {
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_Code_Downloading"),
                Key = Extension.Translate("SCORPIOX_Code_Downloading"),
                PageType = typeof(TPlayer.Views.YtDlpPage),
            }
                );
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_UIElement_Settings"),
                Key = Extension.Translate("SCORPIOX_UIElement_Settings"),
                PageType = typeof(DLSettingsPage),
            }
                );
        }
        else
            if (AppGlobalSettings.IsYouTubeNextApp == true)
        {
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_Code_Explore"),
                Key = Extension.Translate("SCORPIOX_Code_Explore"),
                PageType = typeof(WhisperUI.Apps.Downloader.YoutubePage),
            }
                );
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_UIElement_Settings"),
                Key = Extension.Translate("SCORPIOX_UIElement_Settings"),
                PageType = typeof(DLSettingsPage),
            }
                );
        }
        else
            if (AppGlobalSettings.IsSubtitleDownloaderApp == true)
        {
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SDownloader_SearchDownload"),
                Key = Extension.Translate("SDownloader_SearchDownload"),
                PageType = typeof(TPlayer.Views.SubhubPage),
            }
                );
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_UIElement_Settings"),
                Key = Extension.Translate("SCORPIOX_UIElement_Settings"),
                PageType = typeof(DLSettingsPage),
            }
                );
        }
        else if (AppGlobalSettings.IsPodcastDLApp == true)
        {
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_Code_Explore"),
                Key = Extension.Translate("SCORPIOX_Code_Explore"),
                PageType = typeof(TPlayer.Views.PodcastExplorePage),
            }
               );
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_Code_Downloading"),
                Key = Extension.Translate("SCORPIOX_Code_Downloading"),
                PageType = typeof(TPlayer.Views.YtDlpPage),
            }
                );
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_UIElement_Settings"),
                Key = Extension.Translate("SCORPIOX_UIElement_Settings"),
                PageType = typeof(DLSettingsPage),
            }
                );
        }
        else if (AppGlobalSettings.IsFRPCUIApp == true)
        {
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_Code_Explore"),
                Key = Extension.Translate("SCORPIOX_Code_Explore"),
                PageType = typeof(TPlayer.Views.FRPUIPage),
            }
              );
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_UIElement_Settings"),
                Key = Extension.Translate("SCORPIOX_UIElement_Settings"),
                PageType = typeof(DLSettingsPage),
            }
                );
        }
        else if (AppGlobalSettings.IsTorrentApp == true)
        {
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_Code_Downloading"),
                Key = Extension.Translate("SCORPIOX_Code_Downloading"),
                PageType = typeof(TPlayer.Views.DLHomePage),
            }
                );
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_Code_Manage"),
                Key = Extension.Translate("SCORPIOX_Code_Manage"),
                PageType = typeof(TPlayer.Views.DLItemsPage),
                Parameter = "0",
            }
                );
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_UIElement_Settings"),
                Key = Extension.Translate("SCORPIOX_UIElement_Settings"),
                PageType = typeof(DLSettingsPage),
            }
                );
        }
        else
        {
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_Code_Downloading"),
                Key = Extension.Translate("SCORPIOX_Code_Downloading"),
                PageType = typeof(Aria2NgPage),
                Parameter = "#!/downloading",
            }
               );
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_Code_Waiting"),
                Key = Extension.Translate("SCORPIOX_Code_Waiting"),
                PageType = typeof(Aria2NgPage),
                Parameter = "#!/waiting",
            }
                );
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_Code_Stopped"),
                Key = Extension.Translate("SCORPIOX_Code_Stopped"),
                PageType = typeof(Aria2NgPage),
                Parameter = "#!/stopped",
            }
                );
            MenuItems.Add(new MenuItem
            {
                ID = Guid.NewGuid().ToString(),
                Title = Extension.Translate("SCORPIOX_UIElement_Settings"),
                Key = Extension.Translate("SCORPIOX_UIElement_Settings"),
                Parameter = null,
                PageType = typeof(DLSettingsPage),
            }
                );
        }

        SelectedItem = MenuItems.FirstOrDefault();

        if (Frames.Count == 0)
        {
            foreach (var item in MenuItems)
            {
                // 构建一个新的框架 方便一次性保存会返回的内容 和获取状态显示用
                Frame frame = new Frame();

                frame.Navigated += (a, b) =>
                {
                    RaisePropertyChanged(nameof(CanGoBack));
                };

                Frames.Add(item.Title, frame);
            }
        }

        Frame = Frames[MenuItems.FirstOrDefault().Title];

        Navigation.AppFrame = Frame;
    }

    public event EventHandler? MenuSelected;

    public bool CanGoBack
    {
        get
        {
            if (Frame != null && Frame.CanGoBack)
                return true;

            return false;
        }
    }

    public void BackRequested(object sender, object args)
    {
        if (!Navigation.TryGoBack())
        {
            if (Microsoft.UI.Xaml.Window.Current?.Content is Frame rootFrame && rootFrame.CanGoBack)
                rootFrame.GoBack();
        }
    }
    #endregion
}
