/*
 * Drives document question-and-answer pages, with one generic base and three subclasses for a
 * document kind each. OpenAsync checks the extension, reads the text on a worker thread and hands
 * it to AddDocument; several documents can be open at once. AskQuestionAsync sends the chat client
 * a system turn holding every open document's text, then the earlier chat, then the new question,
 * and appends either the answer or the error message to ChatMessages. RaiseState re-announces the
 * derived flags after each change, and each subclass adds its own aliases under kind-specific
 * names.
 */
using System.Collections.ObjectModel;
using System.Text;
using dalnefen.Toolkit14;
using ParallaxGalleryControl;
using Windows.Storage;

namespace WhisperUI;

/// <summary>A document opened in a Q&A page: its name, size and text.</summary>
public class DocumentFileItem
{
    public string FilePath { get; set; }
    public string FileName => Path.GetFileName(FilePath);
    public long Size { get; set; }
    /// <summary>
    /// Under 1 MiB the size is shown in KB, otherwise in MB, with at most one decimal: 1536 bytes
    /// gives "1.5 KB" and 3,145,728 gives "3 MB".
    /// </summary>
    public string DisplaySize => Size < 1024 * 1024 ? $"{Size / 1024.0:0.#} KB" : $"{Size / 1024.0 / 1024.0:0.#} MB";
    public string Text { get; set; }

    /// <summary>Removes the document from its page.</summary>
    public SimpleCommand RemoveCommand { get; set; }
}

/// <summary>
/// Empty subclasses that give each page kind its own item and message types.
/// </summary>
public class PPTXFileItem : DocumentFileItem { }
public class DOCXFileItem : DocumentFileItem { }
public class XLSXFileItem : DocumentFileItem { }

public class PPTXQnAChatMessage : AIChatMessage { }
public class DOCXQnAChatMessage : AIChatMessage { }
public class XLSXQnAChatMessage : AIChatMessage { }

