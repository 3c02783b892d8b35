using System.Text;
using dalnefen.Toolkit14;
using YoutubeExplode;
using YoutubeExplode.Videos;

namespace WhisperUI;

public class AskTubeChatMessage : AIChatMessage
{
    public string TimestampFormatted => Timestamp;
}

/// <summary>Questions about a YouTube video: its closed captions (YoutubeExplode) are the text the LLM answers from.</summary>
public class AIAskTubePageViewModel : DocumentQnAViewModel<AskTubeChatMessage, DocumentFileItem>
{
    string _youTubeUrl, _videoTitle, _videoInfo;

    public SimpleCommand LoadVideoCommand { get; }

    public AIAskTubePageViewModel(ILLMChatClient chatClient, ICustomEvent customEvent) : base(chatClient, customEvent)
    {
        LoadVideoCommand = new SimpleCommand(async _ => await LoadVideoAsync());
    }

    protected override string[] Extensions => [];
    protected override string DocumentKind => "YouTube video, given as its title, description and captions";

    public string YouTubeUrl
    {
        get => _youTubeUrl;
        set { if (Set(ref _youTubeUrl, value)) RaisePropertyChanged(nameof(CanLoadVideo)); }
    }

    public string VideoTitle { get => _videoTitle; set => Set(ref _videoTitle, value); }
    public string VideoInfo { get => _videoInfo; set => Set(ref _videoInfo, value); }

    public bool IsVideoLoaded => IsLoaded;
    public bool CanLoadVideo => !IsBusy && VideoId.TryParse(YouTubeUrl ?? "") != null;

    protected override void RaiseState()
    {
        base.RaiseState();
        RaisePropertyChanged(nameof(IsVideoLoaded));
        RaisePropertyChanged(nameof(CanLoadVideo));
    }

    /// <summary>Reads the video's details and captions from YouTube.</summary>
    public async Task LoadVideoAsync()
    {
        if (!CanLoadVideo) return;
        using var busy = MakeBusy();
        try
        {
            var youtube = new YoutubeClient();
            var video = await youtube.Videos.GetAsync(YouTubeUrl);
            var manifest = await youtube.Videos.ClosedCaptions.GetManifestAsync(video.Id);
            var track = manifest.Tracks.FirstOrDefault(t => t.Language.Code.StartsWith("en")) ?? manifest.Tracks.FirstOrDefault();
            var captions = track == null ? "" : string.Join("\n", (await youtube.Videos.ClosedCaptions.GetAsync(track)).Captions
                .Select(c => $"[{c.Offset:hh\\:mm\\:ss}] {c.Text}"));
            SetVideo(video.Url, video.Title, $"{video.Author.ChannelTitle} · {video.Duration:hh\\:mm\\:ss}", video.Description, captions);
        }
        catch (Exception e)
        {
            StatusMessage = e.Message;
            e.TrackError();
        }
    }

    /// <summary>Makes the video, with its captions, the subject of the questions.</summary>
    public void SetVideo(string url, string title, string info, string description, string captions)
    {
        Files.Clear();
        ChatMessages.Clear();
        VideoTitle = title;
        VideoInfo = info;
        var text = new StringBuilder().AppendLine($"Title: {title}").AppendLine(info).AppendLine($"Description: {description}")
            .AppendLine(captions.IsNotEmptyItems() ? $"Captions:\n{captions}" : "This video has no captions.").ToString();
        AddDocument(new DocumentFileItem { FilePath = url, Size = text.Length, Text = text });
        if (captions.IsEmptyItems()) StatusMessage = Extension.Translate("AITools_NoCaptions");
    }
}
