using System.Collections.ObjectModel;
using System.Globalization;
using dalnefen.Toolkit14;
using ParallaxGalleryControl;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace WhisperUI;

/// <summary>The chat pages' view model (Llama2Chat, ChatPDF, LLaVA, Gemma, TranslateGPT, TranslatePro): sends the
/// conversation, with the added documents' text and photos, to the LLM through ILLMChatClient and streams the reply
/// into the last message. With a TargetLanguage it translates each message instead.</summary>
public class Llama2ChatPageViewModel : ViewModelBase
{
    public static readonly string[] PhotoExtensions = [".jpg", ".jpeg", ".png", ".gif", ".webp", ".bmp"];

    readonly ILLMChatClient chatClient;
    readonly IAppSettings appSettings;
    readonly ICustomEvent customEvent;
    CancellationTokenSource _responding;
    bool _loaded, _isResponding, _isRecording, _isIndexing;
    string _inputMessage, _translatedText, _activeLLM, _sourceLanguage, _targetLanguage, _targetLanguageOverride, _indexingStatus;
    double _indexingProgress;

    public IWindowAccessor WindowAccessor { get; }
    public Func<XamlRoot> GetXamlRootCallback { get; set; }
    public RelativeProgressBar RelativeProgress { get; set; }
    public Action<ObservableCollection<MessageItem>> ResetMessageCallback { get; set; }
    public event EventHandler<string> OnMessageReceived;

    public ObservableCollection<MessageItem> Messages { get; } = new();
    public ObservableCollection<string> Templates { get; } = new();
    public ObservableCollection<DocumentFileViewModel> Files { get; } = new();
    public ObservableCollection<DocumentFileViewModel> SelectedFiles { get; set; } = new();
    public ObservableCollection<string> Photos { get; } = new();

    /// <summary>A file to attach with AddAttachmentCommand instead of asking with a picker.</summary>
    public string SuggestFile { get; set; }

    public DictationPageViewModel DictationPageViewModel { get; set; }
    public bool HasDictationPageViewModel => DictationPageViewModel != null;

    public SimpleCommand SendCommand { get; }
    public SimpleCommand ResetCommand { get; }
    public SimpleCommand StopRespondingCommand { get; }
    public SimpleCommand RecordCommand { get; }
    public SimpleCommand AddAttachmentCommand { get; }
    public SimpleCommand PickFileCommand { get; }
    public SimpleCommand OpenSelectedCommand { get; }
    public SimpleCommand RemoveSelectedCommand { get; }
    public SimpleCommand CloseCommand { get; }
    public SimpleCommand CopyCommand { get; }

    public Llama2ChatPageViewModel(ILLMChatClient chatClient, IAppSettings appSettings, ICustomEvent customEvent, IWindowAccessor windowAccessor)
    {
        UseLocalDispather = true;
        this.chatClient = chatClient;
        this.appSettings = appSettings;
        this.customEvent = customEvent;
        WindowAccessor = windowAccessor;
        SendCommand = new SimpleCommand(async _ => await SendAsync());
        ResetCommand = new SimpleCommand(_ => Reset());
        StopRespondingCommand = new SimpleCommand(_ => Stop());
        RecordCommand = new SimpleCommand(async _ => await RecordAsync());
        AddAttachmentCommand = new SimpleCommand(async _ => await AddAttachmentAsync());
        PickFileCommand = new SimpleCommand(async _ => await PickFilesAsync());
        OpenSelectedCommand = new SimpleCommand(async _ =>
        {
            foreach (var file in SelectedFiles) await GlobalApp.OpenFileAsync(file.File?.Path ?? file.Name);
        });
        RemoveSelectedCommand = new SimpleCommand(_ =>
        {
            foreach (var file in SelectedFiles.ToList()) Files.Remove(file);
            SelectedFiles.Clear();
            RaisePropertyChanged(nameof(CanDrop));
        });
        CloseCommand = new SimpleCommand(_ =>
        {
            Photos.Clear();
            RaisePropertyChanged(nameof(CanDropPhotos));
        });
        CopyCommand = new SimpleCommand(_ =>
        {
            var package = new DataPackage();
            package.SetText(TranslatedText ?? "");
            Clipboard.SetContent(package);
        });
    }

    public string InputMessage { get => _inputMessage; set => Set(ref _inputMessage, value); }

