// Stand-in for the MonoTorrent package (a BitTorrent engine; not served): the members the downloader's torrent
// pages call. It reads magnet links and .torrent files (bencode: name, files, piece hashes, trackers, info hash)
// and checks the data already in the save folder piece by piece (SHA-1), which gives the bitfield and progress.
// It does not talk to trackers or peers: a torrent whose data is not on disk stays at what the check found.
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using MonoTorrent.Client.Tracker;

namespace MonoTorrent
{
    public enum Priority { DoNotDownload, Lowest, Low, Normal, High, Highest, Immediate }

    public class InfoHash(byte[] hash)
    {
        public byte[] Hash { get; } = hash;
        public string ToHex() => Convert.ToHexString(Hash);
    }

    public class BitField(int length) : IEnumerable<bool>
    {
        readonly bool[] _bits = new bool[length];
        public int Length => _bits.Length;
        public bool this[int index] { get => _bits[index]; set => _bits[index] = value; }
        public int TrueCount => _bits.Count(b => b);
        public IEnumerator<bool> GetEnumerator() => ((IEnumerable<bool>)_bits).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A bencoded value read as string (byte[]), long, List&lt;object&gt; or Dictionary&lt;string, object&gt;.</summary>
    public static class BEncode
    {
        public static object Decode(byte[] data, ref int i, out int infoStart, out int infoEnd)
        {
            infoStart = infoEnd = -1;
            return Read(data, ref i, ref infoStart, ref infoEnd, 0);
        }

        static object Read(byte[] d, ref int i, ref int infoStart, ref int infoEnd, int depth)
        {
            switch ((char)d[i])
            {
                case 'i':
                    var e = Array.IndexOf(d, (byte)'e', i);
                    var n = long.Parse(Encoding.ASCII.GetString(d, i + 1, e - i - 1));
                    i = e + 1;
                    return n;
                case 'l':
                    i++;
                    var list = new List<object>();
                    while (d[i] != 'e') list.Add(Read(d, ref i, ref infoStart, ref infoEnd, depth + 1));
                    i++;
                    return list;
                case 'd':
                    i++;
                    var dict = new Dictionary<string, object>();
                    while (d[i] != 'e')
                    {
                        var key = Encoding.UTF8.GetString((byte[])Read(d, ref i, ref infoStart, ref infoEnd, depth + 1));
                        var start = i;
                        dict[key] = Read(d, ref i, ref infoStart, ref infoEnd, depth + 1);
                        if (key == "info" && depth == 0) (infoStart, infoEnd) = (start, i);
                    }
                    i++;
                    return dict;
                default:
                    var colon = Array.IndexOf(d, (byte)':', i);
                    var len = int.Parse(Encoding.ASCII.GetString(d, i, colon - i));
                    var bytes = d[(colon + 1)..(colon + 1 + len)];
                    i = colon + 1 + len;
                    return bytes;
            }
        }
    }
}

namespace MonoTorrent.Client
{
    public enum TorrentState { Stopped, Paused, Starting, Downloading, Seeding, Hashing, HashingPaused, Stopping, Error, Metadata }

    public class TorrentStateChangedEventArgs(TorrentManager manager, TorrentState oldState, TorrentState newState) : EventArgs
    {
        public TorrentManager TorrentManager { get; } = manager;
        public TorrentState OldState { get; } = oldState;
        public TorrentState NewState { get; } = newState;
    }

    public interface ITorrentManagerFile
    {
        string Path { get; }
        string FullPath { get; }
        long Length { get; }
        Priority Priority { get; set; }
        BitField BitField { get; }
    }

    class TorrentFile(string path, string fullPath, long length, long offset, int pieceLength) : ITorrentManagerFile
    {
        public string Path { get; } = path;
        public string FullPath { get; } = fullPath;
        public long Length { get; } = length;
        public long Offset { get; } = offset;
        public Priority Priority { get; set; } = Priority.Normal;
        public BitField BitField { get; } = new((int)Math.Max(1, (offset % pieceLength + length + pieceLength - 1) / pieceLength));
    }

    /// <summary>
    /// In this stub, DownloadSpeed, UploadSpeed, DataBytesUploaded and the Peers counts are never
    /// updated and stay at 0. MonoTorrent fills them from live peer connections.
    /// </summary>
    public class ConnectionMonitor
    {
        public long DownloadSpeed { get; internal set; }
        public long UploadSpeed { get; internal set; }
        public long DataBytesDownloaded { get; internal set; }
        public long DataBytesUploaded { get; internal set; }
    }

    public class Peers
    {
        public int Seeds { get; internal set; }
        public int Leechs { get; internal set; }
    }

    public class TorrentManager
    {
        readonly byte[][] _pieceHashes;
        readonly int _pieceLength;