/// <summary>The document Q&A pages: open documents, ask questions answered from their text by the LLM (the shared
/// chat client), export the chat.</summary>
public abstract class DocumentQnAViewModel<TMessage, TFile> : ViewModelBase
    where TMessage : AIChatMessage, new()
    where TFile : DocumentFileItem, new()
{
    readonly ILLMChatClient chatClient;
    readonly ICustomEvent customEvent;
    string _currentQuestion, _statusMessage;

    public Action ScrollToBottomCallback { get; set; }
    public Func<XamlRoot> GetXamlRootCallback { get; set; }
    public RelativeProgressBar AskProgressBar { get; set; }

    public ObservableCollection<TMessage> ChatMessages { get; } = new();
    public ObservableCollection<TFile> Files { get; } = new();

    public SimpleCommand AskQuestionCommand { get; }
    public SimpleCommand ClearChatCommand { get; }
    public SimpleCommand ExportChatCommand { get; }
    public SimpleCommand PickCommand { get; }
    public SimpleCommand CloseCommand { get; }

    /// <summary>The file types the page opens, e.g. ".pptx".</summary>
    protected abstract string[] Extensions { get; }

    /// <summary>What the documents are called in the instructions, e.g. "PowerPoint presentation".</summary>
    protected abstract string DocumentKind { get; }

    protected DocumentQnAViewModel(ILLMChatClient chatClient, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        this.chatClient = chatClient;
        this.customEvent = customEvent;
        AskQuestionCommand = new SimpleCommand(async _ => await AskQuestionAsync());
        // Only HasChatMessages is re-announced, because clearing the chat leaves the open
        // documents and the question unchanged.
        ClearChatCommand = new SimpleCommand(_ => { ChatMessages.Clear(); RaisePropertyChanged(nameof(HasChatMessages)); });
        ExportChatCommand = new SimpleCommand(async _ => await ExportChatAsync());
        PickCommand = new SimpleCommand(async file => await PickAsync(file as StorageFile));
        // Resets the page to its empty state, with no documents, no chat and no status, then
        // refreshes all derived flags.
        CloseCommand = new SimpleCommand(_ =>
        {
            Files.Clear();
            ChatMessages.Clear();
            StatusMessage = string.Empty;
            RaiseState();
        });
    }

    public string CurrentQuestion
    {
        get => _currentQuestion;
        // CanAskQuestion depends on the question, so it is re-announced only when Set reports a
        // real change.
        set { if (Set(ref _currentQuestion, value)) RaisePropertyChanged(nameof(CanAskQuestion)); }
    }

    public string StatusMessage { get => _statusMessage; set => Set(ref _statusMessage, value); }

    public bool IsLoaded => Files.Count > 0;
    public bool HasChatMessages => ChatMessages.Count > 0;
    /// <summary>
    /// A question made only of whitespace is refused by the Trim check, and nothing can be asked
    /// while a request or an open is running.
    /// </summary>
    public bool CanAskQuestion => IsLoaded && !IsBusy && CurrentQuestion.IsNotEmptyItems() && CurrentQuestion.Trim().Length > 0;

    protected virtual void RaiseState()
    {
        RaisePropertyChanged(nameof(IsLoaded));
        RaisePropertyChanged(nameof(CanAskQuestion));
        RaisePropertyChanged(nameof(HasChatMessages));
    }

    public override Task LoadAsync()
    {
        // Keeps the current status when documents are already open, and shows the opening prompt
        // otherwise.
        StatusMessage = IsLoaded ? StatusMessage : Extension.Translate("AITools_OpenToStart");
        return Task.CompletedTask;
    }

    /// <summary>The text of a document of the page's kind.</summary>
    protected virtual string ReadText(string path) => DocumentText.Read(path);

    /// <summary>Opens a document: its text is read and the questions are answered from it.</summary>
    public async Task OpenAsync(string path)
    {
        // The comparison is made in lower case, so "Deck.PPTX" is accepted by the ".pptx" page.
        if (!Extensions.Contains(Path.GetExtension(path).ToLowerInvariant()))
        {
            StatusMessage = string.Format(Extension.Translate("AITools_Unsupported"), Path.GetFileName(path), string.Join(", ", Extensions));
            return;
        }
        using var busy = MakeBusy();
        try
        {
            // The text is read on a worker thread so the page stays responsive. If reading throws,
            // the document is not added.
            AddDocument(new TFile { FilePath = path, Size = new FileInfo(path).Length, Text = await Task.Run(() => ReadText(path)) });
        }
        catch (Exception e)
        {
            StatusMessage = e.Message;
            e.TrackError();
        }
        // Runs on both success and failure, so IsLoaded and CanAskQuestion follow the result.
        RaiseState();
    }

    /// <summary>Adds a document whose text has been read.</summary>
    protected void AddDocument(TFile item)
    {
        // The command captures this item, so each row removes only itself.
        item.RemoveCommand = new SimpleCommand(_ => { Files.Remove(item); RaiseState(); });
        Files.Add(item);
        // Reports the file name and the length of its text in characters.
        StatusMessage = string.Format(Extension.Translate("AITools_Opened"), item.FileName, item.Text.Length);
        RaiseState();
    }

    async Task PickAsync(StorageFile file)
    {
        // A file handed in (for example, a dropped file) is used directly; otherwise a picker asks
        // for one. A cancelled picker gives null, and nothing is opened.
        if ((file?.Path ?? await GlobalApp.PickFilePathAsync(Extensions)) is { } path) await OpenAsync(path);
    }

    /// <summary>
    /// Time stamps use the short time pattern of the current culture.
    /// </summary>
    static TMessage Message(string role, string content) => new() { Role = role, Content = content, Timestamp = DateTime.Now.ToString("t") };

    /// <summary>Instructions with the documents' text for the LLM.</summary>
    protected virtual string Instructions() =>
        $"You answer questions about the {DocumentKind} below. Answer from its content only; say so when it does not tell.\n\n"
        + string.Join("\n\n", Files.Select(f => $"--- {f.FileName}\n{f.Text}"));

    public async Task AskQuestionAsync()
    {
        if (!CanAskQuestion) return;
        var question = CurrentQuestion.Trim();
        // The box is cleared at once, before the request, so the user can type the next question
        // while waiting.
        CurrentQuestion = string.Empty;
        // The turns are built before the new message is added to ChatMessages, so the question is
        // sent once, as the last turn.
        var turns = new List<ChatTurn> { new("system", Instructions()) };
        // Messages with the "tool" role hold earlier errors; they stay on screen but are left out
        // of what is sent.
        turns.AddRange(ChatMessages.Where(m => m.Role != "tool").Select(m => new ChatTurn(m.Role, m.Content)));
        turns.Add(new ChatTurn("user", question));
        ChatMessages.Add(Message("user", question));
        RaiseState();
        ScrollToBottomCallback?.Invoke();
        using var busy = MakeBusy();
        // The operation is named after the concrete page type, for example
        // "AIPPTXQnAPageViewModel_Ask", and it ends when the method returns.
        using var op = customEvent.StartOp(GetType().Name + "_Ask");
        AskProgressBar?.Start();
        try
        {
            ChatMessages.Add(Message("assistant", (await chatClient.AskAsync(turns)).Trim()));
        }
        catch (Exception e)
        {
            // A failed request shows its message in the chat as a "tool" message, which later
            // questions leave out.
            ChatMessages.Add(Message("tool", e.Message));
            e.TrackError();
        }
        finally
        {
            AskProgressBar?.Stop();
            RaiseState();
            ScrollToBottomCallback?.Invoke();
        }
    }

    /// <summary>The chat as text: one block per message with its header and time.</summary>
    public string ExportText()
    {
        var text = new StringBuilder();
        foreach (var file in Files) text.AppendLine($"# {file.FileName}");
        // Each message becomes a blank line, a header line with its time, and its content, after
        // one "# name" line per open document.
        foreach (var message in ChatMessages) text.AppendLine().AppendLine($"{message.Header} ({message.Timestamp}):").AppendLine(message.Content);
        return text.ToString();
    }

    async Task ExportChatAsync()
    {
        if (!HasChatMessages) return;
        // The suggested file name comes from the first document, for example "Report Q&A" for
        // Report.docx, or "chat Q&A" when none is open. A cancelled dialog writes nothing.
        if (await GlobalApp.PickSavePathAsync(Path.GetFileNameWithoutExtension(Files.FirstOrDefault()?.FileName ?? "chat") + " Q&A", "Text", ".txt") is { } path)
        {
            await File.WriteAllTextAsync(path, ExportText());
            StatusMessage = string.Format(Extension.Translate("AITools_Exported"), path);
        }
    }
}