    /// <summary>The last reply (the translation on the translation pages).</summary>
    public string TranslatedText { get => _translatedText; set => Set(ref _translatedText, value); }

    /// <summary>The model the chat talks to.</summary>
    public string ActiveLLM { get => _activeLLM; set => Set(ref _activeLLM, value); }

    public string SourceLanguage { get => _sourceLanguage; set => Set(ref _sourceLanguage, value); }

    /// <summary>When set, each message is translated into this language.</summary>
    public string TargetLanguage { get => _targetLanguage; set => Set(ref _targetLanguage, value); }

    /// <summary>A target language the user typed, used instead of TargetLanguage.</summary>
    public string TargetLanguageOverride { get => _targetLanguageOverride; set => Set(ref _targetLanguageOverride, value); }

    public bool IsResponding
    {
        get => _isResponding;
        set { if (Set(ref _isResponding, value)) RaisePropertyChanged(nameof(IsReady)); }
    }

    public bool IsReady => _loaded && !IsResponding;

    public bool IsRecording
    {
        get => _isRecording;
        set { if (Set(ref _isRecording, value)) RaisePropertyChanged(nameof(IsNotRecording)); }
    }

    public bool IsNotRecording => !IsRecording;

    /// <summary>Dictation: records through the dictation page's view model (its chosen source, else the default
    /// device) and adds each line heard to the message being written; pressed again while recording, it stops.</summary>
    public async Task RecordAsync()
    {
        if (IsRecording) { DictationPageViewModel?.StopCommand.Execute(null); return; }
        if (DictationPageViewModel == null)
        {
            DictationPageViewModel = IOC.Container.GetInstance<DictationPageViewModel>();
            DictationPageViewModel.Texts.CollectionChanged += (s, e) =>
            {
                foreach (string line in e.NewItems ?? Array.Empty<string>())
                    if (IsRecording) InputMessage = $"{InputMessage} {line}".Trim();
            };
            RaisePropertyChanged(nameof(DictationPageViewModel));
            RaisePropertyChanged(nameof(HasDictationPageViewModel));
        }
        await DictationPageViewModel.LoadAsync();
        DictationPageViewModel.SelectedItem ??= DictationPageViewModel.Devices.FirstOrDefault(d => d.IsWorkingDevice == true);
        IsRecording = true;
        try { await DictationPageViewModel.RecordAsync(); }
        finally { IsRecording = false; }
    }

    public bool IsIndexing { get => _isIndexing; set => Set(ref _isIndexing, value); }
    public string IndexingStatus { get => _indexingStatus; set => Set(ref _indexingStatus, value); }
    public double IndexingProgress { get => _indexingProgress; set => Set(ref _indexingProgress, value); }
    public double IndexingProgressMin => 0;
    public double IndexingProgressMax => 100;

    public bool CanDrop => Files.Count == 0;
    public bool CanDropPhotos => Photos.Count == 0;

    public override Task LoadAsync()
    {
        ActiveLLM = AppGlobalSettings.UseLlamaCppServer ? appSettings.LlamaCppServerUrl : appSettings.LLMModel;
        if (AppGlobalSettings.IsSubtitleTranslatorApp && TargetLanguage.IsEmptyItems())
            TargetLanguage = CultureInfo.CurrentUICulture.EnglishName;
        _loaded = true;
        RaisePropertyChanged(nameof(IsReady));
        ResetMessageCallback?.Invoke(Messages);
        return Task.CompletedTask;
    }

    /// <summary>The instruction that makes the LLM a translator.</summary>
    public static string TranslationInstruction(string from, string to) =>
        $"Translate the user's text{(from.IsNotEmptyItems() ? $" from {from}" : "")} into {to}. Reply with the translation only.";

    /// <summary>What the LLM is sent: the instructions, then the conversation (for a translation, the last message only).</summary>
    public List<ChatTurn> BuildTurns()
    {
        var turns = new List<ChatTurn>();
        var target = TargetLanguageOverride.IfEmptyUse(TargetLanguage);
        var history = Messages.Where(m => m.Message.IsNotEmptyItems()).ToList();
        if (target.IsNotEmptyItems())
        {
            turns.Add(new ChatTurn("system", TranslationInstruction(SourceLanguage, target)));
            history = history.Where(m => !m.IsSystemMessage).TakeLast(1).ToList();
        }
        var documents = (SelectedFiles.Count > 0 ? SelectedFiles : Files).Where(f => f.Text.IsNotEmptyItems()).ToList();
        if (documents.Count > 0)
            turns.Add(new ChatTurn("system", "Answer from these documents:\n" +
                string.Join("\n\n", documents.Select(d => $"--- {Path.GetFileName(d.File?.Path ?? d.Name)}\n{d.Text}"))));
        turns.AddRange(history.Select(m => new ChatTurn(m.IsSystemMessage ? "assistant" : "user", m.Message, m.ImagePath)));
        return turns;
    }

