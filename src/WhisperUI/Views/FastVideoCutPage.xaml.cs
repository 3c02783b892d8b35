using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;
using Windows.Media.Playback;

namespace WhisperUI
{
    public sealed partial class FastVideoCutPage : Page
    {
        public FastVideoCutPageViewModel VM =
            IOC.Container.GetInstance<FastVideoCutPageViewModel>();

        private readonly Microsoft.UI.Xaml.DispatcherTimer _posTimer =
            new Microsoft.UI.Xaml.DispatcherTimer();

        public FastVideoCutPage()
        {
            this.InitializeComponent();

            VM.VideoSourceChanged += path =>
            {
                try
                {
                    PreviewPlayer.Source = Windows.Media.Core.MediaSource.CreateFromUri(
                        new System.Uri(path));
                }
                catch { }
            };

            VM.SeekRequested += ms =>
            {
                try
                {
                    if (PreviewPlayer.MediaPlayer?.PlaybackSession != null)
                        PreviewPlayer.MediaPlayer.PlaybackSession.Position =
                            System.TimeSpan.FromMilliseconds(ms);
                }
                catch { }
            };

            _posTimer.Interval = System.TimeSpan.FromMilliseconds(250);
            _posTimer.Tick += (s, e) =>
            {
                try
                {
                    var session = PreviewPlayer.MediaPlayer?.PlaybackSession;
                    if (session != null)
                        VM.CurrentPreviewMs = session.Position.TotalMilliseconds;
                }
                catch { }
            };
            _posTimer.Start();

            // The placeholder asks for a dropped video file.
            AllowDrop = true;
            DragOver += (s, e) => e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Link;
            Drop += async (s, e) =>
            {
                if (!e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems)) return;
                var file = (await e.DataView.GetStorageItemsAsync()).OfType<Windows.Storage.StorageFile>().FirstOrDefault();
                if (file != null && VM.IsNotRunning) await VM.LoadFileAsync(file.Path);
            };
        }
    }
}
