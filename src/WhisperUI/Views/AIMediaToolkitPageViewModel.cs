using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.UI.Xaml.Media.Imaging;

namespace WhisperUI.ViewModels;

/// <summary>The AI Media Toolkit: the FFmpeg assistant as a conversation, with the media file's details.</summary>
public class AIMediaToolkitPageViewModel : AIFFmpegPageViewModel
{
    static readonly string[] ImageExtensions = [".jpg", ".jpeg", ".png", ".bmp", ".gif", ".webp", ".tif", ".tiff", ".heic"];

    System.Diagnostics.Stopwatch _elapsed;

    public AIMediaToolkitPageViewModel(ILLMChatClient chatClient, dalnefen.Toolkit14.ICustomEvent customEvent) : base(chatClient, customEvent)
    {
        ChatMessages.CollectionChanged += (a, b) =>
        {
            RaisePropertyChanged(nameof(HasChatMessages));
            ScrollToBottomCallback?.Invoke();
        };
        PropertyChanged += (a, b) =>
        {
            if (b.PropertyName == nameof(SelectedItem)) RaiseMedia();
            if (b.PropertyName == nameof(ShowProgress)) RaisePropertyChanged(nameof(IsConverting));
            if (b.PropertyName == nameof(ConversionProgress))
            {
                RaisePropertyChanged(nameof(ConversionProgressText));
                RaisePropertyChanged(nameof(ElapsedTimeText));
            }
        };
    }

    public Action ScrollToBottomCallback { get; set; }

    public ObservableCollection<MediaToolkitChatMessage> ChatMessages { get; } = new();

    public bool HasChatMessages => ChatMessages.Count > 0;
    public bool HasMediaFile => SelectedItem != null;
    public bool IsConverting => ShowProgress;
    public string ConversionProgressText => $"{ConversionProgress:0}%";
    public string ElapsedTimeText => _elapsed == null ? "" : _elapsed.Elapsed.ToString(@"mm\:ss");

    Newtonsoft.Json.Linq.JToken Stream(string type) => SelectedItem?.Json["streams"]?.FirstOrDefault(s => (string)s["codec_type"] == type);
    string Format(string key) => (string)SelectedItem?.Json["format"]?[key];
    static string Kbps(string bitsPerSecond) => long.TryParse(bitsPerSecond, out var b) ? $"{b / 1000} kbps" : null;
    string DurationText => SelectedItem?.GetDuration().ToString(@"hh\:mm\:ss");

    public bool IsImageFile => HasMediaFile && ImageExtensions.Contains(Path.GetExtension(ReferenceAudioPath).ToLowerInvariant());
    public bool IsVideoFile => HasMediaFile && !IsImageFile && Stream("video") != null;
    public bool IsAudioFile => HasMediaFile && !IsImageFile && Stream("video") == null && Stream("audio") != null;
    public string MediaFileSize => long.TryParse(Format("size"), out var size) ? size.ToFileSizeText() : null;

    public string VideoCodec => (string)Stream("video")?["codec_name"];
    public string VideoResolution => Stream("video") is { } v ? $"{v["width"]}x{v["height"]}" : null;
    public string VideoFramerate => Stream("video") is { } v && ((string)v["avg_frame_rate"])?.Split('/') is [var n, var d] && double.TryParse(d, out var dd) && dd > 0
        ? $"{double.Parse(n, CultureInfo.InvariantCulture) / dd:0.##} fps" : null;
    public string VideoBitrate => Kbps((string)Stream("video")?["bit_rate"] ?? Format("bit_rate"));
    public string VideoDuration => IsVideoFile ? DurationText : null;

    public string AudioFormat => (string)Stream("audio")?["codec_name"];
    public string AudioSampleRate => (string)Stream("audio")?["sample_rate"] is { } rate ? $"{rate} Hz" : null;
    public string AudioChannels => (string)Stream("audio")?["channels"];
    public string AudioBitrate => Kbps((string)Stream("audio")?["bit_rate"] ?? Format("bit_rate"));
    public string AudioDuration => IsAudioFile ? DurationText : null;

