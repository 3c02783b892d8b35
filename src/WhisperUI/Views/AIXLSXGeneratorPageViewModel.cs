/*
 * Builds a spreadsheet from user files and instructions. Picked paths are filtered by extension,
 * turned into text off the UI thread and kept as InputFileItem entries. GenerateAsync sends the
 * trimmed instructions, plus each file's name and text, to the chat client under a system prompt
 * that fixes a JSON shape. It cuts the JSON object out of the reply and writes it with ClosedXML
 * to a unique temporary .xlsx. SaveAsCommand copies that file to a path the user picks, and
 * RaiseState re-announces the derived flags whenever files, busy state or the result change.
 */
using System.Collections.ObjectModel;
using System.Text;
using ClosedXML.Excel;
using dalnefen.Toolkit14;
using Newtonsoft.Json.Linq;
using ParallaxGalleryControl;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace WhisperUI;

/// <summary>An input file of the spreadsheet generator.</summary>
public class InputFileItem : DocumentFileItem
{
    public string FileType => Path.GetExtension(FilePath).TrimStart('.').ToUpperInvariant();

    /// <summary>A Segoe Fluent Icons glyph for the kind of file.</summary>
    public string FileIcon => FileType switch { "XLSX" or "XLS" or "CSV" => "\uE9F9", "PDF" => "\uEA90", _ => "\uE8A5" };
}

/// <summary>Makes a new .xlsx from input files and instructions: the LLM (the shared chat client) returns the
/// table as JSON, which ClosedXML writes as a workbook.</summary>
public class AIXLSXGeneratorPageViewModel : ViewModelBase
{
    /// <summary>
    /// AddPathsAsync checks every path's lowercased extension against this list, so paths passed in
    /// directly face the same filter as the picker.
    /// </summary>
    public static readonly string[] Extensions = [.. DocumentText.Extensions, ".xlsx", ".xls"];

    readonly ILLMChatClient chatClient;
    readonly ICustomEvent customEvent;
    string _generationInstructions, _outputFileName = "Generated", _statusMessage, _generatedXlsxPath;

    public RelativeProgressBar RelativeProgress { get; set; }
    public ObservableCollection<InputFileItem> InputFiles { get; } = new();

    public SimpleCommand PickFilesCommand { get; }
    public SimpleCommand ClearFilesCommand { get; }
    public SimpleCommand GenerateXLSXCommand { get; }
    public SimpleCommand SaveAsCommand { get; }

    public AIXLSXGeneratorPageViewModel(ILLMChatClient chatClient, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        this.chatClient = chatClient;
        this.customEvent = customEvent;
        PickFilesCommand = new SimpleCommand(async _ =>
        {
            var picker = new FileOpenPicker();
            GlobalApp.Initialize(picker);
            foreach (var type in Extensions) picker.FileTypeFilter.Add(type);
            await AddFilesAsync((await picker.PickMultipleFilesAsync()).ToList());
        });
        ClearFilesCommand = new SimpleCommand(_ => { InputFiles.Clear(); RaiseState(); });
        GenerateXLSXCommand = new SimpleCommand(async _ => await GenerateAsync());
        SaveAsCommand = new SimpleCommand(async _ =>
        {
            if (!HasGeneratedXlsx) return;
            if (await GlobalApp.PickSavePathAsync(OutputFileName.IfEmptyUse("Generated"), "Excel", ".xlsx") is { } path)
            {
                // This overwrites any file at the chosen path. The temporary workbook stays, so
                // Save As can be repeated.
                File.Copy(GeneratedXlsxPath, path, true);
                StatusMessage = string.Format(Extension.Translate("AITools_Saved"), path);
            }
        });
    }

    public string GenerationInstructions
    {
        get => _generationInstructions;
        // CanGenerate depends on this text, so it is re-raised only when the value actually
        // changed.
        set { if (Set(ref _generationInstructions, value)) RaisePropertyChanged(nameof(CanGenerate)); }
    }

    public string OutputFileName { get => _outputFileName; set => Set(ref _outputFileName, value); }
    public string StatusMessage { get => _statusMessage; set => Set(ref _statusMessage, value); }

    /// <summary>The workbook made by the last generation (a temporary file until saved).</summary>
    public string GeneratedXlsxPath
    {
        get => _generatedXlsxPath;
        // Every change also re-raises HasGeneratedXlsx and CanSave, which derive from this path.
        private set { Set(ref _generatedXlsxPath, value); RaiseState(); }
    }

    public bool HasInputFiles => InputFiles.Count > 0;
    public bool HasGeneratedXlsx => GeneratedXlsxPath != null;
    public bool CanGenerate => !IsBusy && GenerationInstructions.IsNotEmptyItems() && GenerationInstructions.Trim().Length > 0;
    public bool CanSave => HasGeneratedXlsx && !IsBusy;

    void RaiseState()
    {
        foreach (var name in new[] { nameof(HasInputFiles), nameof(HasGeneratedXlsx), nameof(CanGenerate), nameof(CanSave) })
            RaisePropertyChanged(name);
    }

    public Task AddFilesAsync(List<StorageFile> files) => AddPathsAsync(files.Select(f => f.Path));

