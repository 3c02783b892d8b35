/*
 * Scans a folder tree on a worker task into TreemapNode nodes, then fills bindable lists from the
 * result: the children of the viewed folder, the 100 largest files, the kinds of files and the
 * usage of the drive holding the scanned path. _root holds the last completed scan and _current
 * the folder on screen. ShowFolder is the only method that sets _current and rebuilds FolderItems,
 * and every command, search and delete ends by calling it. A new scan is refused while IsScanning
 * is true, and CancelScanCommand cancels the latest scan's token source.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>Scans a drive or folder: folder sizes (list or treemap), largest files, kinds of files, drive usage,
/// search, export of a report, and the tree kept right after a delete.</summary>
public class FastDiskAnalyzerPageViewModel : ViewModelBase
{
    readonly ICustomEvent _customEvent;
    /// <summary>
    /// Replaced at the start of each scan, so CancelScanCommand cancels the newest one; while null,
    /// before any scan, that command does nothing.
    /// </summary>
    CancellationTokenSource _scan;
    /// <summary>
    /// Both stay null until a scan completes; _current may be _root or any node below it.
    /// </summary>
    TreemapNode _root, _current;
    /// <summary>
    /// False lists the largest first; SortBySizeCommand flips it.
    /// </summary>
    bool _sortAscending, _isScanning, _treemapVisible;
    string _statusText = "Pick a drive or folder and scan", _totalFilesDisplay, _scanDurationDisplay, _searchText, _currentPathDisplay;
    string _scannedPathDisplay, _scanStatusText, _usedPercentageDisplay, _freeSpaceDisplay, _usedSpaceDisplay, _totalSpaceDisplay, _selectedDrive;
    double _usedPercentage;
    DiskFolderItem _selectedFolderItem;
    ObservableCollection<DiskFolderItem> _folderItems = new();
    ObservableCollection<TopFileItem> _topFiles = new();
    ObservableCollection<FileTypeStat> _fileTypeStats = new();

    public FastDiskAnalyzerPageViewModel(ICustomEvent customEvent)
    {
        _customEvent = customEvent;
        UseLocalDispather = true;
        // Lists only drives that report IsReady, by their root path; folders picked through Browse
        // are appended to this same list.
        AvailableDrives = new(DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => d.RootDirectory.FullName));
        _selectedDrive = AvailableDrives.FirstOrDefault();
        ScanCommand = new SimpleCommand(async _ => await ScanAsync(SelectedDrive));
        // Rescans the folder being viewed rather than the whole drive, and that folder's scan
        // becomes _root; before any scan it falls back to SelectedDrive.
        RefreshCommand = new SimpleCommand(async _ => await ScanAsync(_current?.Path ?? SelectedDrive));
        CancelScanCommand = new SimpleCommand(_ => _scan?.Cancel());
        NavigateUpCommand = new SimpleCommand(_ =>
        {
            if (_current?.Parent != null) ShowFolder(_current.Parent);
        });
        SortBySizeCommand = new SimpleCommand(_ =>
        {
            _sortAscending = !_sortAscending;
            // ShowFolder without items lists all children again, so a search filter in effect is
            // dropped when the order flips.
            ShowFolder(_current);
        });
        BrowseFolderCommand = new SimpleCommand(async _ =>
        {
            var folder = await GlobalApp.PickFolderPathAsync();
            if (folder == null) return;
            // The exact-string Contains check keeps a folder picked twice from being listed twice.
            if (!AvailableDrives.Contains(folder)) AvailableDrives.Add(folder);
            SelectedDrive = folder;
            await ScanAsync(folder);
        });
        ExportReportCommand = new SimpleCommand(async _ =>
        {
            if (_root == null) return;
            // The property pattern skips writing when the save picker returns null.
            if (await GlobalApp.PickSavePathAsync("disk-report", "Text", ".txt") is { } path) await File.WriteAllTextAsync(path, BuildReport());
        });
    }

    /// <summary>Asks the treemap to show a folder.</summary>
    public event Action<TreemapNode> TreemapDataRequested;

    public ObservableCollection<string> AvailableDrives { get; }

    public SimpleCommand ScanCommand { get; }
    public SimpleCommand RefreshCommand { get; }
    public SimpleCommand CancelScanCommand { get; }
    public SimpleCommand NavigateUpCommand { get; }
    public SimpleCommand SortBySizeCommand { get; }
    public SimpleCommand BrowseFolderCommand { get; }
    public SimpleCommand ExportReportCommand { get; }

    public string SelectedDrive { get => _selectedDrive; set => Set(ref _selectedDrive, value); }
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }
    public string TotalFilesDisplay { get => _totalFilesDisplay; set => Set(ref _totalFilesDisplay, value); }
    public string ScanDurationDisplay { get => _scanDurationDisplay; set => Set(ref _scanDurationDisplay, value); }
    public string SearchText { get => _searchText; set => Set(ref _searchText, value); }
    public string CurrentPathDisplay { get => _currentPathDisplay; set => Set(ref _currentPathDisplay, value); }
    public string ScannedPathDisplay { get => _scannedPathDisplay; set => Set(ref _scannedPathDisplay, value); }
    public string ScanStatusText { get => _scanStatusText; set => Set(ref _scanStatusText, value); }
    public bool IsScanning { get => _isScanning; set => Set(ref _isScanning, value); }
    public double UsedPercentage { get => _usedPercentage; set => Set(ref _usedPercentage, value); }
    public string UsedPercentageDisplay { get => _usedPercentageDisplay; set => Set(ref _usedPercentageDisplay, value); }
    public string FreeSpaceDisplay { get => _freeSpaceDisplay; set => Set(ref _freeSpaceDisplay, value); }
    public string UsedSpaceDisplay { get => _usedSpaceDisplay; set => Set(ref _usedSpaceDisplay, value); }
    public string TotalSpaceDisplay { get => _totalSpaceDisplay; set => Set(ref _totalSpaceDisplay, value); }
    public DiskFolderItem SelectedFolderItem { get => _selectedFolderItem; set => Set(ref _selectedFolderItem, value); }
    public ObservableCollection<DiskFolderItem> FolderItems { get => _folderItems; set => Set(ref _folderItems, value); }
    public ObservableCollection<TopFileItem> TopFiles { get => _topFiles; set => Set(ref _topFiles, value); }
    public ObservableCollection<FileTypeStat> FileTypeStats { get => _fileTypeStats; set => Set(ref _fileTypeStats, value); }

    public bool TreemapVisible
    {
        get => _treemapVisible;
        set
        {
            if (Set(ref _treemapVisible, value)) RaisePropertyChanged(nameof(ListViewVisible));
        }
    }

    public bool ListViewVisible => !TreemapVisible;

    /// <summary>The folder shown now.</summary>
    public TreemapNode CurrentFolder => _current;

    bool _debugServerJoined;

    /// <summary>Starts the app's debug server (loopback): a line holding a folder's path scans it and answers
    /// {"type":"done","result":{path,size,files}} or {"type":"error","content":...}.</summary>
    public void StartTcpDebugServer()
    {
        DebugTcpServer.StartGlobal();
        // StartGlobal runs on every call, but the handler is attached only once, so a path is not
        // scanned once per call.
        if (_debugServerJoined) return;
        _debugServerJoined = true;
        DebugTcpServer.OnMessageReceived += async message =>
        {
            var path = message.Trim();
            // A line that is not an existing directory gets no reply at all.
            if (!Directory.Exists(path)) return;
            try
            {
                // The scan sets bound properties, so it goes through the UI queue. If a scan was
                // already running, ScanAsync returns at once and the reply describes the previous
                // _root.
                await IOC.RunAtUI(() => ScanAsync(path));
                var result = new { path = _root?.Path, size = _root?.Size, files = _root?.Descendants().Count(n => !n.IsFolder) };
                DebugTcpServer.Instance?.BroadcastEvent(new { type = "done", result }.ToJSONString());
            }
            catch (Exception e)
            {
                DebugTcpServer.Instance?.BroadcastEvent(new { type = "error", content = e.Message }.ToJSONString());
            }
        };
    }

    public async Task ScanAsync(string path)
    {
        // A request during a running scan is dropped, not queued.
        if (string.IsNullOrEmpty(path) || !Directory.Exists(path) || IsScanning) return;
        using var op = _customEvent.StartOp("FastDiskAnalyzerPageViewModel_ScanAsync");
        _scan = new CancellationTokenSource();
        IsScanning = true;
        ScanStatusText = "Scanning...";
        var watch = Stopwatch.StartNew();
        try
        {
            var token = _scan.Token;
            // The walk runs off the UI thread and reports progress through the callback. Passing
            // the token to Task.Run as well means a cancel before the task starts also ends in
            // OperationCanceledException.
            var root = await Task.Run(() => DiskScanner.Scan(path, (folder, files) =>
            {
                ScannedPathDisplay = folder;
                ScanStatusText = $"{files:N0} files";
            }, token), token);
            // Only a completed scan replaces _root, so a cancelled one leaves the previous tree,
            // view and lists as they were.
            _root = root;
            var files = root.Descendants().Where(n => !n.IsFolder).ToList();
            TotalFilesDisplay = $"{files.Count:N0} files, {DiskFolderItem.FormatBytes(root.Size)}";
            ScanDurationDisplay = $"{watch.Elapsed.TotalSeconds:0.0} s";
            StatusText = root.Path;
            ScannedPathDisplay = root.Path;
            ShowDriveUsage(root.Path);
            ShowTotals();
            ShowFolder(root);
        }
        catch (OperationCanceledException)
        {
            // Only cancellation is caught here; any other exception reaches the caller after the
            // finally block has run.
            StatusText = "Scan cancelled";
        }
        finally
        {
            // Resetting in finally keeps a failed or cancelled scan from blocking every later scan
            // through the guard above.
            IsScanning = false;
            ScanStatusText = string.Empty;
        }
    }

    void ShowDriveUsage(string path)
    {
        // The drive comes from the path's root, e.g. "D:\Photos" gives "D:\".
        var drive = new DriveInfo(Path.GetPathRoot(path)!);
        // The zero check prevents a division by zero; the previous drive figures then stay on
        // screen.
        if (!drive.IsReady || drive.TotalSize == 0) return;
        var used = drive.TotalSize - drive.TotalFreeSpace;
        // Example: total 500 GB and free 125 GB give used 375 GB and "75.0% used".
        UsedPercentage = used * 100.0 / drive.TotalSize;
        UsedPercentageDisplay = $"{UsedPercentage:0.0}% used";
        FreeSpaceDisplay = $"Free: {DiskFolderItem.FormatBytes(drive.TotalFreeSpace)}";
        UsedSpaceDisplay = $"Used: {DiskFolderItem.FormatBytes(used)}";
        TotalSpaceDisplay = $"Total: {DiskFolderItem.FormatBytes(drive.TotalSize)}";
    }

    void ShowTotals()
    {
        // Takes the 100 largest files of the whole scan, whatever folder is shown. New collections
        // raise the property change so the bindings pick them up.
        TopFiles = new(_root.Descendants().Where(n => !n.IsFolder).OrderByDescending(n => n.Size).Take(100)
            .Select(n => new TopFileItem { FileName = n.Name, FullPath = n.Path, Size = n.Size }));
        FileTypeStats = new(FileTypeStat.From(_root));
    }

    /// <summary>Lists a folder's children by size (the largest first, or the smallest after Sort).</summary>
    public void ShowFolder(TreemapNode folder, IEnumerable<TreemapNode> items = null)
    {
        if (folder == null) return;
        _current = folder;
        CurrentPathDisplay = folder.Path;
        // Callers pass items to show a search result under the current folder's path instead of
        // its children.
        items ??= folder.Children;
        FolderItems = new((_sortAscending ? items.OrderBy(n => n.Size) : items.OrderByDescending(n => n.Size))
            .Select(n => new DiskFolderItem(n, folder.Size)));
        // The treemap is told only while visible; OnToggleTreemap sends the current folder when it
        // is turned on.
        if (TreemapVisible) TreemapDataRequested?.Invoke(folder);
    }

    /// <summary>As the text changes: the current folder's items whose name holds it.</summary>
    public void OnSearchTextChanged() =>
        ShowFolder(_current, _current?.Children.Where(n => Matches(n)));

    /// <summary>On submit: every file and folder of the scan whose name holds the text.</summary>
    public void OnSearchSubmitted()
    {
        if (_root == null) return;
        if (string.IsNullOrEmpty(SearchText)) { ShowFolder(_current); return; }
        // Searches the whole tree, not just the current folder, yet the list stays headed by the
        // current folder's path.
        var found = _root.Descendants().Where(n => Matches(n)).ToList();
        StatusText = $"{found.Count:N0} found for \"{SearchText}\"";
        ShowFolder(_current, found);
    }

    /// <summary>
    /// Case-insensitive substring match; an empty text matches every node.
    /// </summary>
    bool Matches(TreemapNode node) => string.IsNullOrEmpty(SearchText) || node.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase);

    public void OnItemDoubleTapped()
    {
        // Only folders open; double-tapping a file does nothing.
        if (SelectedFolderItem?.Node is { IsFolder: true } folder) ShowFolder(folder);
    }

    public void OnToggleTreemap()
    {
        TreemapVisible = !TreemapVisible;
        if (TreemapVisible && _current != null) TreemapDataRequested?.Invoke(_current);
    }

    /// <summary>After a file or folder was deleted: takes it out of the tree and its size off its folders.</summary>
    public void RefreshAfterDelete(string path)
    {
        var node = _root?.Descendants().FirstOrDefault(n => string.Equals(n.Path, path, StringComparison.OrdinalIgnoreCase));
        // The root itself, which has no parent, or a path not in the tree, changes nothing.
        if (node?.Parent == null) return;
        node.Parent.Children.Remove(node);
        // Subtracts up through every ancestor, _root included. Example: deleting a 2 GB file in
        // C:\A\B takes 2 GB off B, A and C:\. The node's own Size is left as it was, for the
        // message below.
        for (var p = node.Parent; p != null; p = p.Parent) p.Size -= node.Size;
        StatusText = $"Deleted {node.Name} ({DiskFolderItem.FormatBytes(node.Size)})";
        // The top files and kinds of files are rebuilt, but the drive usage figures are not.
        ShowTotals();
        // If the shown folder was the deleted node or lay inside it, the view moves to the deleted
        // node's parent.
        ShowFolder(_current == node || IsInside(_current, node) ? node.Parent : _current);
    }

    static bool IsInside(TreemapNode child, TreemapNode ancestor)
    {
        // Starts from the child's parent, so a node does not count as inside itself; a null child
        // gives false.
        for (var p = child?.Parent; p != null; p = p.Parent)
            if (p == ancestor) return true;
        return false;
    }

    /// <summary>The scan as text: totals, the folders of the current level, the largest files and the kinds of files.</summary>
    public string BuildReport()
    {
        // Uses FolderItems as shown now, so the current sort order and any search filter carry
        // into the report.
        var report = new StringBuilder();
        report.AppendLine($"Disk report: {_root.Path}");
        // The timestamp is when the report is built, not when the scan ran.
        report.AppendLine($"Scanned: {DateTime.Now:yyyy-MM-dd HH:mm}  Total: {DiskFolderItem.FormatBytes(_root.Size)}  {TotalFilesDisplay}");
        report.AppendLine().AppendLine($"Folder: {_current.Path}");
        // The format widths 12 and 7 right-align the size and percent columns.
        foreach (var item in FolderItems) report.AppendLine($"  {item.SizeDisplay,12}  {item.PercentDisplay,7}  {item.Name}");
        report.AppendLine().AppendLine("Largest files:");
        foreach (var file in TopFiles) report.AppendLine($"  {file.SizeDisplay,12}  {file.FullPath}");
        report.AppendLine().AppendLine("File types:");
        foreach (var stat in FileTypeStats) report.AppendLine($"  {stat.SizeDisplay,12}  {stat.PercentDisplay,7}  {stat.Category}");
        return report.ToString();
    }
}
