using System.Collections.Concurrent;
using dalnefen.Toolkit14;

#nullable enable

namespace WhisperUI;

[SingletonAttribute]
public class MessageBarControlViewModel : ViewModelBase
{
    private readonly IHostNavigator hostNavigator;
    private readonly ISysTray sysTray;
    private readonly IAppSettings appSettings;
    private readonly IMessageHub _messageHub;

    public MessageBarControlViewModel(IHostNavigator hostNavigator, ISysTray sysTray, IAppSettings appSettings, ICustomEvent customEvent, IMessageHub message) : base()
    {
        InitCommands();

        this.hostNavigator = hostNavigator;
        this.sysTray = sysTray;
        this.appSettings = appSettings;

        CustomEvent = customEvent;

        _messageHub = message;
        ConcurrentQueue<string> queue = new();
        _messageHub.MessageReceived += (sender, e) =>
        {
            queue.Enqueue(e.Message);
            int lines =  MaxLines == 0 ? 10 : MaxLines;
            while (queue.Count > lines) queue.TryDequeue(out _);
            Message = string.Join(Environment.NewLine, queue);
        };
        IsRunnning = true;
    }

    public SimpleCommand? StopCommand { get; set; }
    public int MaxLines{ get; set; }

    private void InitCommands()
    {
        StopCommand = new SimpleCommand(async p =>
        {
            try
            {
                CustomEvent.TrackEvent("MessageBarControlViewModel_StopCommand");
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        });
    }

    public void Alert(string message)
    {
    }

    bool _IsRunnning;
    public bool IsRunnning
    {
        get => _IsRunnning;
        set => Set(nameof(IsRunnning), ref _IsRunnning, value);
    }

    string _message;
    public string Message
    {
        get =>_message;
        set => Set(nameof(Message), ref _message, value);
    }

    public ICustomEvent CustomEvent { get; }

    public async override Task LoadAsync()
    {
        CustomEvent.TrackEvent("MessageBarControlViewModel_LoadAsync", new Dictionary<string, string>());
    }
}
