using dalnefen.Toolkit14;

using System;
using System.Threading.Tasks;

using Microsoft.UI.Xaml;

using Windows.Storage;

namespace  WhisperUI;

public class SoftDeckPageViewModel : ViewModelBase
{
    public static SoftDeckPageViewModel Instance;
    public INavigation Navigation { get; }
    public IWindowAccessor WindowAccessor { get; }
    public IMediaPlayerInstance MediaPlayerInstance { get; }

    private readonly ICustomEvent customEvent;
    public SimpleCommand PickLocalFileCommand;
    public Func<string>? GetTextCallback;
    public Action<string>? SetTextCallback;
    string myVar;
    public Func<XamlRoot> GetXamlRootCallback;

    public SoftDeckPageViewModel(INavigation navigation, ICustomEvent customEvent, IWindowAccessor windowAccessor, IMediaPlayerInstance mediaPlayerInstance)
    {
        Instance = this;
        this.Navigation = navigation;
        this.customEvent = customEvent;
        this.WindowAccessor = windowAccessor;
        MediaPlayerInstance = mediaPlayerInstance;
        UseLocalDispather = true;

        InitCommands();
    }

    public string SuggestFile { get; set; }

    private void InitCommands()
    {
        this.PickLocalFileCommand = new SimpleCommand(async _ =>
        {
            using (customEvent.StartOp("SoftDeckPageViewModel_PickLocalFileCommand"))
            {
            }
        });
    }

    public string SelectedItem
    {
        get => _item;
        set => Set(nameof(SelectedItem), ref _item, value);
    }

    private bool _isResponding;
    public bool IsResponding
    {
        get => _isResponding;
        set => Set(nameof(IsResponding), ref _isResponding, value);
    }

    private bool _isReady;
    public bool IsReady
    {
        get => _isReady;
        set => Set(nameof(IsReady), ref _isReady, value);
    }

    int _ColumnsCount = AppGlobalSettings.ColumnsCount;
    public int ColumnsCount
    {
        get => _ColumnsCount;
        set
        {
            AppGlobalSettings.ColumnsCount = value;
            Set(nameof(ColumnsCount), ref _ColumnsCount, value);
        }
    }

    int _RowsCount = AppGlobalSettings.RowsCount;
    public int RowsCount
    {
        get => _RowsCount;
        set
        {
            AppGlobalSettings.RowsCount = value;
            Set(nameof(RowsCount), ref _RowsCount, value);
        }
    }

    int _ButtonSize = AppGlobalSettings.ButtonSize;
    public int ButtonSize
    {
        get => _ButtonSize;
        set
        {
            AppGlobalSettings.ButtonSize = value;
            Set(nameof(ButtonSize), ref _ButtonSize, value);
        }
    }

    private string _item;

    bool _deleted;
    /// <summary>Raised when a button's file was deleted: the page then lays out the grid anew.</summary>
    public bool Deleted
    {
        get => _deleted;
        set => Set(nameof(Deleted), ref _deleted, value);
    }

    public string CurrentPageIndex { get; set; }
    public string Profile { get; set; }

    public override async Task LoadAsync()
    {
        using (MakeBusy())
        {
            using (customEvent.StartOp("TTSCreateVoiceControlViewModel_LoadAsync"))
            {
            }
        }
    }

}
