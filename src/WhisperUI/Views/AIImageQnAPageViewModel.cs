/*
 * Asks questions about one picked picture. Each question is sent with the earlier turns as text
 * and with the image attached to the newest turn only. Picking or clearing the image empties the
 * conversation. CanAskQuestion gates asking, and it is raised again after a question ends.
 */
using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using ParallaxGalleryControl;

namespace WhisperUI;

/// <summary>One turn of the image Q&A conversation.</summary>
public class ConversationMessage
{
    public string Role { get; set; }
    public string Content { get; set; }
}

/// <summary>Questions about a picture: each question goes to the vision LLM (the shared chat client) with the image.</summary>
public class AIImageQnAPageViewModel : ViewModelBase
{
    readonly ILLMChatClient chatClient;
    readonly ICustomEvent customEvent;
    string _selectedImagePath, _question, _statusText;

    public RelativeProgressBar RelativeProgress { get; set; }
    public ObservableCollection<ConversationMessage> Conversation { get; } = new();

    public SimpleCommand PickImageCommand { get; }
    public SimpleCommand ClearImageCommand { get; }
    public SimpleCommand AskQuestionCommand { get; }
    public SimpleCommand ClearConversationCommand { get; }

    public AIImageQnAPageViewModel(ILLMChatClient chatClient, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        this.chatClient = chatClient;
        this.customEvent = customEvent;
        PickImageCommand = new SimpleCommand(async _ =>
        {
            if (await GlobalApp.PickFilePathAsync(Llama2ChatPageViewModel.PhotoExtensions) is { } path) SelectedImagePath = path;
        });
        ClearImageCommand = new SimpleCommand(_ => SelectedImagePath = null);
        AskQuestionCommand = new SimpleCommand(async _ => await AskQuestionAsync());
        ClearConversationCommand = new SimpleCommand(_ => Conversation.Clear());
    }

    public string SelectedImagePath
    {
        get => _selectedImagePath;
        set
        {
            // Set returns false when the path is unchanged, and then the conversation is kept.
            if (!Set(ref _selectedImagePath, value)) return;
            // Earlier answers are about the previous picture, so a new or cleared image starts a
            // new conversation.
            Conversation.Clear();
            RaisePropertyChanged(nameof(CanDrop));
            RaisePropertyChanged(nameof(CanAskQuestion));
        }
    }

    public string Question
    {
        get => _question;
        set { if (Set(ref _question, value)) RaisePropertyChanged(nameof(CanAskQuestion)); }
    }

    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }

    /// <summary>No picture yet: the page offers to pick one.</summary>
    public bool CanDrop => SelectedImagePath.IsEmptyItems();

    /// <summary>
    /// Needs an image, no question pending and a question that isn't only whitespace.
    /// </summary>
    public bool CanAskQuestion => !CanDrop && !IsBusy && Question.IsNotEmptyItems() && Question.Trim().Length > 0;

    /// <summary>Shows the model the questions go to.</summary>
    public async Task LoadAIModelsAsync()
    {
        StatusText = await GPTCommon.GetCurrentModelGPTPathAsync();
    }

    public async Task AskQuestionAsync()
    {
        if (!CanAskQuestion) return;
        var question = Question.Trim();
        Question = string.Empty;
        // Earlier turns carry no image; only the new user turn carries the picture's path.
        var turns = Conversation.Select(m => new ChatTurn(m.Role, m.Content)).ToList();
        turns.Add(new ChatTurn("user", question, [SelectedImagePath]));
        // Added after building the turns, so the question is not sent twice.
        Conversation.Add(new ConversationMessage { Role = "user", Content = question });
        // CanAskQuestion depends on IsBusy but is not raised when IsBusy changes, so the finally
        // block raises it.
        using var busy = MakeBusy();
        using var op = customEvent.StartOp("AIImageQnAPageViewModel_Ask");
        RelativeProgress?.Start();
        try
        {
            Conversation.Add(new ConversationMessage { Role = "assistant", Content = (await chatClient.AskAsync(turns)).Trim() });
            StatusText = string.Empty;
        }
        catch (Exception e)
        {
            StatusText = e.Message;
            // Besides showing the message, the error is written to the log and reported.
            e.TrackError();
        }
        finally
        {
            RelativeProgress?.Stop();
            RaisePropertyChanged(nameof(CanAskQuestion));
        }
    }
}
