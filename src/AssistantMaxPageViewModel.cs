using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using Platform.Shared.Views;

namespace WhisperUI;

/// <summary>AssistantMaxChatPage's view model: the chat of Llama2ChatPageViewModel under the page's names; each
/// message is shown once it is complete (a reply stopped before its first word, never).</summary>
public class AssistantMaxPageViewModel : Llama2ChatPageViewModel
{
    public ObservableCollection<AssistantMaxChatMessage> ChatMessages { get; } = new();

    public Action ScrollToBottomCallback { get; set; }

    public string CurrentMessage { get => InputMessage; set => InputMessage = value; }

    public SimpleCommand SendMessageCommand => SendCommand;

    public SimpleCommand ClearChatCommand => ResetCommand;

    public AssistantMaxPageViewModel(ILLMChatClient chatClient, IAppSettings appSettings, ICustomEvent customEvent, IWindowAccessor windowAccessor)
        : base(chatClient, appSettings, customEvent, windowAccessor)
    {
        PropertyChanged += (s, e) => { if (e.PropertyName == nameof(InputMessage)) RaisePropertyChanged(nameof(CurrentMessage)); };
        ResetMessageCallback = _ => ChatMessages.Clear();
        OnMessageReceived += (s, e) =>
        {
            var shown = ChatMessages.Count;
            foreach (var message in Messages.Where((m, i) => m.Message.IsNotEmptyItems() || i == Messages.Count - 1).Skip(shown).TakeWhile(m => m.Message.IsNotEmptyItems() && (!IsResponding || !m.IsSystemMessage)))
                ChatMessages.Add(new AssistantMaxChatMessage(message.IsSystemMessage ? "assistant" : "user", message.Message.Trim()));
            ScrollToBottomCallback?.Invoke();
        };
    }
}

/// <summary>AssistantMaxChatPage's editor view model (the page keeps one; it has no members yet).</summary>
public class AssistantMaxChatPageViewModel : ViewModelBase { }
