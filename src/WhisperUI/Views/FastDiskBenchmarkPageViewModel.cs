using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>One line of results: a test's write and read speed.</summary>
public class BenchmarkResultRow : ViewModelBase
{
    string _writeMbps = "-", _readMbps = "-";

    public string Name { get; init; }
    public int BlockSize { get; init; }
    public bool Random { get; init; }
    public int Threads { get; init; }
    public string WriteSub => $"Write {Name}";
    public string ReadSub => $"Read {Name}";
    public string WriteMbps { get => _writeMbps; set => Set(ref _writeMbps, value); }
    public string ReadMbps { get => _readMbps; set => Set(ref _readMbps, value); }
}

/// <summary>Measures a drive's sequential and random write and read speeds (MB/s) on a test file in the chosen
/// folder, bypassing the system's cache where the platform allows it; the file is deleted after.</summary>
public class FastDiskBenchmarkPageViewModel : ViewModelBase
{
    static readonly long[] Sizes = { 16L << 20, 64L << 20, 256L << 20, 1L << 30, 4L << 30 };
    const FileOptions NoBuffering = (FileOptions)0x20000000;

    readonly ICustomEvent _customEvent;
    CancellationTokenSource _run;
    bool _isRunning;
    double _progressPercent;
    string _statusText = "Ready", _liveSpeedText, _selectedDrive;
    int _selectedSizeIndex = 1;