    public string ImageFormat => (string)Stream("video")?["codec_name"];
    public string ImageDimensions => VideoResolution;
    public string ImageColorDepth => (string)Stream("video")?["pix_fmt"];

    string _thumbnailPath;
    public ImageSource VideoThumbnail => IsVideoFile && _thumbnailPath != null ? new BitmapImage(new Uri(_thumbnailPath)) : null;
    public ImageSource ImagePreview => IsImageFile ? new BitmapImage(new Uri(ReferenceAudioPath)) : null;

    void RaiseMedia()
    {
        foreach (var name in new[] { nameof(HasMediaFile), nameof(IsImageFile), nameof(IsVideoFile), nameof(IsAudioFile), nameof(MediaFileSize),
            nameof(VideoCodec), nameof(VideoResolution), nameof(VideoFramerate), nameof(VideoBitrate), nameof(VideoDuration), nameof(AudioFormat),
            nameof(AudioSampleRate), nameof(AudioChannels), nameof(AudioBitrate), nameof(AudioDuration), nameof(ImageFormat), nameof(ImageDimensions),
            nameof(ImageColorDepth), nameof(VideoThumbnail), nameof(ImagePreview) })
            RaisePropertyChanged(name);
    }

    public override async Task SetFileAsync(string path)
    {
        await base.SetFileAsync(path);
        _thumbnailPath = IsVideoFile ? await CLIToolBox.ExtractVideoFrameAsync(path, "png".GetTmpFileWithExtension(), TimeSpan.FromSeconds(Math.Min(1, SelectedItem.GetDuration().TotalSeconds / 2))) : null;
        RaisePropertyChanged(nameof(VideoThumbnail));
        if (HasMediaFile) ChatMessages.Add(MediaToolkitChatMessage.Info($"{Path.GetFileName(path)} ({MediaFileSize})"));
    }

    /// <summary>The request and the LLM's command (or its error) join the conversation.</summary>
    public override async Task GenerateCommandAsync()
    {
        if (IsBusy || !HasMediaFile || UserPrompt.IsEmptyItems()) return;
        var request = UserPrompt;
        ChatMessages.Add(MediaToolkitChatMessage.User(request));
        GeneratedCommand = null;
        await base.GenerateCommandAsync();
        ChatMessages.Add(IsCommandGenerated ? MediaToolkitChatMessage.Command(GeneratedCommand) : MediaToolkitChatMessage.Info(ConversionStatus));
        UserPrompt = "";
    }

    /// <summary>Runs the latest command; its outcome joins the conversation.</summary>
    public override async Task ExecuteCommandAsync()
    {
        _elapsed = System.Diagnostics.Stopwatch.StartNew();
        await base.ExecuteCommandAsync();
        _elapsed.Stop();
        RaisePropertyChanged(nameof(ElapsedTimeText));
        ChatMessages.Add(MediaToolkitChatMessage.Info(OutputFilePath != null ? $"{ConversionStatus}: {OutputFilePath} ({ElapsedTimeText})" : ConversionStatus));
    }

    protected override void Close()
    {
        base.Close();
        ChatMessages.Clear();
        _thumbnailPath = null;
        RaiseMedia();
    }
}

/// <summary>A message of the media toolkit's conversation: the user's request, a command, or a note.</summary>
public class MediaToolkitChatMessage
{
    public bool IsUserMessage { get; init; }
    public bool IsCommandMessage { get; init; }
    public string Content { get; init; }
    public string Header { get; init; }
    public string Icon { get; init; }
    public string Timestamp { get; } = DateTime.Now.ToString("HH:mm");
    public Brush IconColor => new SolidColorBrush(IsCommandMessage ? Microsoft.UI.Colors.SeaGreen : IsUserMessage ? Microsoft.UI.Colors.DodgerBlue : Microsoft.UI.Colors.Gray);

    public static MediaToolkitChatMessage User(string text) => new() { IsUserMessage = true, Content = text, Header = "You", Icon = "\uE77B" };
    public static MediaToolkitChatMessage Command(string command) => new() { IsCommandMessage = true, Content = command, Header = "ffmpeg", Icon = "\uE756" };
    public static MediaToolkitChatMessage Info(string text) => new() { Content = text, Header = "Media", Icon = "\uE946" };
}