    public async Task SendAsync()
    {
        var text = InputMessage?.Trim();
        if (text.IsEmptyItems() || IsResponding) return;
        using var op = customEvent.StartOp("Llama2ChatPageViewModel_Send");
        InputMessage = string.Empty;
        Messages.Add(new MessageItem { Message = text, ImagePath = Photos.Count > 0 ? Photos.ToArray() : null });
        var turns = BuildTurns();
        var reply = new MessageItem { IsSystemMessage = true, Message = string.Empty };
        Messages.Add(reply);
        OnMessageReceived?.Invoke(this, "MessageAdded");
        _responding = new CancellationTokenSource();
        IsResponding = true;
        RelativeProgress?.Start();
        try
        {
            await foreach (var piece in chatClient.StreamAsync(turns, _responding.Token))
                reply.Message += piece;
            TranslatedText = reply.Message.Trim();
        }
        catch (OperationCanceledException) { }
        catch (Exception e)
        {
            reply.Message = e.Message;
            e.TrackError();
        }
        finally
        {
            IsResponding = false;
            RelativeProgress?.Stop();
            OnMessageReceived?.Invoke(this, "MessageAdded");
        }
    }

    public void Stop() => _responding?.Cancel();

    void Reset()
    {
        Stop();
        Messages.Clear();
        InputMessage = string.Empty;
        TranslatedText = string.Empty;
        ResetMessageCallback?.Invoke(Messages);
    }

    /// <summary>Adds a document: its text is read and sent with the questions.</summary>
    public async Task AddDocumentAsync(string path, StorageFile file = null)
    {
        if (!DocumentText.IsSupported(path) || Files.Any(f => (f.File?.Path ?? f.Name) == path)) return;
        IsIndexing = true;
        IndexingProgress = 0;
        IndexingStatus = Path.GetFileName(path);
        try
        {
            var text = await Task.Run(() => DocumentText.Read(path));
            Files.Add(new DocumentFileViewModel { File = file, Name = path, Text = text });
            IndexingProgress = 100;
        }
        catch (Exception e)
        {
            IndexingStatus = e.Message;
            e.TrackError();
        }
        finally
        {
            IsIndexing = false;
            RaisePropertyChanged(nameof(CanDrop));
        }
    }

    public async Task TryAddStorageItem(IStorageItem item)
    {
        if (item is StorageFile file && GlobalApp.IsAvailable(file))
        {
            if (PhotoExtensions.Contains(file.FileType.ToLowerInvariant())) await TryAddPhotoStorageItem(file);
            else await AddDocumentAsync(file.Path, file);
        }
    }

    public Task TryAddPhotoStorageItem(IStorageItem item)
    {
        if (item is StorageFile file) AddPhoto(file.Path);
        return Task.CompletedTask;
    }

    /// <summary>Adds a photo: it is sent with the next question.</summary>
    public void AddPhoto(string path)
    {
        if (!PhotoExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()) || Photos.Contains(path)) return;
        Photos.Add(path);
        RaisePropertyChanged(nameof(CanDropPhotos));
    }

    async Task AddAttachmentAsync()
    {
        if (SuggestFile.IsNotEmptyItems())
        {
            var path = SuggestFile;
            SuggestFile = null;
            if (PhotoExtensions.Contains(Path.GetExtension(path).ToLowerInvariant())) AddPhoto(path);
            else await AddDocumentAsync(path);
            return;
        }
        await PickFilesAsync();
    }

    async Task PickFilesAsync()
    {
        var picker = new FileOpenPicker();
        GlobalApp.Initialize(picker);
        foreach (var type in AppGlobalSettings.IsLLaVAApp ? PhotoExtensions : DocumentText.Extensions.Concat(PhotoExtensions))
            picker.FileTypeFilter.Add(type);
        foreach (var file in await picker.PickMultipleFilesAsync())
            await TryAddStorageItem(file);
    }
}