    public async Task AddPathsAsync(IEnumerable<string> paths)
    {
        // A path whose extension is not in Extensions is skipped silently.
        foreach (var path in paths.Where(p => Extensions.Contains(Path.GetExtension(p).ToLowerInvariant())))
        {
            try
            {
                var extension = Path.GetExtension(path).ToLowerInvariant();
                // Spreadsheets and other documents use different readers. The read runs on the
                // thread pool so large files don't stall the UI.
                var text = await Task.Run(() => extension is ".xlsx" or ".xls" ? SpreadsheetText.Read(path) : DocumentText.Read(path));
                var item = new InputFileItem { FilePath = path, Size = new FileInfo(path).Length, Text = text };
                // The command captures this item, so each entry removes itself and then refreshes
                // the flags.
                item.RemoveCommand = new SimpleCommand(_ => { InputFiles.Remove(item); RaiseState(); });
                InputFiles.Add(item);
            }
            catch (Exception e)
            {
                // A failing file is skipped and the loop goes on. Each failure overwrites the
                // message, so only the last one stays visible.
                StatusMessage = $"{Path.GetFileName(path)}: {e.Message}";
            }
        }
        // Raised once after the whole batch rather than per file.
        RaiseState();
    }

    /// <summary>
    /// This sample shape is appended to the system prompt. ExtractJson and WriteWorkbook read
    /// exactly its keys: sheets, name, columns, rows.
    /// </summary>
    const string Format = "Reply with one JSON object only, in this form: {\"sheets\":[{\"name\":\"Sheet1\",\"columns\":[\"A\",\"B\"],\"rows\":[[1,\"x\"]]}]}.";

    public async Task GenerateAsync()
    {
        if (!CanGenerate) return;
        using var busy = MakeBusy();
        using var op = customEvent.StartOp("AIXLSXGeneratorPageViewModel_Generate");
        // Raised after MakeBusy so that CanGenerate and CanSave are re-read along with the busy
        // state.
        RaiseState();
        RelativeProgress?.Start();
        var request = new StringBuilder().AppendLine($"Instructions: {GenerationInstructions.Trim()}");
        // Each file becomes a "--- name" line followed by its extracted text, with a blank line
        // between files, all after the instructions line.
        foreach (var file in InputFiles) request.AppendLine().AppendLine($"--- {file.FileName}").AppendLine(file.Text);
        try
        {
            var reply = await chatClient.AskAsync([new("system", "You make spreadsheets from the user's files and instructions. " + Format), new("user", request.ToString())]);
            // The GUID suffix gives each generation its own temporary file; for OutputFileName
            // "Report" the name is "Report-" plus 32 hex digits plus ".xlsx".
            var path = Path.Combine(Path.GetTempPath(), $"{OutputFileName.IfEmptyUse("Generated")}-{Guid.NewGuid():N}.xlsx");
            WriteWorkbook(ExtractJson(reply), path);
            // Set only after the workbook is written, so a failed reply leaves the previous result
            // in place.
            GeneratedXlsxPath = path;
            StatusMessage = Extension.Translate("AITools_Generated");
        }
        catch (Exception e)
        {
            // Any failure, including a reply without a table or with malformed JSON, becomes the
            // status text and is tracked.
            StatusMessage = e.Message;
            e.TrackError();
        }
        finally
        {
            RelativeProgress?.Stop();
        }
        RaiseState();
    }

    /// <summary>The JSON object in an LLM reply: from its first "{" to its last "}" (replies often wrap it in prose or a code block).</summary>
    public static JObject ExtractJson(string reply)
    {
        var start = reply.IndexOf('{');
        var end = reply.LastIndexOf('}');
        if (start < 0 || end < start) throw new FormatException(Extension.Translate("AITools_NoTable"));
        // For a reply of "Sure!" followed by a json code block holding {"sheets":[]}, the slice is
        // {"sheets":[]}. Without any "{", or with the last "}" before the first "{", a
        // FormatException is thrown instead.
        return JObject.Parse(reply[start..(end + 1)]);
    }

    /// <summary>Writes the sheets of the JSON table: a header row of the columns, then the rows (numbers stay numbers).</summary>
    public static void WriteWorkbook(JObject table, string path)
    {
        using var workbook = new XLWorkbook();
        // A missing "sheets" key throws FormatException; a "sheets" value that is not an array
        // fails the cast.
        foreach (var sheet in (JArray)table["sheets"] ?? throw new FormatException(Extension.Translate("AITools_NoTable")))
        {
            // An unnamed sheet takes the next number: with two sheets already added, it becomes
            // "Sheet3".
            var worksheet = workbook.AddWorksheet(((string)sheet["name"]).IfEmptyUse($"Sheet{workbook.Worksheets.Count + 1}"));
            var columns = ((JArray)sheet["columns"] ?? new JArray()).Select(c => (string)c).ToList();
            for (var c = 0; c < columns.Count; c++) worksheet.Cell(1, c + 1).Value = columns[c];
            // Data starts on row 2 under the header, or on row 1 when there are no columns.
            var r = columns.Count > 0 ? 2 : 1;
            foreach (JArray row in (JArray)sheet["rows"] ?? new JArray())
            {
                for (var c = 0; c < row.Count; c++)
                {
                    var cell = worksheet.Cell(r, c + 1);
                    // Integers and floats both become doubles, so Excel stores them as numbers.
                    // Booleans stay booleans, and any other token is written as a string.
                    if (row[c].Type is JTokenType.Integer or JTokenType.Float) cell.Value = (double)row[c];
                    else if (row[c].Type == JTokenType.Boolean) cell.Value = (bool)row[c];
                    else cell.Value = (string)row[c];
                }
                r++;
            }
            // Bold is set only when a header row was written.
            if (columns.Count > 0) worksheet.Row(1).Style.Font.Bold = true;
        }
        workbook.SaveAs(path);
    }
}
