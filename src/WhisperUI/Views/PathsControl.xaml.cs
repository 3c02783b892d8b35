using System.Windows.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using dalnefen.Toolkit14;
using MediaPlayerElement = Microsoft.UI.Xaml.Controls.MediaPlayerElement;
using System.Threading.Tasks;
using FileMonitor = System.IO.FileSystemWatcher;

namespace WhisperUI
{
    public sealed partial class PathsControl : Page
    {
        public PathsControlViewModel VM = IOC.Container.GetInstance<PathsControlViewModel>();

        public PathsControl()
        {
            DataContext = VM;
            InitializeComponent();
            PickFolder.Text = "Code_PathsControl_PickFolder".Translate();
            Loaded += PathsControl_Loaded;

        }
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button? btn = sender as Button;
            if(btn != null)
            {
                string? clickedValue = btn.DataContext?.ToString();
                if (clickedValue.IsNotEmptyItems())
                {
                    VM.RemovePath(clickedValue!);
                }
            }
        }

        private async void PathsControl_Loaded(object sender, RoutedEventArgs e)
        {
            await VM.LoadAsync();
        }
    }
    public class PathsControlViewModel : ViewModelBase
    {
        private readonly IHostNavigator hostNavigator;
        private readonly ISysTray sysTray;
        private readonly ISMSAppSettings appSettings;
        private readonly IMessageHub _messageHub;
        ConcurrentBag<FileMonitor> fileMonitors = new ConcurrentBag<FileMonitor>();
        public PathsControlViewModel(IHostNavigator hostNavigator, ISysTray sysTray, ISMSAppSettings appSettings,ICustomEvent customEvent
            , IMessageHub messageHub)
        {
            InitCommands();
            this.hostNavigator = hostNavigator;
            this.sysTray = sysTray;
            this.appSettings = appSettings;
            CustomEvent = customEvent;
            _messageHub = messageHub;
        }
        public SimpleCommand PickFolderCommand { get; set; } = null!;

        #region Command init...
        private void InitCommands()
        {
            PickFolderCommand = new SimpleCommand(async (p) =>
            {
                CustomEvent.TrackEvent("HTTPControlViewModel_PickFolderCommand", new Dictionary<string, string>());
                var folderPicker = new Windows.Storage.Pickers.FolderPicker
                {
                    SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.ComputerFolder,
                    FileTypeFilter = { "*" },
                    CommitButtonText = "UseAsSharingLocation".Translate()
                };
                GlobalApp.Initialize(folderPicker);
                var folder = await folderPicker.PickSingleFolderAsync();
                if (folder != null)
                {
                    var path = folder.Path;
                    CustomEvent.TrackEvent("TCPIPControlViewModel_PickFolderCommand",
                        new Dictionary<string, string>() { ["BasePath"] = path });
                    IPersistSettings.AddPath(new DirectoryInfo(path).Name, path);
                    await LoadAsync();

                }
            });
        }
        #endregion

        public void Alert(string message)
        {
        }
        public ICustomEvent CustomEvent { get; }

        public override async Task LoadAsync()
        {
            CustomEvent.TrackEvent("PathsControlViewModel_LoadAsync", new Dictionary<string, string>());
            {
                var paths = new Dictionary<string, string?>();
                var updatedCache = appSettings.HTTPPaths;

                foreach (var p in updatedCache)
                {
                    if (Directory.Exists(p.Value))
                    {
                        paths[p.Key] = p.Value;
                    }
                }
                Items = new ObservableCollection<string?>(
                    paths.Select(c => c.Value)
                );
                base.RaisePropertyChanged(nameof(Items));
            }
        }
        public ObservableCollection<string?> Items { get; set; } = null!;

        public void RemovePath(string path)
        {
            var foundItem = Items.FirstOrDefault(c => c == path);
            if (foundItem != null)
            {
                IPersistSettings.RemovePath(path);
                Items.Remove(foundItem);
            }
        }
    }
}
