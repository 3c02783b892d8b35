using System.Text.Json;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace WhisperUI;



public class TranscribePageViewModel : dalnefen.Toolkit14.ViewModelBase
{
    public INavigation Navigation { get; }
    public SimpleCommand PickFileCommand;
    public SimpleCommand EditorCommand;
    public SimpleCommand RecodingCommand;
    public SimpleCommand DictationPageCommand;
    public SimpleCommand ModelsCommand;

    private object _item;
    private readonly dalnefen.Toolkit14.ICustomEvent customEvent;

    public TranscribePageViewModel(INavigation navigation, dalnefen.Toolkit14.ICustomEvent customEvent)
    {
        Navigation = navigation;
        this.customEvent = customEvent;
        UseLocalDispather = true;
        InitCommands();
    }

    void InitCommands()
    {
        ModelsCommand = new(async _ =>
        {
            try
            {
                IsBusy = true;
                Navigation.Navigate(typeof(ModelsPage));
            }
            finally
            {
                IsBusy = false;
            }
        });

        DictationPageCommand = new(async _ =>
        {
            try
            {
                IsBusy = true;
                Navigation.Navigate(typeof(DictationPage));
            }
            finally
            {
                IsBusy = false;
            }
        });

        RecodingCommand = new(async _ =>
        {
            try
            {
                IsBusy = true;

                if (AppGlobalSettings.IsSkiaMacOSApp == true)
                {
                    Navigation.Navigate(typeof(DictationPage));
                    return;
                }
                else
                {
                    Navigation.Navigate(typeof(LiveHomePage));

                }
            }
            finally
            {
                IsBusy = false;
            }
        });

        EditorCommand = new(async _ =>
        {
            try
            {
                IsBusy = true;
                Navigation.Navigate(typeof(EditorPage));
            }
            finally
            {
                IsBusy = false;
            }
        });
        PickFileCommand = new(async storageFile =>
        {
            StorageFile file = storageFile as StorageFile;

            if (file == null)
            {
                FileOpenPicker picker = new()
                {
                    ViewMode = PickerViewMode.List,
                    SuggestedStartLocation = PickerLocationId.ComputerFolder,
                    FileTypeFilter = { "*" }
                };
                GlobalApp.Initialize(picker);

                file = await picker.PickSingleFileAsync();
            }
            if (file != null)
            {

                try
                {
                    IsBusy = true;
                    using var _op = customEvent.StartOp("PickFileCommand_TranscribeTheFileAsync");

                    string result = await CLIToolBox.TranscribeTheFileAsync(file:file);
                
                    if (result.IsNotEmptyItems())
                    {
                        Navigation.Navigate(typeof(EditorPage), new TranscribeResult { JSON = result, DisplayName = file.DisplayName });
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            }
        });
    }


    public object SelectedItem
    {
        get => _item;
        set => Set(ref _item, value);
    }
 

    public override async Task LoadAsync()
    {
        using (MakeBusy())
        {
            using (customEvent.StartOp("TranscribePageViewModel_LoadAsync"))
            {
                DebugTcpServer.StartGlobal();

                DebugTcpServer.OnMessageReceived += (msg) =>
                {
                    _ = Task.Run(async () =>
                    {                     
                        try
                        {

                            SxDebugLog.Log("TCP", "Whisper request: " + msg);
                            string result = await CLIToolBox.TranscribeTheFileAsync(usethispath: msg.Trim());
                            
                            DebugTcpServer.Instance?.BroadcastEvent($"{{\"type\":\"done\",\"result\":{result ?? "null"}}}");
                        }
                        catch (Exception ex)
                        {
                            DebugTcpServer.Instance?.BroadcastEvent($"{{\"type\":\"error\",\"content\":{JsonSerializer.Serialize(ex.Message)}}}");
                        }
                    });
                };

                SxDebugLog.Log("Whisper", "Subscribed to global TCP debug server");
            }
        }
    }
}
