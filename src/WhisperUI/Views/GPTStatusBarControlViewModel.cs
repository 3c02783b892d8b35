using dalnefen.Toolkit14;
using WhisperUI;

namespace WhisperU;

/// <summary>The chat shell's status bar: the model the chat pages talk to, and the app's last message
/// (IMessageHub), beside the save folder the control shows.</summary>
public class GPTStatusBarControlViewModel : ViewModelBase
{
    public GPTStatusBarControlViewModel(IWindowAccessor windowAccessor, IMessageHub messageHub)
    {
        UseLocalDispather = true;
        WindowAccessor = windowAccessor;
        messageHub.MessageReceived += (s, e) => Message = e.Message ?? string.Empty;
    }

    public IWindowAccessor WindowAccessor { get; }

    string _ConnectionDownload;
    public string ConnectionDownload { get => _ConnectionDownload; set => Set(nameof(ConnectionDownload), ref _ConnectionDownload, value); }

    string _Message;
    public string Message { get => _Message; set => Set(nameof(Message), ref _Message, value); }

    public override async Task LoadAsync()
    {
        ConnectionDownload = await GPTCommon.GetCurrentModelGPTPathAsync();
    }
}
