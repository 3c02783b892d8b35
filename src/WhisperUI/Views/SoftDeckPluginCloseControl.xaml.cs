using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

using Newtonsoft.Json.Linq;

using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;

namespace WhisperUI
{
    /// <summary>
    /// Deck item that closes the running instances of a chosen program.
    /// </summary>
    [DisplayName("Close")]
    [SoftDeckCategory("System")]
    public sealed partial class SoftDeckPluginCloseControl : UserControl, ISoftDeckPluginItemExecuter, ISoftDeckPluginItemSaver, ISoftDeckPluginItem, INotifyPropertyChanged, ISoftDeckPluginItemLoader
    {
        public SimpleCommand PickFileCommand;

        private bool supressChanges = false;
        public SoftDeckPluginCloseControl()
        {
            InitializeComponent();

            PickFileCommand = new SimpleCommand(async (storageFile) => {
              
                if (storageFile is not Windows.Storage.StorageFile file)
                {
                    var openPicker = new Windows.Storage.Pickers.FileOpenPicker();
                    openPicker.ViewMode = Windows.Storage.Pickers.PickerViewMode.Thumbnail;
                    openPicker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary;
                    openPicker.FileTypeFilter.Add("*");
                    GlobalApp.Initialize(openPicker);
                    file = await openPicker.PickSingleFileAsync();
                }

                if (file != null && GlobalApp.IsAvailable(file))
                {
                    supressChanges = true;
                    this.Title = file.DisplayName;
                    this.Link = file.Path;
                    supressChanges = false;
                    PropertyChanged?.Invoke(this, new(nameof(Link)));
                }


            });

            RegisterPropertyChangedCallback(TitleProperty, (a, b) =>
            {
                if (supressChanges)
                {
                    return;
                }

                PropertyChanged?.Invoke(this, new(nameof(Title)));
            });

            RegisterPropertyChangedCallback(LinkProperty, (a, b) =>
            {
                if (supressChanges)
                {
                    return;
                }

                PropertyChanged?.Invoke(this, new(nameof(Link)));
            });

            RegisterPropertyChangedCallback(ForceQuitProperty, (a, b) =>
            {
                if (supressChanges)
                {
                    return;
                }

                PropertyChanged?.Invoke(this, new(nameof(ForceQuit)));
            });


        }

        /// <summary>
        /// Gets or sets the id for the Shortcuts / Button
        /// </summary>
        public string? Id { get; set; } = null;

        /// <summary>
        /// Gets or sets the title for the Shortcuts / Button
        /// </summary>
        public string? Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the source object (content) for the button.
        /// </summary>
        public object? Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public string? Link
        {
            get { return (string)GetValue(LinkProperty); }
            set { SetValue(LinkProperty, value); }
        }

        public bool ForceQuit
        {
            get { return (bool)GetValue(ForceQuitProperty); }
            set { SetValue(ForceQuitProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title),
            typeof(string),
            typeof(SoftDeckPluginCloseControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source),
            typeof(object),
            typeof(SoftDeckPluginCloseControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty LinkProperty = DependencyProperty.Register(
            nameof(Link),
            typeof(string),
            typeof(SoftDeckPluginCloseControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ForceQuitProperty = DependencyProperty.Register(
            nameof(ForceQuit),
            typeof(bool),
            typeof(SoftDeckPluginCloseControl),
            new PropertyMetadata(false));

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The handler that is invoked when the button was pressed/clicked.
        /// </summary>
        public async Task ExecuteAsync()
        {

            if (Link.IsNotEmptyItems())
            {
                KillProcessByPath(Link, ForceQuit);
               

            }
        }

        private static void KillProcessByPath(string exePath, bool force)
        {
            try
            {
                var allProcesses = Process.GetProcesses();
                foreach (var process in allProcesses)
                {
                    try
                    {
                        // Check if the process main module is the specified executable.
                        if (string.Equals(process.MainModule.FileName, exePath, StringComparison.OrdinalIgnoreCase))
                        {
                            if (force)
                            {
                                process.Kill(entireProcessTree: true);
                            }
                            else
                            {
                                process.CloseMainWindow();
                            }
                            Console.WriteLine($"Process {process.ProcessName} with ID {process.Id} has been killed.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Access denied or the process has already exited
                        Console.WriteLine($"Unable to access process {process.ProcessName}. Reason: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
            }
        }

        public async Task<string?> SaveAsync(SoftDeckLocation location, SoftDeckPluginItem plugin)
        {
            return new
            {
                Id,
                Title,
                Link,
                ForceQuit,
                Location = location,
                Plugin = plugin

            }.ToJSONString(true, true);
        }

     
        private JObject _payload;

        public async Task LoadAsync(JObject json, SoftDeckPluginItemHandler handler)
        {
            if (json is not null)
            {
                _payload = json;
                var link = json.GetStringValue(nameof(Link));
                var title = json.GetStringValue(nameof(Title));
                var id = json.GetStringValue(nameof(Id));

                Title = title;
                handler.SetupTextCallback?.Invoke(title);

                Link = link;
                ForceQuit = json.GetValue(nameof(ForceQuit))?.ToObject<bool>() ?? false;
                Id = id;
            }
        }

        public JObject? GetPayload()
        {
            return _payload;
        }

    }
}