        internal TorrentManager(string name, InfoHash infoHash, IEnumerable<Uri> trackers, string savePath, string metadataPath,
            List<(string Path, long Length)> files, int pieceLength, byte[][] pieceHashes)
        {
            Name = name;
            InfoHash = infoHash;
            SavePath = savePath;
            MetadataPath = metadataPath;
            _pieceLength = pieceLength;
            _pieceHashes = pieceHashes;
            TrackerManager = new TrackerManager(trackers);
            ContainingDirectory = files.Count > 1 ? System.IO.Path.Combine(savePath, name) : savePath;
            long offset = 0;
            var list = new List<ITorrentManagerFile>();
            foreach (var (path, length) in files)
            {
                list.Add(new TorrentFile(path, System.IO.Path.Combine(ContainingDirectory, path), length, offset, Math.Max(1, pieceLength)));
                offset += length;
            }
            Files = files.Count > 0 ? list : null;
            Bitfield = new BitField(pieceHashes.Length);
        }

        public string Name { get; }
        public InfoHash InfoHash { get; }
        public string SavePath { get; }
        public string MetadataPath { get; }
        public string ContainingDirectory { get; }
        public IList<ITorrentManagerFile> Files { get; }
        public BitField Bitfield { get; }
        public TrackerManager TrackerManager { get; }
        public ConnectionMonitor Monitor { get; } = new();
        public Peers Peers { get; } = new();
        public TorrentState State { get; private set; } = TorrentState.Stopped;
        public bool HasMetadata => Files != null;
        public double Progress => Bitfield.Length == 0 ? 0 : Bitfield.TrueCount * 100.0 / Bitfield.Length;

        public event EventHandler<TorrentStateChangedEventArgs> TorrentStateChanged;

        void SetState(TorrentState state)
        {
            var old = State;
            State = state;
            if (old != state) TorrentStateChanged?.Invoke(this, new TorrentStateChangedEventArgs(this, old, state));
        }

        /// <summary>Checks the data on disk, then downloads (seeds when all of it is there).</summary>
        public async Task StartAsync()
        {
            if (State is TorrentState.Downloading or TorrentState.Seeding) return;
            // A magnet torrent stays in Metadata with Files null for good, because nothing here
            // fetches the info dictionary. MonoTorrent gets it from peers and then goes on.
            if (!HasMetadata) { SetState(TorrentState.Metadata); return; }
            SetState(TorrentState.Hashing);
            await Task.Run(HashCheck);
            // No data is fetched, and StartAsync returns early while the state is Downloading. So
            // Downloading turns into Seeding only if the torrent is stopped and started again once
            // the files are complete on disk.
            SetState(Bitfield.TrueCount == Bitfield.Length ? TorrentState.Seeding : TorrentState.Downloading);
        }

        public Task PauseAsync()
        {
            if (State is TorrentState.Downloading or TorrentState.Seeding) SetState(TorrentState.Paused);
            return Task.CompletedTask;
        }

        public Task StopAsync()
        {
            // This goes straight to Stopped, so handlers never see Stopping, which MonoTorrent
            // passes through. A stop during Hashing does not cancel the running check, and
            // StartAsync then writes Seeding or Downloading over it.
            SetState(TorrentState.Stopped);
            return Task.CompletedTask;
        }

        void HashCheck()
        {
            var buffer = new byte[_pieceLength];
            for (var p = 0; p < _pieceHashes.Length; p++)
            {
                var start = (long)p * _pieceLength;
                var read = 0;
                foreach (TorrentFile f in Files)
                {
                    if (f.Offset + f.Length <= start + read || f.Offset >= start + _pieceLength) continue;
                    if (!File.Exists(f.FullPath) || new FileInfo(f.FullPath).Length != f.Length) { read = -1; break; }
                    using var s = File.OpenRead(f.FullPath);
                    s.Position = start + read - f.Offset;
                    var want = (int)Math.Min(_pieceLength - read, f.Length - s.Position);
                    s.ReadExactly(buffer, read, want);
                    read += want;
                }
                Bitfield[p] = read > 0 && SHA1.HashData(buffer.AsSpan(0, read)).SequenceEqual(_pieceHashes[p]);
                foreach (TorrentFile f in Files)
                    if (f.Offset < start + _pieceLength && f.Offset + f.Length > start)
                        f.BitField[(int)((start - f.Offset + f.Offset % _pieceLength) / _pieceLength)] = Bitfield[p];
            }
            // Here the value is the verified bytes on disk, capped at the total size. For example,
            // 3 good pieces of 16384 bytes in a 60000-byte torrent give 49152. In MonoTorrent it
            // counts data bytes received from peers.
            Monitor.DataBytesDownloaded = Math.Min(Files.Sum(f => f.Length), (long)Bitfield.TrueCount * _pieceLength);
        }

        public override string ToString() => Name;
    }

    public class ClientEngine
    {
        public List<TorrentManager> Torrents { get; } = new();

