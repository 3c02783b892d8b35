using dalnefen.Toolkit14;
using MonoTorrent.Client;
using MonoTorrent.Client.Tracker;
using System.Text;
using WhisperUI;

namespace TPlayer.Apps.Downloader;

public class DLItem : ViewModelBase, IDLItem
{
    private readonly TorrentManager torrentManager;

    public DLItem(TorrentManager torrentManager)
    {
        this.torrentManager = torrentManager;
        this.torrentManager.TorrentStateChanged += TorrentManager_TorrentStateChanged;
    }

    private void TorrentManager_TorrentStateChanged(object? sender, TorrentStateChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(OverviewStatus));
    }

    public double Progress => torrentManager.Progress;

    public double Size => torrentManager.Files?.Where(c => c.Priority != MonoTorrent.Priority.DoNotDownload)?.Sum(c => c.Length) ?? 0;
    public int Count => torrentManager.Files?.Where(c => c.Priority != MonoTorrent.Priority.DoNotDownload)?.Count() ?? 0;
    public IDLItemFile[] Files => torrentManager.Files?.Select(c => new DLItemFile(c)).ToArray();
    public string Bits {
        get
        {
            if (torrentManager.Bitfield.IsNotEmptyItems())
            {
                var builder = new StringBuilder();
                foreach (var item in torrentManager.Bitfield)
                {
                    builder.Append(item ? "1" : "0");
                }
                return builder.ToString();
            }
            return default;
        }
    }
    public string InfoHash => torrentManager.InfoHash != default ? torrentManager.InfoHash?.ToHex() : default;
    public string Trackers => torrentManager.TrackerManager?.Tiers?.Where(c => c.Trackers.IsNotEmptyItems())?.SelectMany(c => c.Trackers?.Select(d => d.Uri))?.Let(c => c.IsNotEmptyItems() ? string.Join(Environment.NewLine, c) : default);
    public string State => torrentManager.State.ToString();
    public (double DownloadSpeed, double UploadSpeed) Speed => torrentManager?.Monitor?.Let(c => (c.DownloadSpeed, (double)c.UploadSpeed)) ?? (0d, 0d);
    public (string SavePath, string MetadataPath, string ContainingDirectory) Paths => (torrentManager.SavePath, torrentManager.MetadataPath, torrentManager.ContainingDirectory);
    public (double DownloadData, double UploadData) CurrentTransferSize => torrentManager?.Monitor?.Let(c => (c.DataBytesDownloaded, (double)c.DataBytesUploaded)) ?? (0d, 0d);
    public (double Seeds, double Leechs) Peers => torrentManager?.Peers?.Let(c => (c.Seeds, (double)c.Leechs)) ?? (0d, 0d);
    public string Name => torrentManager.ToString();

    public string OverviewStatus
    {
        get
        {
            var status = $"D {DLItemExtension.PerSec(Speed.DownloadSpeed)}, U {DLItemExtension.PerSec(Speed.UploadSpeed)}";

            return $"{Name} - {status}";
        }
    }

    public async Task PauseAsync()
    {
        await torrentManager.PauseAsync();
    }

    public async Task StopAsync()
    {
        await torrentManager.StopAsync();
    }

    public async Task StartAsync()
    {
        await torrentManager.StartAsync();
    }
}
