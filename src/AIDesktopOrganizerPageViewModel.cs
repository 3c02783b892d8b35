using System.Collections.ObjectModel;
using System.Text;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json.Linq;
using ParallaxGalleryControl;
using Windows.UI;

namespace WhisperUI;

public class OrganizerChatMessage : AIChatMessage { }

/// <summary>A scanned file with the category its extension puts it in.</summary>
public class FileOrganizationItem
{
    public string FullPath { get; set; }
    public string FileName => Path.GetFileName(FullPath);
    public string Category { get; set; }
    public long Size { get; set; }
    public string SizeDisplay => Size < 1024 * 1024 ? $"{Size / 1024.0:0.#} KB" : $"{Size / 1024.0 / 1024.0:0.#} MB";
}

/// <summary>A move the plan proposes: the file into a folder under the organised folder.</summary>
public class PlannedOperation : ViewModelBase
{
    bool _isSelected = true;
    string _status = "planned";

    public string SourcePath { get; set; }
    public string FileName => Path.GetFileName(SourcePath);
    public string DestinationFolder { get; set; }
    public string Reason { get; set; }

    /// <summary>Where the file went when the plan ran.</summary>
    public string MovedTo { get; set; }

    public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }

    /// <summary>"planned", "done" or "failed".</summary>
    public string Status
    {
        get => _status;
        set { if (Set(ref _status, value)) { RaisePropertyChanged(nameof(StatusIcon)); RaisePropertyChanged(nameof(StatusColor)); } }
    }

    public string StatusIcon => Status switch { "done" => "\uE73E", "failed" => "\uE711", _ => "\uE8AB" };

    public Brush StatusColor => new SolidColorBrush(Status switch
    {
        "done" => Color.FromArgb(255, 16, 124, 16),
        "failed" => Color.FromArgb(255, 196, 43, 28),
        _ => Color.FromArgb(255, 128, 128, 128),
    });
}