        /// <summary>Adds a magnet link or a .torrent file; the data goes to saveDirectory.</summary>
        public Task<TorrentManager> AddAsync(string magnetOrTorrentPath, string saveDirectory)
        {
            var manager = magnetOrTorrentPath.StartsWith("magnet:", StringComparison.OrdinalIgnoreCase)
                ? FromMagnet(magnetOrTorrentPath, saveDirectory)
                : FromTorrent(magnetOrTorrentPath, saveDirectory);
            if (Torrents.Any(t => t.InfoHash.ToHex() == manager.InfoHash.ToHex()))
                throw new InvalidOperationException($"{manager.Name} is already added");
            Torrents.Add(manager);
            return Task.FromResult(manager);
        }

        public async Task RemoveAsync(TorrentManager manager)
        {
            await manager.StopAsync();
            Torrents.Remove(manager);
        }

        static TorrentManager FromMagnet(string magnet, string saveDirectory)
        {
            var query = magnet[(magnet.IndexOf('?') + 1)..].Split('&').Select(p => p.Split('=', 2))
                .Select(p => (Key: p[0], Value: Uri.UnescapeDataString(p.Length > 1 ? p[1].Replace('+', ' ') : ""))).ToList();
            var xt = query.FirstOrDefault(q => q.Key == "xt").Value ?? "";
            if (!xt.StartsWith("urn:btih:", StringComparison.OrdinalIgnoreCase)) throw new FormatException("Not a BitTorrent magnet link");
            // Only hex info hashes are read. Convert.FromHexString throws FormatException on the
            // 32-character base32 form, which MonoTorrent's magnet parsing accepts.
            var hex = xt[9..];
            var name = query.FirstOrDefault(q => q.Key == "dn").Value ?? hex;
            var trackers = query.Where(q => q.Key == "tr" && Uri.IsWellFormedUriString(q.Value, UriKind.Absolute)).Select(q => new Uri(q.Value));
            return new TorrentManager(name, new InfoHash(Convert.FromHexString(hex)), trackers, saveDirectory, null, [], 0, []);
        }

        static TorrentManager FromTorrent(string path, string saveDirectory)
        {
            try { return ReadTorrent(path, saveDirectory); }
            catch (Exception e) when (e is ArgumentException or IndexOutOfRangeException or InvalidCastException or KeyNotFoundException or OverflowException)
            {
                throw new FormatException($"{Path.GetFileName(path)} is not a torrent file", e);
            }
        }

        static TorrentManager ReadTorrent(string path, string saveDirectory)
        {
            var data = File.ReadAllBytes(path);
            var i = 0;
            if (BEncode.Decode(data, ref i, out var infoStart, out var infoEnd) is not Dictionary<string, object> root
                || !root.TryGetValue("info", out var o) || o is not Dictionary<string, object> info)
                throw new FormatException($"{Path.GetFileName(path)} is not a torrent file");
            string Text(object v) => Encoding.UTF8.GetString((byte[])v);
            var name = Text(info["name"]);
            var files = info.TryGetValue("files", out var many)
                ? ((List<object>)many).Cast<Dictionary<string, object>>()
                    .Select(f => (Path.Combine(((List<object>)f["path"]).Select(Text).ToArray()), (long)f["length"])).ToList()
                : [(name, (long)info["length"])];
            var pieces = (byte[])info["pieces"];
            var hashes = Enumerable.Range(0, pieces.Length / 20).Select(k => pieces[(k * 20)..(k * 20 + 20)]).ToArray();
            var trackers = new List<Uri>();
            if (root.TryGetValue("announce-list", out var tiers))
                trackers.AddRange(((List<object>)tiers).SelectMany(t => (List<object>)t).Select(t => new Uri(Text(t))));
            else if (root.TryGetValue("announce", out var announce)) trackers.Add(new Uri(Text(announce)));
            return new TorrentManager(name, new InfoHash(SHA1.HashData(data.AsSpan(infoStart, infoEnd - infoStart))), trackers.Distinct(),
                saveDirectory, path, files, (int)(long)info["piece length"], hashes);
        }
    }
}

namespace MonoTorrent.Client.Tracker
{
    public interface ITracker
    {
        Uri Uri { get; }
    }

    class Tracker(Uri uri) : ITracker
    {
        public Uri Uri { get; } = uri;
    }

    public class TrackerTier(IEnumerable<ITracker> trackers)
    {
        public IList<ITracker> Trackers { get; } = trackers.ToList();
    }

    public class TrackerManager(IEnumerable<Uri> trackers)
    {
        /// <summary>
        /// Each tracker gets a tier of its own, and ReadTorrent has already flattened announce-list
        /// tiers, so a .torrent's grouping is lost. MonoTorrent keeps one TrackerTier per
        /// announce-list tier.
        /// </summary>
        public IList<TrackerTier> Tiers { get; } = trackers.Select(t => new TrackerTier([new Tracker(t)])).ToList();
    }
}
