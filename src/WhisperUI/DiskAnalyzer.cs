/*
 * Scans a folder into a tree of sizes and shapes it for display. DiskScanner.Scan walks the
 * folders depth first and returns a TreemapNode tree in which each folder's Size is summed from
 * its children as they are added. DiskFolderItem and TopFileItem wrap nodes as list rows, and
 * FileTypeStat.From flattens the tree to sum file sizes by extension category. The rows share
 * FormatBytes, so every size text is formatted the same way.
 */
using Microsoft.UI;
using Windows.UI;

namespace WhisperUI;

/// <summary>A file or folder of a scanned tree; a folder's Size is the sum of what it holds.</summary>
public class TreemapNode
{
    public string Name { get; set; }

    public string Path { get; set; }

    public long Size { get; set; }

    public bool IsFolder { get; set; }

    public TreemapNode Parent { get; set; }

    public List<TreemapNode> Children { get; } = new();

    /// <summary>
    /// Depth-first and pre-order: each child comes before its own descendants, and the root itself
    /// is not included.
    /// </summary>
    public IEnumerable<TreemapNode> Descendants() => Children.SelectMany(c => c.Descendants().Prepend(c));
}

/// <summary>A row of the folder list.</summary>
public class DiskFolderItem
{
    public DiskFolderItem(TreemapNode node, long parentSize)
    {
        Node = node;
        // Share of the parent in percent, with 0 when the parent is empty so there is no division
        // by zero; for example, 250 bytes of a 1000-byte parent gives 25, shown as "25.0%".
        Percentage = parentSize > 0 ? node.Size * 100.0 / parentSize : 0;
    }

    public TreemapNode Node { get; }

    public string FullPath => Node.Path;

    public string Name => Node.Name;

    public long Size => Node.Size;

    public string IconGlyph => Node.IsFolder ? "\uE8B7" : "\uE8A5";

    /// <summary>
    /// A new brush is built on every read, one colour for folders and another for files.
    /// </summary>
    public Brush IconColor => new SolidColorBrush(Node.IsFolder ? Color.FromArgb(255, 0xE8, 0xB3, 0x3C) : Colors.Gray);

    public string SizeDisplay => FormatBytes(Node.Size);

    public double Percentage { get; }

    public string PercentDisplay => $"{Percentage:0.0}%";

    /// <summary>A byte count in the largest unit that keeps it at least 1 (B, KB, MB, GB, TB; 1024 each).</summary>
    public static string FormatBytes(long bytes) => ((double)bytes).ToFileSizeText("0.##");
}

/// <summary>A row of the largest files.</summary>
public class TopFileItem
{
    public string FileName { get; set; }

    public string FullPath { get; set; }

    public long Size { get; set; }

    public string SizeDisplay => DiskFolderItem.FormatBytes(Size);
}

