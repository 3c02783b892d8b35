using System;
using System.IO;
using System.Threading.Tasks;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml.Data;
using Windows.Storage.Streams;

namespace WhisperUI;

public class NewProjectControlViewModel : ViewModelBase
{
    public static NewProjectControlViewModel Instance;
    public SimpleCommand PickLocalFileCommand;

    public INavigation Navigation { get; }

    public IWindowAccessor WindowAccessor { get; }
    public string SuggestFile { get; set; }

    public NewProjectControlViewModel(INavigation navigation, ICustomEvent customEvent, IWindowAccessor windowAccessor)
    {
        Instance = this;

        Navigation = navigation;
        this.customEvent = customEvent;
        this.WindowAccessor = windowAccessor;
        UseLocalDispather = true;
        InitCommands();
    }

    private void InitCommands()
    {
        PickLocalFileCommand = new SimpleCommand(async (obj) =>
        {
            using var _ = customEvent.StartOp("NewProjectControlViewModel_PickLocalFileCommand");
            try
            {
                IsBusy = true;
                Windows.Storage.Pickers.FolderPicker folderPicker = new Windows.Storage.Pickers.FolderPicker();
                folderPicker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.Desktop;
                folderPicker.FileTypeFilter.Add("*");
                GlobalApp.Initialize(folderPicker);
                var folder = await folderPicker.PickSingleFolderAsync();
                if (folder is not null)
                {
                    SelectedItem = folder.Path;
                }
            }
            finally
            {
                IsBusy = false;
            }
        });
    }

    private readonly ICustomEvent customEvent;
    private string _item;

    public string SelectedItem
    {
        get => _item;
        set => Set(ref _item, value);
    }


    private string myVar;
    private string _projectName;
    public string ProjectName
    {
        get { return _projectName; }
        set { Set(ref _projectName, value); }
    }
    private bool _isResponding;

    public bool IsResponding
    {
        get { return _isResponding; }
        set { Set(ref _isResponding, value); }
    }

    private Action _cancelResponseCallback;
    private bool _isReady;

    public bool IsReady
    {
        get { return _isReady; }
        set { Set(ref _isReady, value); }
    }


    public override async Task LoadAsync()
    {
        using var _ = this.MakeBusy();
        using var __ = customEvent.StartOp("NewProjectControlViewModel_LoadAsync");
    }
}