/// <summary>Organises a folder: scans its files, asks the LLM (the shared chat client) for a plan of moves into
/// sub-folders, runs the chosen moves and can undo the last run.</summary>
public class AIDesktopOrganizerPageViewModel : ViewModelBase
{
    static readonly Dictionary<string, string[]> Categories = new()
    {
        ["Images"] = [".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".heic", ".svg", ".tif", ".tiff"],
        ["Documents"] = [".pdf", ".doc", ".docx", ".txt", ".md", ".rtf", ".odt", ".xls", ".xlsx", ".csv", ".ppt", ".pptx"],
        ["Videos"] = [".mp4", ".mkv", ".mov", ".avi", ".wmv", ".webm"],
        ["Music"] = [".mp3", ".wav", ".flac", ".aac", ".ogg", ".m4a"],
        ["Archives"] = [".zip", ".rar", ".7z", ".tar", ".gz"],
        ["Installers"] = [".exe", ".msi", ".msix", ".appx"],
        ["Code"] = [".cs", ".py", ".js", ".ts", ".html", ".css", ".json", ".xml", ".sh", ".ps1"],
        ["Shortcuts"] = [".lnk", ".url"],
    };

    readonly ILLMChatClient chatClient;
    readonly ICustomEvent customEvent;
    CancellationTokenSource _cancel;
    List<PlannedOperation> _lastRun;
    string _selectedFolderPath, _userInstruction, _statusMessage, _planSummary;
    bool _includeSubfolders, _showProgress;
    double _progressValue, _progressMax = 1;

    public RelativeProgressBar RelativeProgress { get; set; }
    public Func<XamlRoot> GetXamlRootCallback { get; set; }
    public Action ScrollToBottomCallback { get; set; }

    public ObservableCollection<FileOrganizationItem> ScannedFiles { get; } = new();
    public ObservableCollection<PlannedOperation> PlannedOperations { get; } = new();
    public ObservableCollection<OrganizerChatMessage> ChatMessages { get; } = new();

    public SimpleCommand SelectFolderCommand { get; }
    public SimpleCommand BrowseDesktopCommand { get; }
    public SimpleCommand ScanFolderCommand { get; }
    public SimpleCommand GeneratePlanCommand { get; }
    public SimpleCommand ExecutePlanCommand { get; }
    public SimpleCommand UndoLastCommand { get; }
    public SimpleCommand CancelCommand { get; }
    public SimpleCommand ClearCommand { get; }
    public SimpleCommand SelectAllCommand { get; }
    public SimpleCommand DeselectAllCommand { get; }

    public AIDesktopOrganizerPageViewModel(ILLMChatClient chatClient, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        this.chatClient = chatClient;
        this.customEvent = customEvent;
        SelectFolderCommand = new SimpleCommand(async _ =>
        {
            if (await GlobalApp.PickFolderPathAsync() is { } folder)
            {
                SelectedFolderPath = folder;
                await ScanAsync();
            }
        });
        BrowseDesktopCommand = new SimpleCommand(async _ =>
        {
            SelectedFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            await ScanAsync();
        });
        ScanFolderCommand = new SimpleCommand(async _ => await ScanAsync());
        GeneratePlanCommand = new SimpleCommand(async _ => await GeneratePlanAsync());
        ExecutePlanCommand = new SimpleCommand(_ => ExecutePlan());
        UndoLastCommand = new SimpleCommand(_ => UndoLast());
        CancelCommand = new SimpleCommand(_ => _cancel?.Cancel());
        ClearCommand = new SimpleCommand(_ =>
        {
            ChatMessages.Clear();
            PlannedOperations.Clear();
            PlanSummary = string.Empty;
            RaiseState();
        });
        SelectAllCommand = new SimpleCommand(_ => { foreach (var op in PlannedOperations) op.IsSelected = true; });
        DeselectAllCommand = new SimpleCommand(_ => { foreach (var op in PlannedOperations) op.IsSelected = false; });
    }

    public string SelectedFolderPath { get => _selectedFolderPath; set => Set(ref _selectedFolderPath, value); }
    public string UserInstruction { get => _userInstruction; set => Set(ref _userInstruction, value); }
    public bool IncludeSubfolders { get => _includeSubfolders; set => Set(ref _includeSubfolders, value); }
    public string StatusMessage { get => _statusMessage; set => Set(ref _statusMessage, value); }
    public string PlanSummary { get => _planSummary; set => Set(ref _planSummary, value); }
    public bool ShowProgress { get => _showProgress; set => Set(ref _showProgress, value); }
    public double ProgressValue { get => _progressValue; set => Set(ref _progressValue, value); }
    public double ProgressMax { get => _progressMax; set => Set(ref _progressMax, value); }

    public bool HasPlan => PlannedOperations.Count > 0;
    public bool CanUndo => _lastRun?.Count > 0;
    public string FileCountDisplay => string.Format(Extension.Translate("AITools_FileCount"), ScannedFiles.Count);
    public string OperationCountDisplay => string.Format(Extension.Translate("AITools_OperationCount"), PlannedOperations.Count(o => o.IsSelected), PlannedOperations.Count);

    void RaiseState()
    {
        foreach (var name in new[] { nameof(HasPlan), nameof(CanUndo), nameof(FileCountDisplay), nameof(OperationCountDisplay) })
            RaisePropertyChanged(name);
    }

    void Say(string role, string content)
    {
        ChatMessages.Add(new OrganizerChatMessage { Role = role, Content = content, Timestamp = DateTime.Now.ToString("t") });
        ScrollToBottomCallback?.Invoke();
    }

    public static string CategoryOf(string path) =>
        Categories.FirstOrDefault(c => c.Value.Contains(Path.GetExtension(path).ToLowerInvariant())).Key ?? "Other";

    public async Task ScanAsync()
    {
        if (!Directory.Exists(SelectedFolderPath)) return;
        using var busy = MakeBusy();
        ScannedFiles.Clear();
        PlannedOperations.Clear();
        var files = await Task.Run(() => Directory.GetFiles(SelectedFolderPath, "*", IncludeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
            .Select(p => new FileInfo(p)).Where(f => !f.Attributes.HasFlag(System.IO.FileAttributes.Hidden)).ToList());
        foreach (var file in files.OrderBy(f => f.Name))
            ScannedFiles.Add(new FileOrganizationItem { FullPath = file.FullName, Category = CategoryOf(file.Name), Size = file.Length });
        StatusMessage = FileCountDisplay;
        RaiseState();
    }

    public async Task GeneratePlanAsync()
    {
        if (ScannedFiles.Count == 0 || IsBusy) return;
        using var busy = MakeBusy();
        using var op = customEvent.StartOp("AIDesktopOrganizerPageViewModel_GeneratePlan");
        _cancel = new CancellationTokenSource();
        var instruction = UserInstruction.IfEmptyUse(Extension.Translate("AITools_DefaultOrganize"));
        Say("user", instruction);
        var request = new StringBuilder().AppendLine(instruction).AppendLine().AppendLine("Files (name, category, size):");
        foreach (var file in ScannedFiles) request.AppendLine($"{Path.GetRelativePath(SelectedFolderPath, file.FullPath)}, {file.Category}, {file.SizeDisplay}");
        RelativeProgress?.Start();
        try
        {
            var reply = await chatClient.AskAsync([new("system", "You organise a folder's files into sub-folders as the user asks. "
                + "Reply with one JSON object only: {\"summary\":\"...\",\"operations\":[{\"file\":\"name as listed\",\"destination\":\"Sub folder\",\"reason\":\"...\"}]}."),
                new("user", request.ToString())], _cancel.Token);
            SetPlan(AIXLSXGeneratorPageViewModel.ExtractJson(reply));
            Say("assistant", PlanSummary);
        }
        catch (OperationCanceledException) { Say("tool", Extension.Translate("AITools_Cancelled")); }
        catch (Exception e) { Say("tool", e.Message); }
        finally { RelativeProgress?.Stop(); }
    }

    /// <summary>The plan's moves of files that were scanned, into folders under the organised one.</summary>
    void SetPlan(JObject plan)
    {
        PlannedOperations.Clear();
        foreach (var operation in (JArray)plan["operations"] ?? new JArray())
        {
            var file = ScannedFiles.FirstOrDefault(f => Path.GetRelativePath(SelectedFolderPath, f.FullPath) == (string)operation["file"] || f.FileName == (string)operation["file"]);
            var destination = ((string)operation["destination"] ?? "").Trim().Trim('/', '\\');
            if (file == null || destination.Length == 0 || Path.IsPathRooted(destination) || destination.Split('/', '\\').Contains("..")) continue;
            var item = new PlannedOperation { SourcePath = file.FullPath, DestinationFolder = destination, Reason = (string)operation["reason"] };
            item.PropertyChanged += (s, e) => RaisePropertyChanged(nameof(OperationCountDisplay));
            PlannedOperations.Add(item);
        }
        PlanSummary = ((string)plan["summary"]).IfEmptyUse(OperationCountDisplay);
        RaiseState();
    }

    /// <summary>Moves the selected files; a name already taken in the destination gets a number.</summary>
    public void ExecutePlan()
    {
        var chosen = PlannedOperations.Where(o => o.IsSelected && o.Status == "planned").ToList();
        if (chosen.Count == 0) return;
        ShowProgress = true;
        ProgressMax = chosen.Count;
        ProgressValue = 0;
        _lastRun = new();
        foreach (var operation in chosen)
        {
            try
            {
                var folder = Path.Combine(SelectedFolderPath, operation.DestinationFolder);
                Directory.CreateDirectory(folder);
                operation.MovedTo = FreeName(Path.Combine(folder, operation.FileName));
                File.Move(operation.SourcePath, operation.MovedTo);
                operation.Status = "done";
                _lastRun.Add(operation);
            }
            catch (Exception e)
            {
                operation.Status = "failed";
                operation.Reason = e.Message;
            }
            ProgressValue++;
        }
        ShowProgress = false;
        Say("tool", string.Format(Extension.Translate("AITools_Moved"), _lastRun.Count, chosen.Count));
        RaiseState();
    }

    /// <summary>Moves the files of the last run back where they were.</summary>
    public void UndoLast()
    {
        if (!CanUndo) return;
        var undone = 0;
        foreach (var operation in _lastRun.AsEnumerable().Reverse())
        {
            if (!File.Exists(operation.MovedTo) || File.Exists(operation.SourcePath)) continue;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(operation.SourcePath));
                File.Move(operation.MovedTo, operation.SourcePath);
            }
            catch (Exception e)
            {
                operation.Status = "failed";
                operation.Reason = e.Message;
                continue;
            }
            operation.Status = "planned";
            undone++;
        }
        _lastRun = null;
        Say("tool", string.Format(Extension.Translate("AITools_Undone"), undone));
        RaiseState();
    }

    static string FreeName(string path)
    {
        var name = Path.GetFileNameWithoutExtension(path);
        var extension = Path.GetExtension(path);
        for (var i = 1; File.Exists(path); i++) path = Path.Combine(Path.GetDirectoryName(path), $"{name} ({i}){extension}");
        return path;
    }
}
