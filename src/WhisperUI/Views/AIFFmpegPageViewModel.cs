using System.Text.RegularExpressions;
using dalnefen.Toolkit14;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace WhisperUI;

/// <summary>The AI FFmpeg assistant: a media file and a task in words; the LLM writes the ffmpeg command, which runs here.</summary>
public class AIFFmpegPageViewModel : ViewModelBase
{
    readonly ILLMChatClient chatClient;
    readonly ICustomEvent customEvent;
    CancellationTokenSource _cts;

    public AIFFmpegPageViewModel(ILLMChatClient chatClient, ICustomEvent customEvent)
    {
        this.chatClient = chatClient;
        this.customEvent = customEvent;
        PickFileCommand = new SimpleCommand(async p =>
        {
            if (p is StorageFile file) await SetFileAsync(file.Path);
            else await PickFileAsync();
        });
        UsePresetCommand = new SimpleCommand(p => UserPrompt = p as string);
        GenerateCommandCommand = new SimpleCommand(async _ => await GenerateCommandAsync());
        ExecuteCommandCommand = new SimpleCommand(async _ => await ExecuteCommandAsync());
        SaveCommand = new SimpleCommand(async _ => await SaveAsync());
        CloseCommand = new SimpleCommand(_ => Close());
    }

    public Func<XamlRoot> GetXamlRootCallback { get; set; }

    public SimpleCommand PickFileCommand { get; }
    public SimpleCommand UsePresetCommand { get; }
    public SimpleCommand GenerateCommandCommand { get; }
    public SimpleCommand ExecuteCommandCommand { get; }
    public SimpleCommand SaveCommand { get; }
    public SimpleCommand CloseCommand { get; }

    string _referenceAudioPath, _userPrompt = "", _generatedCommand, _conversionStatus, _outputFilePath;

    /// <summary>The media file to work on (typed, dropped or picked).</summary>
    public string ReferenceAudioPath
    {
        get => _referenceAudioPath;
        set
        {
            if (Set(ref _referenceAudioPath, value)) _ = LoadMediaInfoAsync();
        }
    }

    public string UserPrompt { get => _userPrompt; set => Set(ref _userPrompt, value); }
    public string GeneratedCommand { get => _generatedCommand; set { Set(ref _generatedCommand, value); RaisePropertyChanged(nameof(IsCommandGenerated)); } }
    public string ConversionStatus { get => _conversionStatus; set => Set(ref _conversionStatus, value); }
    public string OutputFilePath { get => _outputFilePath; set => Set(ref _outputFilePath, value); }
    public bool IsCommandGenerated => GeneratedCommand.IsNotEmptyItems();

    double _conversionProgress;
    bool _showProgress;
    public double ConversionProgress { get => _conversionProgress; set => Set(ref _conversionProgress, value); }
    public bool ShowProgress { get => _showProgress; set => Set(ref _showProgress, value); }

    /// <summary>ffprobe's report of the media file.</summary>
    MediaInfoFile _selectedItem;
    public MediaInfoFile SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

    public virtual async Task SetFileAsync(string path)
    {
        _referenceAudioPath = path;
        RaisePropertyChanged(nameof(ReferenceAudioPath));
        await LoadMediaInfoAsync();
    }

    async Task LoadMediaInfoAsync()
    {
        var path = ReferenceAudioPath;
        var info = File.Exists(path) ? await CLIToolBox.OpenMediaInfoFileAsync(path) : null;
        if (path == ReferenceAudioPath) SelectedItem = info;
    }

