using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.ViewManagement;
using Dispatcher = Microsoft.UI.Dispatching.DispatcherQueue;
using StorageFile = Windows.Storage.StorageFile;

namespace WhisperUI
{
    [SoftDeckCategory("System")]
    [DisplayName("Open")]
    public sealed partial class SoftDeckPluginOpenControl : UserControl, ISoftDeckPluginItem, ISoftDeckPluginItemLoader, ISoftDeckPluginItemExecuter, ISoftDeckPluginItemSaver, INotifyPropertyChanged
    {
        public SimpleCommand PickFileCommand;
        public SimpleCommand PickFolderCommand;
        public string Id { get; set; }
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SoftDeckPluginOpenControl), new PropertyMetadata(null));

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title {
            get {
                return (string)GetValue(TitleProperty);
            }
            set {
                SetValue(TitleProperty, value);
            }
        }
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(object), typeof(SoftDeckPluginOpenControl), new PropertyMetadata(null));

        public object  Source {
            get {
                return GetValue(SourceProperty);
            }
            set {
                SetValue(SourceProperty, value);
            }
        }
        public static readonly DependencyProperty LinkProperty = DependencyProperty.Register("Link", typeof(string), typeof(SoftDeckPluginOpenControl), new PropertyMetadata(null));

        public string Link {
            get {
                return (string)GetValue(LinkProperty);
            }
            set {
                SetValue(LinkProperty, value);
            }
        }
        private bool supressChanges = false;

        public SoftDeckPluginOpenControl()
        {
            this.InitializeComponent();
            PickFileCommand = new SimpleCommand(async delegate (object storageFile)
            {
                async Task<StorageFile> PickFileAsync()
                {
                    var picker = new Windows.Storage.Pickers.FileOpenPicker
                    {
                        ViewMode = Windows.Storage.Pickers.PickerViewMode.Thumbnail,
                        SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.PicturesLibrary
                    };
                    picker.FileTypeFilter.Add("*");
                    GlobalApp.Initialize(picker);
                    return await picker.PickSingleFileAsync();
                }
                var file = storageFile as StorageFile;
                if (file == null) file = await PickFileAsync();
                if (file != null && GlobalApp.IsAvailable(file))
                {
                    supressChanges = true;
                    Title = file.DisplayName;
                    Link = file.Path;
                    supressChanges = false;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Link"));
                }
            });

            PickFolderCommand = new SimpleCommand(async delegate (object p)
            {
                Windows.Storage.Pickers.FolderPicker picker = new Windows.Storage.Pickers.FolderPicker();
                picker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.VideosLibrary;
                picker.FileTypeFilter.Add("*");
                picker.CommitButtonText = "UseAsSharingLocation".Translate();
                GlobalApp.Initialize(picker);
                StorageFolder folder = await picker.PickSingleFolderAsync();
                if (folder != null)
                {
                    supressChanges = true;
                    Title = folder.DisplayName;
                    Link = folder.Path;
                    supressChanges = false;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Link"));
                }
            });
            RegisterPropertyChangedCallback(TitleProperty, (a, b) =>
            {
                if (supressChanges) return;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Title"));
            });
            RegisterPropertyChangedCallback(LinkProperty, (a, b) =>
            {
                if (supressChanges) return;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Link"));
            });
        }

        public async Task ExecuteAsync()
        {
            if (Link.IsNotEmptyItems())
            {
                await GlobalApp.OpenFileAsync(Link);
            }
        }



        public async Task<string> SaveAsync(SoftDeckLocation location, SoftDeckPluginItem plugin)
        {
            return (new { Id, Title, Link, location, plugin }).ToJSONString(true, true);
        }

        public async Task LoadAsync(JObject json, SoftDeckPluginItemHandler handler)
        {
            if(json != null)
            {
                _payload = json;
                string link = json.GetStringValue("Link");
                string title = json.GetStringValue("Title");
                string id = json.GetStringValue("Id");
                this.Title = title;
                handler.SetupTextCallback?.Invoke(title);
                this.Link = link;
                this.Id = id;
            }
        }
        private JObject _payload;

        public JObject GetPayload()
        {
            return _payload;
        }
    }
}
