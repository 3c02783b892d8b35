using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using WhisperUI;
using System;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using WhisperUI;


namespace WhisperUI;

public sealed partial class MultiplePickerControl
{
    public MultiplePickerControlViewModel VM = IOC.Container.GetInstance<MultiplePickerControlViewModel>();

    public MultiplePickerControl()
    {
        InitializeComponent();
        Loaded += MultiplePickerControl_Loaded;
        VM.GetXamlRootCallback = () => XamlRoot;
    }

    private async void MultiplePickerControl_Loaded(object sender, RoutedEventArgs e)
    {
    }
}

public class MultiplePickerControlViewModel : ViewModelBase
{
    #region UI

    public SimpleCommand ToggleCommand;
    public SimpleCommand PickMultipleCommand;
    public Func<Microsoft.UI.Xaml.XamlRoot> GetXamlRootCallback;

    public MultiplePickerControlViewModel(INavigation navigation,
        ICustomEvent customEvent, IHttpStartServer httpStartServer)
    {
        Navigation = navigation;
        this.customEvent = customEvent;
        this.httpStartServer = httpStartServer;
        UseLocalDispather = true;

        InitCommands();
    }


    private void InitCommands()
    {
        PickMultipleCommand = new SimpleCommand(async _ =>
        {
            using var _op = customEvent.StartOp("MultiplePickerControl_PickMultipleCommand");

            using (MakeBusy())
            {
                // Open a file picker
                var openPicker = new Windows.Storage.Pickers.FileOpenPicker();
                openPicker.ViewMode = Windows.Storage.Pickers.PickerViewMode.Thumbnail;
                openPicker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.Desktop;
                openPicker.FileTypeFilter.Add("*");
                GlobalApp.Initialize(openPicker);
                var files = await openPicker.PickMultipleFilesAsync();
                if (files.IsNotEmptyItems())
                {
                    PickedFiles = files.Select(c => c.Path).ToArray();
                }
                else
                {
                    PickedFiles = [];
                }
                PickedFilesStatic = PickedFiles;
                RaisePropertyChanged(nameof(PickedFiles));
                RaisePropertyChanged(nameof(AppHost));
            }
        });
        ToggleCommand = new SimpleCommand(async _ =>
        {
            using var _op = customEvent.StartOp("MultiplePickerControl_ToggleCommand");
        });
    }

    public string ToggleInstallLabel { get; set; }

    private WhisperModelViewModel _item;

    public WhisperModelViewModel SelectedItem
    {
        get => _item;
        set
        {
            Set(nameof(SelectedItem), ref _item, value);
        }
    }

    private ObservableCollection<string> _texts = new ObservableCollection<string>();
    public INavigation Navigation { get; }
    private readonly dalnefen.Toolkit14.ICustomEvent customEvent;
    private readonly IHttpStartServer httpStartServer;

    public ObservableCollection<string> Texts
    {
        get => _texts;
        set
        {
            Set(nameof(Texts), ref _texts, value);
        }
    }
    public bool Installed { get; set; }
    #endregion
    #region Functions

    public string[] PickedFiles { get; set; }

    public static string[] PickedFilesStatic { get; set; }

    public string AppHost => $"{PickedFiles?.Length ?? 0} {Extension.Translate("PDFConverters_Files")}";

    public override async Task LoadAsync()
    {
        using (MakeBusy())
        {
            using var op = customEvent.StartOp("MultiplePickerControl_LoadAsync");
            PickedFilesStatic = null;
        }
    }
    #endregion
}