    /// <summary>Asks the LLM for one ffmpeg command doing the task on the file.</summary>
    public virtual async Task GenerateCommandAsync()
    {
        if (IsBusy || ReferenceAudioPath.IsEmptyItems() || UserPrompt.IsEmptyItems()) return;
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("AIFFmpegPageViewModel_GenerateCommand");
        var streams = SelectedItem?.Json["streams"]?.Select(s => $"{s["codec_type"]} {s["codec_name"]} {s["width"]}x{s["height"]} {s["sample_rate"]}");
        var system = "You write one ffmpeg command that does the user's task. Reply with the command only, in a ```bash code block. " +
            $"The input file is \"{ReferenceAudioPath}\"; write the output file into the folder \"{Path.GetDirectoryName(ReferenceAudioPath)}\" " +
            $"under a new name. The input holds: {string.Join("; ", streams ?? [])}.";
        try
        {
            var reply = await chatClient.AskAsync([new ChatTurn("system", system), new ChatTurn("user", UserPrompt)]);
            GeneratedCommand = ExtractCode(reply);
            ConversionStatus = "";
        }
        catch (Exception e)
        {
            ConversionStatus = e.Message;
        }
    }

    /// <summary>The content of the reply's first ``` code block (without its language tag), else the whole reply.</summary>
    public static string ExtractCode(string reply)
    {
        var match = Regex.Match(reply, "```[^\\n]*\\n(.*?)```", RegexOptions.Singleline);
        return (match.Success ? match.Groups[1].Value : reply).Trim();
    }

    /// <summary>The words of a command line; quotes group words and are removed.</summary>
    public static List<string> SplitCommandLine(string command) =>
        Regex.Matches(command.Replace("\\\n", " "), "\"([^\"]*)\"|'([^']*)'|(\\S+)")
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value).ToList();

    /// <summary>Runs the generated command; only an ffmpeg command runs, with the ffmpeg of the settings.</summary>
    public virtual async Task ExecuteCommandAsync()
    {
        if (IsBusy || !IsCommandGenerated) return;
        var words = SplitCommandLine(GeneratedCommand);
        if (words.Count < 2 || Path.GetFileNameWithoutExtension(words[0]) != "ffmpeg")
        {
            ConversionStatus = "Only an ffmpeg command runs here";
            return;
        }
        using var _ = MakeBusy();
        using var op = customEvent.StartOp("AIFFmpegPageViewModel_ExecuteCommand");
        _cts = new CancellationTokenSource();
        var output = Path.Combine(Path.GetDirectoryName(ReferenceAudioPath) ?? "", words[^1]);
        words[^1] = output;
        (ShowProgress, ConversionProgress, ConversionStatus, OutputFilePath) = (true, 0, "Running...", null);
        try
        {
            await CLIToolBox.RunFFmpegAsync(words.Skip(1), SelectedItem?.GetDuration() ?? TimeSpan.Zero, p => ConversionProgress = p, _cts.Token);
            OutputFilePath = output;
            ConversionStatus = "Done";
        }
        catch (Exception e)
        {
            ConversionStatus = e is OperationCanceledException ? "Cancelled" : e.Message.Trim().Split('\n').Last();
        }
        finally
        {
            ShowProgress = false;
        }
    }

    protected virtual void Close()
    {
        _cts?.Cancel();
        _referenceAudioPath = null;
        RaisePropertyChanged(nameof(ReferenceAudioPath));
        (SelectedItem, GeneratedCommand, ConversionStatus, OutputFilePath, UserPrompt) = (null, null, null, null, "");
    }

    async Task PickFileAsync()
    {
        var picker = new FileOpenPicker();
        GlobalApp.Initialize(picker);
        picker.FileTypeFilter.Add("*");
        if (await picker.PickSingleFileAsync() is { } file) await SetFileAsync(file.Path);
    }

    async Task SaveAsync()
    {
        if (!IsCommandGenerated) return;
        var picker = new FileSavePicker { SuggestedFileName = "ffmpeg-command" };
        GlobalApp.Initialize(picker);
        picker.FileTypeChoices.Add("Script", [".bat", ".sh"]);
        if (await picker.PickSaveFileAsync() is { } file) await File.WriteAllTextAsync(file.Path, GeneratedCommand);
    }
}
