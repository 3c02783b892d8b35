/*
 * Offers three PDF tools built on PdfPig: combine several files into one, split a file into one
 * file per page, and extract a file's text. The tools are PDFToolItem entries that share one
 * command. RunToolAsync picks the input, writes the outputs beside the first file under names made
 * unique by Unique, and shows the resulting paths or the error in a dialog. Combine, Split and
 * ExtractText are static and can run without the view model.
 */
using dalnefen.Toolkit14;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using UglyToad.PdfPig.Writer;
using static dalnefen.Toolkit14.SetttingsGroup;

namespace WhisperUI;

/// <summary>The PDF tools (PdfPig): combine files into one, split a file into its pages, extract its text.</summary>
public class PDFHomePageViewModel : ViewModelBase
{
    readonly ICustomEvent _customEvent;

    public PDFHomePageViewModel(ICustomEvent customEvent)
    {
        _customEvent = customEvent;
        UseLocalDispather = true;
        // One command serves all tools; the clicked PDFToolItem arrives as its parameter.
        var run = new XamlCommand<PDFToolItem>(async tool => await RunToolAsync(tool));
        Tools = new List<PDFToolItem>
        {
            Tool("PDF_Combine", "Organize", "\uE8F1", 0, run, combine: true),
            Tool("PDF_Split", "Organize", "\uE8C6", 1, run),
            Tool("PDF_ExtractText", "Convert", "\uE8D2", 2, run),
        };
    }

    /// <summary>
    /// The translation keys derive from key and group. PDF_Split in group Organize uses PDF_Split,
    /// PDF_Split_Description and PDF_Group_Organize.
    /// </summary>
    static PDFToolItem Tool(string key, string group, string icon, int order, XamlCommand<PDFToolItem> command, bool combine = false) => new()
    {
        Key = key,
        DisplayName = new Translatable { Key = key },
        Description = new Translatable { Key = key + "_Description" },
        GroupName = new Translatable { Key = "PDF_Group_" + group },
        Group = group,
        Icon = icon,
        OrderIndex = order,
        CombineFiles = combine,
        Command = command,
    };

    public Func<XamlRoot> GetXamlRootCallback { get; set; }

    public List<PDFToolItem> Tools { get; }

    /// <summary>The tools of a group (the page's navigation parameter), or all.</summary>
    public List<PDFToolItem> ToolsOf(string group) =>
        Tools.Where(t => group.IsEmptyItems() || t.Group == group).OrderBy(t => t.OrderIndex).ToList();

    async Task RunToolAsync(PDFToolItem tool)
    {
        // Combine picks several files and the other tools pick one. A cancelled pick gives an
        // empty list, which ends the run.
        var files = tool.CombineFiles ? await GlobalApp.PickFilePathsAsync(".pdf") : new[] { await GlobalApp.PickFilePathAsync(".pdf") }.Where(p => p != null).ToList();
        if (files.Count == 0) return;
        string message;
        using (MakeBusy())
        using (_customEvent.StartOp("PDFHomePageViewModel_" + tool.Key))
        {
            try
            {
                // All outputs go in the folder of the first picked file.
                var folder = Path.GetDirectoryName(files[0]);
                var outputs = tool.Key switch
                {
                    "PDF_Combine" => new List<string> { Combine(files, Unique(Path.Combine(folder, "combined.pdf"))) },
                    "PDF_Split" => Split(files[0], folder),
                    _ => new List<string> { ExtractText(files[0], folder) },
                };
                // For example, splitting a 25-page file lists the first 10 paths, then "... (25
                // files)".
                message = string.Join(Environment.NewLine, outputs.Take(10)) + (outputs.Count > 10 ? $"{Environment.NewLine}... ({outputs.Count} files)" : "");
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException or ArgumentException or UglyToad.PdfPig.Core.PdfDocumentFormatException)
            {
                // Only the filtered exception types become the dialog text; any other exception
                // leaves the method.
                message = e.Message;
            }
        }
        // Without a XamlRoot no dialog is shown, and the message is not displayed.
        if (GetXamlRootCallback?.Invoke() is { } root)
            await new ContentDialog { Title = tool.DisplayName.Key.Translate(), Content = message, CloseButtonText = "OK", XamlRoot = root }.ShowAsync();
    }

    static string Unique(string path)
    {
        var (dir, name, ext) = (Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path), Path.GetExtension(path));
        // If combined.pdf and combined (2).pdf both exist, the result is combined (3).pdf.
        for (int n = 2; File.Exists(path); n++) path = Path.Combine(dir, $"{name} ({n}){ext}");
        return path;
    }

    /// <summary>The files' pages, in order, in one new file.</summary>
    public static string Combine(IList<string> files, string output)
    {
        // The whole merged document is built in memory and then written in one call.
        File.WriteAllBytes(output, PdfMerger.Merge(files.ToArray()));
        return output;
    }

    /// <summary>Each page in its own file "name-1.pdf", "name-2.pdf" ... in the folder.</summary>
    public static List<string> Split(string file, string outputFolder)
    {
        using var document = PdfDocument.Open(file);
        var outputs = new List<string>();
        // PdfPig numbers pages from 1.
        for (int page = 1; page <= document.NumberOfPages; page++)
        {
            var builder = new PdfDocumentBuilder();
            builder.AddPage(document, page);
            // Each page's file name goes through Unique, so files from an earlier split in the
            // same folder are not overwritten.
            var output = Unique(Path.Combine(outputFolder, $"{Path.GetFileNameWithoutExtension(file)}-{page}.pdf"));
            File.WriteAllBytes(output, builder.Build());
            outputs.Add(output);
        }
        return outputs;
    }

    /// <summary>The text of every page, in reading order, in "name.txt" in the folder.</summary>
    public static string ExtractText(string file, string outputFolder)
    {
        using var document = PdfDocument.Open(file);
        var output = Unique(Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(file) + ".txt"));
        // Pages are joined with a blank line between them, and ContentOrderTextExtractor orders
        // each page's text by its layout.
        File.WriteAllText(output, string.Join(Environment.NewLine + Environment.NewLine, document.GetPages().Select(p => ContentOrderTextExtractor.GetText(p))));
        return output;
    }
}
