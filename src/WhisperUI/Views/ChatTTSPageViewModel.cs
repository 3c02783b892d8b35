using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>A TTS project: texts as blocks (typed one by one, or broken down from a longer text), speech made for each,
/// arranged on a timeline, saved as a project.</summary>
[Singleton]
public class ChatTTSPageViewModel : ViewModelBase
{
    readonly ICustomEvent customEvent;
    CancellationTokenSource _cancel;

    public IWindowAccessor WindowAccessor { get; }

    public IMediaPlayerInstance MediaPlayerInstance { get; }

    public Func<XamlRoot> GetXamlRootCallback;

    /// <summary>Rebuilds the page's block controls from Messages.</summary>
    public Action UpdateRootList;

    public ObservableCollection<TTSMessageBlock> Messages { get; } = new();

    public SimpleCommand SendCommand { get; }
    public SimpleCommand BreakdownCommand { get; }
    public SimpleCommand GenerateAllCommand { get; }
    public SimpleCommand RefreshCommand { get; }
    public SimpleCommand SaveProjectCommand { get; }
    public SimpleCommand StopRespondingCommand { get; }

    public ChatTTSPageViewModel(ICustomEvent customEvent, IWindowAccessor windowAccessor, IMediaPlayerInstance mediaPlayerInstance)
    {
        this.customEvent = customEvent;
        WindowAccessor = windowAccessor;
        MediaPlayerInstance = mediaPlayerInstance;
        SendCommand = new SimpleCommand(async _ => await SendAsync());
        BreakdownCommand = new SimpleCommand(_ => Breakdown());
        GenerateAllCommand = new SimpleCommand(async _ => await GenerateAllAsync());
        RefreshCommand = new SimpleCommand(_ => UpdateRootList?.Invoke());
        SaveProjectCommand = new SimpleCommand(_ => SelectedItem?.Save(Messages));
        StopRespondingCommand = new SimpleCommand(_ => _cancel?.Cancel());
    }

    TTSProjectViewModel _selectedItem;
    /// <summary>The open project; setting it shows its blocks.</summary>
    public TTSProjectViewModel SelectedItem
    {
        get => _selectedItem;
        set
        {
            if (!Set(ref _selectedItem, value)) return;
            Messages.Clear();
            foreach (var block in value?.Project.Blocks ?? new()) Messages.Add(block);
            RaisePropertyChanged(nameof(ProjectName));
            RaisePropertyChanged(nameof(IsReady));
            UpdateRootList?.Invoke();
        }
    }

    public string ProjectName
    {
        get => SelectedItem?.Project.Name;
        set { if (SelectedItem != null) SelectedItem.Project.Name = value; }
    }

    string _inputMessage;
    public string InputMessage { get => _inputMessage; set => Set(ref _inputMessage, value); }

    bool _isResponding;
    public bool IsResponding
    {
        get => _isResponding;
        set { if (Set(ref _isResponding, value)) RaisePropertyChanged(nameof(IsReady)); }
    }

    public bool IsReady => SelectedItem != null && !IsResponding;

    /// <summary>Opens the project saved last (or a new one) unless one is open.</summary>
    public override Task LoadAsync()
    {
        SelectedItem ??= TTSProjectViewModel.OpenLatest();
        return Task.CompletedTask;
    }

    /// <summary>The typed text becomes a block, and its speech is made.</summary>
    public async Task SendAsync()
    {
        if (InputMessage.IsEmptyItems() || !IsReady) return;
        var block = new TTSMessageBlock { Message = InputMessage.Trim() };
        InputMessage = null;
        Messages.Add(block);
        UpdateRootList?.Invoke();
        await GenerateAsync(new[] { block });
    }

    /// <summary>The typed text becomes a block per sentence or line; their speech is made with Generate all.</summary>
    public void Breakdown()
    {
        if (InputMessage.IsEmptyItems() || !IsReady) return;
        foreach (var sentence in Regex.Split(InputMessage, @"(?<=[.!?。！？])\s+|\n").Select(s => s.Trim()).Where(s => s.Length > 0))
            Messages.Add(new TTSMessageBlock { Message = sentence });
        InputMessage = null;
        UpdateRootList?.Invoke();
    }

    public Task GenerateAllAsync() => IsReady ? GenerateAsync(Messages.ToList()) : Task.CompletedTask;

    async Task GenerateAsync(IEnumerable<TTSMessageBlock> blocks)
    {
        using var _ = MakeBusy();
        using var op = customEvent.StartOp(nameof(ChatTTSPageViewModel) + "_" + nameof(GenerateAsync));
        _cancel = new CancellationTokenSource();
        IsResponding = true;
        try
        {
            foreach (var block in blocks)
            {
                if (_cancel.IsCancellationRequested) break;
                await block.GenerateAsync(SelectedItem.Folder);
            }
        }
        finally
        {
            IsResponding = false;
        }
    }
}
