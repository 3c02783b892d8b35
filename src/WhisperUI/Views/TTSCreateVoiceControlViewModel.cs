using dalnefen.Toolkit14;
using CLIWrap.Common.WhisperNet.Whisper.net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Windows.ApplicationModel.Activation;
using Windows.Media.AppBroadcasting;
using Windows.Media.Core;
using Windows.Storage.Pickers;

namespace WhisperUI
{
    public class TTSCreateVoiceControlViewModel : ViewModelBase
    {
        public static TTSCreateVoiceControlViewModel Instance;

        public INavigation Navigation { get; }
        public IWindowAccessor WindowAccessor { get; }

        public IMediaPlayerInstance MediaPlayerInstance { get; }
        public SimpleCommand PickLocalFileCommand;
        public string StartTime { get; set; } = "00:00:00";
        public string EndTime { get; set; } = "00:00:20";
        public Func<string> GetTextCallback;
        public Action<string> SetTextCallback;
        string myVar;
        public Func<Microsoft.UI.Xaml.XamlRoot> GetXamlRootCallback;
        readonly ICustomEvent customEvent;
        public TTSCreateVoiceControlViewModel(INavigation navigation, ICustomEvent customEvent, IWindowAccessor windowAccessor, IMediaPlayerInstance mediaPlayerInstance)
        {
            Instance = this;
            this.Navigation = navigation;
            this.customEvent = customEvent;
            this.WindowAccessor = windowAccessor;
            this.MediaPlayerInstance = mediaPlayerInstance;
            UseLocalDispather = true;
            InitCommands();
        }
        public string SuggestFile { get; set; }

        async Task PickFileToUseAsync()
        {

            var picker = new FileOpenPicker
            {
                ViewMode = PickerViewMode.List,
                SuggestedStartLocation = PickerLocationId.VideosLibrary
            };

            picker.FileTypeFilter.Add("*");
            GlobalApp.Initialize(picker);
            var file = await picker.PickSingleFileAsync();
            if (file != null)
            {
                SelectedItem = file.Path;
            }
        }

        private string _item;
        private bool _isResponding;
        private bool _isReady;

        void InitCommands()
        {
            PickLocalFileCommand = new SimpleCommand(async (_) =>
             {
                 using var __ = this.customEvent.StartOp(nameof(TTSCreateVoiceControlViewModel) + "_" + nameof(PickLocalFileCommand));
                 try
                 {
                     IsBusy = true;
                     await PickFileToUseAsync();
                 }
                 finally
                 {
                     IsBusy = false;
                 }

             });
        }


        public string SelectedItem
        {
            get { return _item; }
            set
            {
                Set(nameof(SelectedItem), ref _item, value);
            }
        }



        public bool IsResponding
        {
            get { return _isResponding; }
            set { Set(nameof(IsResponding), ref _isResponding, value); }
        }


        public bool IsReady
        {
            get { return _isReady; }
            set { Set(nameof(IsReady), ref _isReady, value); }
        }

        public string VoiceName { get; set; }

        public override async Task LoadAsync()
        {
            using var busy = MakeBusy();
            using var _ = this.customEvent.StartOp(nameof(TTSCreateVoiceControlViewModel) + "_" + nameof(LoadAsync));
        }

        public async Task TryCreateVoiceAsync()
        {
            if (VoiceName.IsNotEmptyItems() && SelectedItem.IsNotEmptyItems() && StartTime.IsNotEmptyItems() && EndTime.IsNotEmptyItems())
            {
                try
                {
                    using var _ = this.customEvent.StartOp(nameof(TTSCreateVoiceControlViewModel) + "_" + nameof(TryCreateVoiceAsync));
                    Guid.NewGuid().ToString();
                    Voice voice = new Voice(SelectedItem,
                        NativeResource.FFmpegExecutable,
                        StartTime,
                        EndTime,
                        false);
                    string pcmFile = await CLIToolBox.ConverToPCMAsync(
                        videopath: voice.path,
                        destPath: "wav".GetTmpFileWithExtension(),
                        start: voice.start,
                        end: voice.end,
                        null);
                    if (pcmFile.IsNotEmptyItems())
                        File.Move(pcmFile, Path.Combine(FileSystemService.TTSProjectsFolderVoiceClone, Apps.Downloader.SubhubPageItemViewModel.GetValidFileName(VoiceName) + ".wav"));
                                       

                }
                catch (Exception e)
                {
                    this.customEvent.TrackError(e);
                }
                finally
                {
                    IOC.RunAtUI(() =>
                    {
                        IsResponding = false;
                    });
                }
            }
        }
    }



}
