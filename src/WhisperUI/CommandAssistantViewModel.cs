using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using ParallaxGalleryControl;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI;

public class PowerShellChatMessage : AIChatMessage { }
public class SSHChatMessage : AIChatMessage { }

/// <summary>The command assistants: a task described in words becomes a shell command proposed by the LLM (the shared
/// chat client); the user runs it (its output joins the chat), copies it or cancels it.</summary>
public abstract class CommandAssistantViewModel<TMessage> : ViewModelBase where TMessage : AIChatMessage, new()
{
    readonly ILLMChatClient chatClient;
    readonly ICustomEvent customEvent;
    CancellationTokenSource _cancel;
    string _userInput, _generatedCommand;
    bool _showCommandPreview;

    public Action ScrollToBottomCallback { get; set; }
    public RelativeProgressBar RelativeProgress { get; set; }
    public ObservableCollection<TMessage> ChatMessages { get; } = new();

    public SimpleCommand GenerateCommandCommand { get; }
    public SimpleCommand ExecuteCommandCommand { get; }
    public SimpleCommand CopyCommandCommand { get; }
    public SimpleCommand CancelCommandCommand { get; }
    public SimpleCommand ClearHistoryCommand { get; }

    /// <summary>The shell and system the commands are for, as the LLM is told, e.g. "PowerShell 7 on Windows".</summary>
    protected abstract string ShellDescription { get; }

    /// <summary>Runs the command; returns its output (errors included).</summary>
    protected abstract Task<string> RunAsync(string command, CancellationToken cancellation);

    protected CommandAssistantViewModel(ILLMChatClient chatClient, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        this.chatClient = chatClient;
        this.customEvent = customEvent;
        GenerateCommandCommand = new SimpleCommand(async _ => await GenerateCommandAsync());
        ExecuteCommandCommand = new SimpleCommand(async _ => await ExecuteCommandAsync());
        CopyCommandCommand = new SimpleCommand(_ =>
        {
            var package = new DataPackage();
            package.SetText(GeneratedCommand ?? "");
            Clipboard.SetContent(package);
        });
        CancelCommandCommand = new SimpleCommand(_ =>
        {
            _cancel?.Cancel();
            ShowCommandPreview = false;
        });
        ClearHistoryCommand = new SimpleCommand(_ => ChatMessages.Clear());
        PropertyChanged += (s, e) => { if (e.PropertyName == nameof(IsBusy)) RaisePropertyChanged(nameof(IsNotBusy)); };
    }

    public string UserInput { get => _userInput; set => Set(ref _userInput, value); }
    public string GeneratedCommand { get => _generatedCommand; set => Set(ref _generatedCommand, value); }
    public bool ShowCommandPreview { get => _showCommandPreview; set => Set(ref _showCommandPreview, value); }
    public bool IsNotBusy => !IsBusy;

    protected void Say(string role, string content)
    {
        ChatMessages.Add(new TMessage { Role = role, Content = content, Timestamp = DateTime.Now.ToString("t") });
        ScrollToBottomCallback?.Invoke();
    }

    /// <summary>Why no command can be made or run now (e.g. not connected), or null.</summary>
    protected virtual string NotReadyReason => null;

    public async Task GenerateCommandAsync()
    {
        var task = UserInput?.Trim();
        if (task.IsEmptyItems() || IsBusy) return;
        if (NotReadyReason is string reason) { Say("tool", reason); return; }
        UserInput = string.Empty;
        var turns = new List<ChatTurn> { new("system", $"You turn the user's task into one {ShellDescription} command. "
            + "Reply with the command only, in a ``` code block; prefer safe, read-only commands unless the task asks for changes.") };
        turns.AddRange(ChatMessages.Where(m => m.Role != "tool").Select(m => new ChatTurn(m.Role, m.Content)));
        turns.Add(new ChatTurn("user", task));
        Say("user", task);
        using var busy = MakeBusy();
        using var op = customEvent.StartOp(GetType().Name + "_Generate");
        _cancel = new CancellationTokenSource();
        RelativeProgress?.Start();
        try
        {
            GeneratedCommand = LLMText.ExtractCode(await chatClient.AskAsync(turns, _cancel.Token));
            Say("assistant", GeneratedCommand);
            ShowCommandPreview = GeneratedCommand.IsNotEmptyItems();
        }
        catch (OperationCanceledException) { }
        catch (Exception e) { Say("tool", e.Message); }
        finally { RelativeProgress?.Stop(); }
    }

    public async Task ExecuteCommandAsync()
    {
        if (GeneratedCommand.IsEmptyItems() || IsBusy) return;
        if (NotReadyReason is string reason) { Say("tool", reason); return; }
        using var busy = MakeBusy();
        using var op = customEvent.StartOp(GetType().Name + "_Execute");
        ShowCommandPreview = false;
        _cancel = new CancellationTokenSource();
        try
        {
            var output = await RunAsync(GeneratedCommand, _cancel.Token);
            Say("tool", output.TrimEnd().IfEmptyUse(Extension.Translate("AITools_NoOutput")));
        }
        catch (OperationCanceledException) { Say("tool", Extension.Translate("AITools_Cancelled")); }
        catch (Exception e) { Say("tool", e.Message); }
    }
}