/// <summary>The share of one kind of file (by extension).</summary>
public class FileTypeStat
{
    /// <summary>
    /// Categories are checked in this order, and the first list that contains the extension wins;
    /// ".ts" appears under both Video and Code, so it counts as Video.
    /// </summary>
    static readonly (string Category, string Hex, string[] Extensions)[] Categories =
    {
        ("Video", "#E74C3C", new[] { ".mp4", ".mkv", ".avi", ".mov", ".wmv", ".webm", ".m4v", ".flv", ".ts" }),
        ("Audio", "#9B59B6", new[] { ".mp3", ".wav", ".flac", ".aac", ".m4a", ".ogg", ".wma", ".opus" }),
        ("Images", "#3498DB", new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".heic", ".tif", ".tiff", ".svg", ".raw" }),
        ("Documents", "#2ECC71", new[] { ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".txt", ".md", ".rtf", ".csv", ".epub" }),
        ("Archives", "#F39C12", new[] { ".zip", ".rar", ".7z", ".tar", ".gz", ".bz2", ".xz", ".iso", ".cab" }),
        ("Programs", "#1ABC9C", new[] { ".exe", ".dll", ".msi", ".sys", ".so", ".appx", ".msix" }),
        ("Code", "#34495E", new[] { ".cs", ".js", ".ts", ".py", ".java", ".cpp", ".c", ".h", ".json", ".xml", ".html", ".css", ".xaml" }),
    };

    public string Category { get; set; }

    public string Hex { get; set; }

    public long Size { get; set; }

    public double Percentage { get; set; }

    /// <summary>
    /// Hex must be "#" followed by six hex digits; the three character pairs become red, green and
    /// blue, and alpha is always 255.
    /// </summary>
    public Brush ColorHex => new SolidColorBrush(Color.FromArgb(255,
        Convert.ToByte(Hex[1..3], 16), Convert.ToByte(Hex[3..5], 16), Convert.ToByte(Hex[5..7], 16)));

    public string SizeDisplay => DiskFolderItem.FormatBytes(Size);

    public string PercentDisplay => $"{Percentage:0.0}%";

    /// <summary>The category of a file name, "Other" when its extension is in none.</summary>
    public static (string Category, string Hex) CategoryOf(string fileName)
    {
        // A name without an extension gives an empty extension, which matches no list and falls
        // through to "Other". Lower-casing makes ".MP4" match ".mp4".
        var ext = System.IO.Path.GetExtension(fileName).ToLowerInvariant();
        var match = Categories.FirstOrDefault(c => c.Extensions.Contains(ext));
        // When nothing matches, FirstOrDefault returns the default tuple, whose Category is null;
        // that is how the "Other" case is detected.
        return match.Category == null ? ("Other", "#95A5A6") : (match.Category, match.Hex);
    }

    /// <summary>The files of the tree summed by category, the largest first.</summary>
    public static List<FileTypeStat> From(TreemapNode root)
    {
        var files = root.Descendants().Where(n => !n.IsFolder).ToList();
        // The floor of 1 keeps the division defined when there are no files or all of them are
        // empty; every percentage is then 0.
        long total = Math.Max(1, files.Sum(f => f.Size));
        // Groups by the (Category, Hex) pair. For example, files of 300 bytes (.mp4) and 100 bytes
        // (.txt) give Video 75% and Documents 25%.
        return files.GroupBy(f => CategoryOf(f.Name))
            .Select(g => new FileTypeStat { Category = g.Key.Category, Hex = g.Key.Hex, Size = g.Sum(f => f.Size), Percentage = g.Sum(f => f.Size) * 100.0 / total })
            .OrderByDescending(s => s.Size)
            .ToList();
    }
}

/// <summary>Walks a folder into a tree of sizes, skipping what cannot be read and links (no loops).</summary>
public static class DiskScanner
{
    /// <summary>
    /// RecurseSubdirectories stays false because Walk recurses itself, so each folder gets its own
    /// node. Skipping reparse points keeps junctions and symbolic links out of the tree.
    /// </summary>
    static readonly EnumerationOptions Options = new()
    {
        IgnoreInaccessible = true,
        RecurseSubdirectories = false,
        AttributesToSkip = FileAttributes.ReparsePoint,
    };

    public static TreemapNode Scan(string path, Action<string, long> progress, CancellationToken token)
    {
        // A running count of files across the whole scan, shared by every level of Walk through
        // the closure.
        long files = 0;
        var root = new DirectoryInfo(path);
        return Walk(root, null);

        TreemapNode Walk(DirectoryInfo dir, TreemapNode parent)
        {
            // Cancellation is checked on entering each folder, and it throws out of Scan: the
            // catch below only filters UnauthorizedAccessException and IOException.
            token.ThrowIfCancellationRequested();
            // A root directory has no parent and is named by its full path.
            var node = new TreemapNode { Name = dir.Parent == null ? dir.FullName : dir.Name, Path = dir.FullName, IsFolder = true, Parent = parent };
            try
            {
                foreach (var info in dir.EnumerateFileSystemInfos("*", Options))
                {
                    var child = info is DirectoryInfo sub
                        ? Walk(sub, node)
                        : new TreemapNode { Name = info.Name, Path = info.FullName, Size = ((FileInfo)info).Length, Parent = node };
                    // Only files are counted, and every 500th file reports the folder it is in and
                    // the running total.
                    if (!child.IsFolder && ++files % 500 == 0) progress?.Invoke(dir.FullName, files);
                    node.Children.Add(child);
                    // A subfolder is added only after its own Walk returns, so its Size already
                    // holds its whole subtree.
                    node.Size += child.Size;
                }
            }
            catch (Exception e) when (e is UnauthorizedAccessException or IOException) { }
            return node;
        }
    }
}