public class AIPPTXQnAPageViewModel(ILLMChatClient chatClient, ICustomEvent customEvent)
    : DocumentQnAViewModel<PPTXQnAChatMessage, PPTXFileItem>(chatClient, customEvent)
{
    protected override string[] Extensions => [".pptx"];
    protected override string DocumentKind => "PowerPoint presentation";
    /// <summary>
    /// These aliases expose the base state under the names the page's bindings use; the RaiseState
    /// override keeps them announced along with it.
    /// </summary>
    public bool IsPPTXLoaded => IsLoaded;
    public ObservableCollection<PPTXFileItem> PPTXFiles => Files;
    public SimpleCommand PickPPTXCommand => PickCommand;
    protected override void RaiseState() { base.RaiseState(); RaisePropertyChanged(nameof(IsPPTXLoaded)); }
}

public class AIDOCXQnAPageViewModel(ILLMChatClient chatClient, ICustomEvent customEvent)
    : DocumentQnAViewModel<DOCXQnAChatMessage, DOCXFileItem>(chatClient, customEvent)
{
    protected override string[] Extensions => [".docx"];
    protected override string DocumentKind => "Word document";
    public bool IsDOCXLoaded => IsLoaded;
    public ObservableCollection<DOCXFileItem> DOCXFiles => Files;
    public SimpleCommand PickDOCXCommand => PickCommand;
    protected override void RaiseState() { base.RaiseState(); RaisePropertyChanged(nameof(IsDOCXLoaded)); }
}

public class AIXLSXQnAPageViewModel(ILLMChatClient chatClient, ICustomEvent customEvent)
    : DocumentQnAViewModel<XLSXQnAChatMessage, XLSXFileItem>(chatClient, customEvent)
{
    /// <summary>
    /// Both spreadsheet extensions are read by SpreadsheetText instead of the base DocumentText
    /// reader.
    /// </summary>
    protected override string[] Extensions => [".xlsx", ".xls"];
    protected override string DocumentKind => "spreadsheet (each sheet as tab-separated rows)";
    public bool IsXLSXLoaded => IsLoaded;
    public ObservableCollection<XLSXFileItem> XLSXFiles => Files;
    public SimpleCommand PickXLSXCommand => PickCommand;
    protected override void RaiseState() { base.RaiseState(); RaisePropertyChanged(nameof(IsXLSXLoaded)); }
    protected override string ReadText(string path) => SpreadsheetText.Read(path);
}