    public FastDiskBenchmarkPageViewModel(ICustomEvent customEvent)
    {
        _customEvent = customEvent;
        UseLocalDispather = true;
        AvailableDrives = new(DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => d.RootDirectory.FullName));
        _selectedDrive = AvailableDrives.FirstOrDefault();
        StartCommand = new SimpleCommand(async _ => await RunAsync());
        StopCommand = new SimpleCommand(_ => _run?.Cancel());
        BrowseFolderCommand = new SimpleCommand(async _ =>
        {
            var folder = await GlobalApp.PickFolderPathAsync();
            if (folder == null) return;
            if (!AvailableDrives.Contains(folder)) AvailableDrives.Add(folder);
            SelectedDrive = folder;
        });
    }

    /// <summary>Shown bottom up: random 4K single, random 4K with 8 threads, sequential 128K, sequential 1M.</summary>
    public List<BenchmarkResultRow> ResultRows { get; } = new()
    {
        new() { Name = "RND4K T1", BlockSize = 4 << 10, Random = true, Threads = 1 },
        new() { Name = "RND4K T8", BlockSize = 4 << 10, Random = true, Threads = 8 },
        new() { Name = "SEQ128K", BlockSize = 128 << 10, Threads = 1 },
        new() { Name = "SEQ1M", BlockSize = 1 << 20, Threads = 1 },
    };

    public ObservableCollection<string> AvailableDrives { get; }
    public List<string> SizeOptions { get; } = Sizes.Select(DiskFolderItem.FormatBytes).ToList();
    public SimpleCommand StartCommand { get; }
    public SimpleCommand StopCommand { get; }
    public SimpleCommand BrowseFolderCommand { get; }

    /// <summary>The longest a random test runs.</summary>
    public TimeSpan RandomTestTime { get; set; } = TimeSpan.FromSeconds(5);

    public string SelectedDrive { get => _selectedDrive; set => Set(ref _selectedDrive, value); }
    public int SelectedSizeIndex { get => _selectedSizeIndex; set => Set(ref _selectedSizeIndex, value); }
    public double ProgressPercent { get => _progressPercent; set => Set(ref _progressPercent, value); }
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }
    public string LiveSpeedText { get => _liveSpeedText; set => Set(ref _liveSpeedText, value); }

    public bool IsNotRunning => !_isRunning;
    public Visibility ProgressVisibility => _isRunning ? Visibility.Visible : Visibility.Collapsed;
    public Visibility StartButtonVisibility => _isRunning ? Visibility.Collapsed : Visibility.Visible;
    public Visibility StopButtonVisibility => _isRunning ? Visibility.Visible : Visibility.Collapsed;

    void SetRunning(bool running)
    {
        _isRunning = running;
        foreach (var name in new[] { nameof(IsNotRunning), nameof(ProgressVisibility), nameof(StartButtonVisibility), nameof(StopButtonVisibility) })
            RaisePropertyChanged(name);
    }

    public async Task RunAsync()
    {
        if (_isRunning || string.IsNullOrEmpty(SelectedDrive) || !Directory.Exists(SelectedDrive)) return;
        using var op = _customEvent.StartOp("FastDiskBenchmarkPageViewModel_RunAsync");
        var size = Sizes[Math.Clamp(SelectedSizeIndex, 0, Sizes.Length - 1)];
        var path = Path.Combine(SelectedDrive, $"whisperui-benchmark-{Guid.NewGuid():N}.tmp");
        _run = new CancellationTokenSource();
        SetRunning(true);
        foreach (var row in ResultRows) row.WriteMbps = row.ReadMbps = "-";
        try
        {
            var token = _run.Token;
            var rows = ResultRows.AsEnumerable().Reverse().ToList();
            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                StatusText = $"{row.WriteSub}...";
                row.WriteMbps = Format(await Task.Run(() => Measure(path, size, row, write: true, token), token));
                ProgressPercent = (i * 2 + 1) * 100.0 / (rows.Count * 2);
                StatusText = $"{row.ReadSub}...";
                row.ReadMbps = Format(await Task.Run(() => Measure(path, size, row, write: false, token), token));
                ProgressPercent = (i * 2 + 2) * 100.0 / (rows.Count * 2);
            }
            StatusText = $"Done: {DiskFolderItem.FormatBytes(size)} on {SelectedDrive}";
        }
        catch (OperationCanceledException)
        {
            StatusText = "Stopped";
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException
            || e is AggregateException a && a.Flatten().InnerExceptions.All(x => x is IOException or UnauthorizedAccessException))
        {
            StatusText = (e as AggregateException)?.Flatten().InnerExceptions[0].Message ?? e.Message;
        }
        finally
        {
            File.Delete(path);
            LiveSpeedText = string.Empty;
            SetRunning(false);
        }
    }

    static string Format(double mbps) => $"{mbps:0.0} MB/s";

    /// <summary>MB/s of one test: the whole file in order, or random blocks by several threads until the time is
    /// up (the sequential 1M test, first, writes the file the others use).</summary>
    double Measure(string path, long size, BenchmarkResultRow row, bool write, CancellationToken token)
    {
        var options = FileOptions.WriteThrough | (OperatingSystem.IsWindows() ? NoBuffering : FileOptions.None);
        using var handle = File.OpenHandle(path, FileMode.OpenOrCreate, write ? FileAccess.ReadWrite : FileAccess.Read, FileShare.ReadWrite, options);
        long done = 0;
        var watch = Stopwatch.StartNew();
        var blocks = size / row.BlockSize;
        Parallel.For(0, row.Threads, new ParallelOptions { MaxDegreeOfParallelism = row.Threads, CancellationToken = token }, thread =>
        {
            // Unbuffered I/O wants a buffer aligned to the sector: a pinned array, used from an aligned offset.
            var array = GC.AllocateArray<byte>(row.BlockSize + 4096, pinned: true);
            var align = (int)((4096 - Marshal.UnsafeAddrOfPinnedArrayElement(array, 0).ToInt64() % 4096) % 4096);
            var span = array.AsSpan(align, row.BlockSize);
            System.Random.Shared.NextBytes(span);
            var random = new Random(thread);
            for (long n = thread; n < blocks; n += row.Threads)
            {
                token.ThrowIfCancellationRequested();
                if (row.Random && watch.Elapsed > RandomTestTime) break;
                var offset = (row.Random ? random.NextInt64(blocks) : n) * row.BlockSize;
                if (write) RandomAccess.Write(handle, span, offset);
                else RandomAccess.Read(handle, span, offset);
                var total = Interlocked.Add(ref done, row.BlockSize);
                if (total % (64 << 20) == 0) LiveSpeedText = $"{(write ? row.WriteSub : row.ReadSub)}: {Format(total / 1e6 / watch.Elapsed.TotalSeconds)}";
            }
        });
        return done / 1e6 / Math.Max(watch.Elapsed.TotalSeconds, 1e-6);
    }
}
