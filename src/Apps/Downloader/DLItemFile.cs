using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using MonoTorrent.Client;
using WhisperUI;

namespace TPlayer.Apps.Downloader;

/// <summary>A file of a torrent (its pieces as 0/1).</summary>
public class DLItemFile(ITorrentManagerFile file) : IDLItemFile
{
    public string Name => file.Path;
    public string FullPath => file.FullPath;
    public double Size => file.Length;
    public double Progress => file.BitField.Length == 0 ? 0 : file.BitField.TrueCount * 100.0 / file.BitField.Length;
    public string Bits => string.Concat(file.BitField.Select(b => b ? '1' : '0'));
}

/// <summary>The torrent engine of the app and its downloads.</summary>
[Singleton]
public class TorrentService
{
    public ClientEngine Engine { get; } = new();

    public ObservableCollection<IDLItem> Items { get; } = new();

    /// <summary>Adds a magnet link or a .torrent file (saved to the save folder); starts it when asked.</summary>
    public async Task<IDLItem> AddAsync(string magnetOrTorrentPath, bool start)
    {
        var manager = await Engine.AddAsync(magnetOrTorrentPath, AppGlobalSettings.SaveLocationPath.IfEmptyUse(AppGlobalSettings.DefaultDownloadFolder));
        var item = new DLItem(manager);
        Items.Add(item);
        if (start) await item.StartAsync();
        return item;
    }

    public async Task RemoveAsync(IDLItem item)
    {
        var manager = Engine.Torrents.FirstOrDefault(t => t.InfoHash.ToHex() == item.InfoHash);
        if (manager != null) await Engine.RemoveAsync(manager);
        Items.Remove(item);
    }
}
