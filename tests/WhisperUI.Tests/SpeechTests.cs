using System.Diagnostics;
using dalnefen.Toolkit14;

namespace WhisperUI.Tests;

/// <summary>The speech features' jobs. One class: its tests share FileSystemService.TTSRootFolder, pointed at a temp folder.</summary>
public class SpeechTests : IDisposable
{
    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "speech-" + Guid.NewGuid().ToString("N"))).FullName;

    public SpeechTests()
    {
        FileSystemService.TTSRootFolder = folder;
        Word.Folder = Path.Combine(folder, "Words");
        FileSystemService.WhisperModelsFolder = Path.Combine(folder, "Models");
        AppGlobalSettings.TTSFastTTSItem = AppGlobalSettings.TTSFastTTSItemSpeakerFilePath = null;
    }

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>A spoken WAV made with espeak-ng.</summary>
    string Speech(string text, string name = "speech.wav")
    {
        var path = Path.Combine(folder, name);
        Process.Start("espeak-ng", new[] { "-w", path, text }).WaitForExit();
        return path;
    }

    /// <summary>Two spoken phrases with 1.5 s of silence between them.</summary>
    string TwoPhrases()
    {
        var phrase = Speech("Good morning everybody.", "phrase.wav");
        var path = Path.Combine(folder, "two.wav");
        Process.Start("ffmpeg", new[] { "-v", "error", "-i", phrase, "-f", "lavfi", "-t", "1.5", "-i", "anullsrc=r=22050:cl=mono", "-i", phrase,
            "-filter_complex", "[0][1][2]concat=n=3:v=0:a=1", path }).WaitForExit();
        return path;
    }

    /// <summary>A 1-second MKV made with ffmpeg: video, English audio, a French SRT subtitle, titled "Demo".</summary>
    string Movie()
    {
        var srt = Path.Combine(folder, "sub.srt");
        File.WriteAllText(srt, "1\n00:00:00,000 --> 00:00:00,900\nBonjour\n");
        var path = Path.Combine(folder, "movie.mkv");
        Process.Start("ffmpeg", new[] { "-v", "error", "-f", "lavfi", "-i", "color=size=64x48:duration=1", "-f", "lavfi", "-i", "sine=duration=1",
            "-i", srt, "-map", "0", "-map", "1", "-map", "2", "-metadata", "title=Demo", "-metadata:s:a:0", "language=eng",
            "-metadata:s:s:0", "language=fre", "-disposition:s:0", "forced", "-c:v", "mpeg4", "-c:a", "aac", "-c:s", "srt", path }).WaitForExit();
        return path;
    }

    /// <summary>Seconds of sound in a 16 kHz mono 16-bit PCM WAV (a 44-byte header).</summary>
    static double PcmSeconds(string wav) => (new FileInfo(wav).Length - 44) / 32000.0;

    [Fact]
    public void TTSShellListsThePagesOfItsFlavour()
    {
        Assert.Equal(new[] { typeof(TranscribePage), typeof(FasterWhisperPage), typeof(SubtitleGeneratorPage), typeof(AddWordPage), typeof(LiveDictationPage), typeof(AIVoiceTypingPage), typeof(FasterTTSPage), typeof(FasterSpeakerPage), typeof(TTSVoicePage) }, TTSShellPageViewModel.MenuPages(true).Select(p => p.Page));
        Assert.Equal(new[] { typeof(ChatTTSPage), typeof(FasterTTSPage), typeof(FasterSpeakerPage), typeof(TTSSpeakerPage), typeof(TTSVoicePage) }, TTSShellPageViewModel.MenuPages(false).Select(p => p.Page));
    }

    [Fact]
    public async Task CreatedVoiceIsTheCutOfTheSourceAndIsListedPlayedAndDeleted()
    {
        var create = IOC.Container.GetInstance<TTSCreateVoiceControlViewModel>();
        create.VoiceName = "Ann: narrator";
        create.SelectedItem = Speech("The quick brown fox jumps over the lazy dog, again and again.");
        create.StartTime = "00:00:00.5";
        create.EndTime = "00:00:02";
        await create.TryCreateVoiceAsync();

        var page = IOC.Container.GetInstance<TTSVoicePageViewModel>();
        await page.LoadAsync();
        var voice = Assert.Single(page.Messages);
        Assert.Equal("Ann_ narrator", voice.Name);
        Assert.InRange(PcmSeconds(voice.Path), 1.4, 1.6);

        voice.DeleteCommand.Execute(null);
        Assert.Empty(page.Messages);
        Assert.False(File.Exists(voice.Path));
    }

    [Fact]
    public async Task PickedFileBecomesAWholeVoiceAndAFileFfmpegCannotReadMakesNone()
    {
        var page = IOC.Container.GetInstance<TTSVoicePageViewModel>();
        var source = Speech("Hello there.", "greeting.wav");
        var voice = await page.CloneWholeFileAsync(source);
        Assert.Equal("greeting.wav", Path.GetFileName(voice));
        Assert.True(PcmSeconds(voice) > 0.5);

        var bad = Path.Combine(folder, "bad.mp3");
        File.WriteAllText(bad, "not media");
        Assert.Null(await page.CloneWholeFileAsync(bad));
        var create = IOC.Container.GetInstance<TTSCreateVoiceControlViewModel>();
        create.VoiceName = "bad";
        create.SelectedItem = bad;
        await create.TryCreateVoiceAsync();
        await page.LoadAsync();
        Assert.Equal(new[] { "greeting" }, page.Messages.Select(m => m.Name));
    }

    [Fact]
    public async Task FasterTTSSpeaksTheTextIntoAWav()
    {
        var vm = IOC.Container.GetInstance<FasterTTSPageViewModel>();
        Assert.Null(await vm.GenerateAsync());
        vm.PromptText = "Speech made from text.";
        var wav = await vm.GenerateAsync();
        Assert.Equal(wav, vm.OutputReferenceAudioPath);
        Assert.Equal(true, new WhisperUI.Helpers.FuncConverter().Convert(wav, typeof(bool), "CountToBoolConverter_1", ""));   // the page's save button
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(wav), 0, 4));
        Assert.False(vm.IsResponding);
    }

    [Fact]
    public async Task VoiceDescriptionSetsTheSpeechRate()
    {
        var text = "One two three four five six seven eight nine ten.";
        var slow = await CLIToolBox.TextToSpeechAsync(text, "a slow voice", Path.Combine(folder, "slow.wav"));
        var fast = await CLIToolBox.TextToSpeechAsync(text, "a FAST female voice", Path.Combine(folder, "fast.wav"));
        Assert.True(new FileInfo(slow).Length > new FileInfo(fast).Length * 1.3);
    }

    [Fact]
    public async Task MediaInfoShowsTheFfprobeSectionsAndTracksOfAFile()
    {
        var vm = IOC.Container.GetInstance<MediaInfoPageViewModel>();
        await vm.OpenAsync(Movie());
        Assert.Equal("Demo", vm.Title);
        Assert.Equal(new[] { "Format", "#0 video", "#1 audio", "#2 subtitle" }, vm.SelectedItem.Sections.Select(s => s.Name));
        Assert.InRange(vm.SelectedItem.GetDuration().TotalSeconds, 0.9, 1.2);
        Assert.Contains(new KeyValuePair<string, string>("forced", "1"), vm.SelectedItem.Sections[3].Disposition);
        Assert.DoesNotContain(vm.SelectedItem.Sections[3].Disposition, d => d.Value == "0");
        Assert.Collection(vm.MediaInfoTracks,
            a => Assert.True(a.IsAudioTrack && a.Name == "#1 aac eng"),
            s => Assert.True(s.IsSubtitleTrack && s.Name == "#2 subrip fre"));

        var bad = Path.Combine(folder, "bad.mp4");
        File.WriteAllText(bad, "not media");
        await vm.OpenAsync(bad);
        Assert.Null(vm.SelectedItem);
        Assert.Empty(vm.MediaInfoTracks);
    }

    [Fact]
    public async Task MediaInfoOfAWebPageListsItsStreamsAndCaptionsFromYtDlp()
    {
        var ytdlp = Path.Combine(folder, "yt-dlp");
        var page = new Newtonsoft.Json.Linq.JObject
        {
            ["title"] = "Talk",
            ["thumbnail"] = "https://img.example/t.jpg",
            ["formats"] = Newtonsoft.Json.Linq.JArray.Parse("[{'format_id':'140','ext':'m4a','resolution':'audio only','url':'https://media.example/a'},{'format_id':'sb0','ext':'mhtml'}]"),
            ["subtitles"] = Newtonsoft.Json.Linq.JObject.Parse("{'en':[{'ext':'json3','url':'https://s.example/en.json3'},{'ext':'vtt','url':'https://s.example/en.vtt'}]}"),
            ["automatic_captions"] = Newtonsoft.Json.Linq.JObject.Parse("{'fr':[{'ext':'srv1','url':'https://s.example/fr.srv1'}]}"),
        };
        File.WriteAllText(Path.Combine(folder, "page.json"), page.ToString());
        File.WriteAllText(ytdlp, "#!/bin/sh\n[ \"$1\" = -J ] && cat \"$(dirname \"$0\")/page.json\"\n");
        File.SetUnixFileMode(ytdlp, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var vm = IOC.Container.GetInstance<MediaInfoPageViewModel>();
        vm.YtDlpExecutable = ytdlp;
        await vm.OpenAsync("https://video.example/watch?v=1");
        Assert.Equal("Talk", vm.Title);
        Assert.Equal("https://img.example/t.jpg", vm.ThumbnailUrl);
        Assert.Equal("140 m4a audio only", Assert.Single(vm.MediaStreams).Name);
        Assert.Equal(new[] { "https://s.example/en.vtt", "https://s.example/fr.srv1" }, vm.Subtitles.Select(c => c.Url));
        vm.CloseCommand.Execute(null);
        Assert.Empty(vm.MediaStreams);
    }

    [Fact]
    public async Task SubtitleGeneratorWritesACuePerSpokenPhraseBesideTheFile()
    {
        var vm = IOC.Container.GetInstance<WhisperUI.Apps.WhisperUI.SubtitleGeneratorViewModel>();
        await vm.LoadAsync();
        vm.SelectedItem = new() { Id = TwoPhrases() };
        (vm.SelectedOption, vm.SelectedRuntime) = ("tiny", "GPU");
        var srt = await vm.GenerateAsync();
        Assert.Equal(Path.Combine(folder, "two.srt"), srt);
        var cues = File.ReadAllText(srt).Split("\n\n", StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(2, cues.Length);
        Assert.All(cues, c => Assert.Contains("tiny GPU", c));   // the chosen model and runtime do the transcribing
        Assert.StartsWith("1\n00:00:00,", cues[0]);
        Assert.StartsWith("2\n00:00:0", cues[1]);
        Assert.Equal(100, vm.Percentage);
        Assert.False(vm.IsRecording);

        var bad = Path.Combine(folder, "bad.mp4");
        File.WriteAllText(bad, "not media");
        vm.SelectedItem = new() { Id = bad };
        Assert.Null(await vm.GenerateAsync());
        Assert.False(File.Exists(Path.Combine(folder, "bad.srt")));
    }

    [Fact]
    public void SubtitlesAreSrtOrVttWithTheirLinesWrapped()
    {
        var cue = new[] { new CLIWrap.Common.WhisperNet.Whisper.net.WhisperSegment { Start = TimeSpan.FromMilliseconds(61_500), End = TimeSpan.FromHours(1.5), Text = " one two three four " } };
        Assert.Equal("1\n00:01:01,500 --> 01:30:00,000\none two three four\n\n", Subtitles.Write(cue, "SRT", 0));
        Assert.Equal("WEBVTT\n\n00:01:01.500 --> 01:30:00.000\none two\nthree\nfour\n\n", Subtitles.Write(cue, "VTT", 9));
        Assert.Equal(new[] { "a", "extraordinary", "b c" }, Subtitles.SplitLines("a extraordinary b c", 3));
    }

    [Fact]
    public async Task FasterWhisperWritesEachFilesSubtitlesInTheFormatItsArgumentsAsk()
    {
        var vm = IOC.Container.GetInstance<FasterWhisperPageViewModel>();
        var bad = Path.Combine(folder, "bad.mp4");
        File.WriteAllText(bad, "not media");
        vm.InputFiles.Add(bad);
        vm.InputFiles.Add(TwoPhrases());
        vm.TranslateTask = true;
        vm.FasterWhisperAdditionalArgs = "--output_format vtt --beam_size 5";
        var written = await vm.GenerateAsync();
        Assert.Equal(new[] { Path.Combine(folder, "two.vtt") }, written);
        Assert.StartsWith("WEBVTT", File.ReadAllText(written[0]));
        Assert.Contains("→en small]", File.ReadAllText(written[0]));   // the model in the command is the one that runs
        Assert.Contains("--task translate", vm.Commands[1]);
        Assert.StartsWith("bad.mp4: ", vm.Messages[0]);
        Assert.Equal("0", FasterWhisperPageViewModel.Option("--max_line_width", "max_line_width", "0"));
    }

    [Fact]
    public async Task ChosenSpeakerOfAMultiSpeakerModelIsTheVoiceFasterTTSSpeaksIn()
    {
        var models = IOC.Container.GetInstance<FasterSpeakerPageViewModel>();
        await models.LoadAsync();
        var vctk = models.Items.Single(i => i.Name == "en_GB-vctk #0");
        Assert.Equal("en-GB", vctk.Folder);

        var speakers = IOC.Container.GetInstance<FasterSpeakerPageViewModel>();
        speakers.ParentFastTTSItem = vctk.SpeakerWAV;
        await speakers.LoadAsync();
        Assert.Equal(4, speakers.Items.Count);
        speakers.SelectedItem = speakers.Items[2];
        Assert.Equal("en_GB-vctk", AppGlobalSettings.TTSFastTTSItem);
        Assert.Equal("en-gb-x-rp+f4", FastTTSItem.ChosenVoice());
        Assert.Equal(speakers.Items[2].Path, await speakers.Items[2].SpeakerWAV.EnsureSampleAsync());
        Assert.True(File.Exists(speakers.Items[2].Path));

        speakers.ClearSelectionCommand.Execute(null);
        Assert.Equal("en", FastTTSItem.ChosenVoice());
    }

    [Fact]
    public async Task ProjectVoiceIsPickedAmongTheClonesAndShownPickedAgain()
    {
        var clone = Path.Combine(FileSystemService.TTSProjectsFolderVoiceClone, "Ann.wav");
        File.Copy(Speech("Hi."), clone);
        var vm = IOC.Container.GetInstance<TTSSpeakerPageViewModel>();
        await vm.Setup();
        vm.SelectedItem = Assert.Single(vm.Items);
        Assert.Equal(clone, AppGlobalSettings.TTSFastTTSItemSpeakerFilePath);

        var again = IOC.Container.GetInstance<TTSSpeakerPageViewModel>();
        await again.Setup();
        Assert.Equal(clone, again.SelectedItem.Path);
    }

    [Fact]
    public async Task TTSProjectBreaksTextIntoBlocksSpeaksThemAndIsSavedAndReopened()
    {
        var vm = IOC.Container.GetInstance<ChatTTSPageViewModel>();
        vm.SelectedItem = null;
        await vm.LoadAsync();
        vm.ProjectName = "Demo";
        vm.InputMessage = "Hello there. How are you?\nFine!";
        vm.Breakdown();
        Assert.Equal(new[] { "Hello there.", "How are you?", "Fine!" }, vm.Messages.Select(m => m.Message));
        await vm.GenerateAllAsync();
        Assert.All(vm.Messages, m => Assert.True(File.Exists(m.ActiveFileName) && m.Duration > TimeSpan.FromSeconds(0.3)));
        vm.SaveProjectCommand.Execute(null);

        var reopened = TTSProjectViewModel.OpenLatest();
        Assert.Equal("Demo", reopened.Project.Name);
        Assert.Equal(vm.Messages.Select(m => m.ActiveFileName), reopened.Project.Blocks.Select(b => b.ActiveFileName));

        var block = IOC.Container.GetInstance<TTSBlockControlViewModel>();
        block.SelectedItem = vm.Messages[2];
        await block.LoadAsync();
        block.InputMessage = "Fine, thank you very much, and you?";
        var before = vm.Messages[2].Duration;
        Assert.True(await block.SendAsync());
        Assert.Equal("Fine, thank you very much, and you?", vm.Messages[2].Message);
        Assert.True(vm.Messages[2].Duration > before);
    }

    [Fact]
    public async Task TimelinePlacesBlocksInTurnOrWhereDraggedAndMixesTheirSpeech()
    {
        HalfTick.TimelineScale = 50;
        var one = new TTSMessageBlock { Message = "One." };
        var two = new TTSMessageBlock { Message = "Two." };
        await one.GenerateAsync(folder);
        await two.GenerateAsync(folder);
        var vm = IOC.Container.GetInstance<TimelineBlocksControlViewModel>();
        vm.Messages = new() { one, two };
        await vm.LoadAsync();
        Assert.Equal(one.Duration, two.TranformedStartTime);
        // a block is placed through the converters its XAML names: each is an app resource (Windows fails on a missing key)
        var src = Path.Combine(AppContext.BaseDirectory, "../../../../../src/");
        var keys = System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(src + "App.xaml"), "x:Key=\"(\\w+)\"").Select(m => m.Groups[1].Value).ToList();
        Assert.All(System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(src + "Views/TimelineBlocksControl.xaml"), @"StaticResource (\w+)"), m => Assert.Contains(m.Groups[1].Value, keys));

        two.TranslateX = 150;
        Assert.Equal(TimeSpan.FromSeconds(3), two.TranformedStartTime);
        Assert.Equal(150, two.ArrangePosition);
        vm.Messages.Add(new TTSMessageBlock { Duration = TimeSpan.FromSeconds(1) });
        Assert.Equal(TimeSpan.FromSeconds(3) + two.Duration, vm.Messages[2].TranformedStartTime);
        vm.RebuildHalfTicks();
        Assert.Equal(2 * (4 + two.Duration.TotalSeconds + 5), vm.ContainerWidth / 25, 1);

        var mix = Path.Combine(folder, "mix.wav");
        Assert.True(await vm.MixAsync(mix));
        Assert.InRange(PcmSeconds(mix), 3 + two.Duration.TotalSeconds - 0.05, 3 + two.Duration.TotalSeconds + 0.05);
    }

    [Fact]
    public void CustomWordIsCreatedOnceAndFoundWhateverItsCase()
    {
        Assert.Null(Word.Load("Kubernetes"));
        Word.Create("Kubernetes").Save();
        Assert.Equal("Kubernetes", Word.Load("kubernetes").Name);
        Word.Load("KUBERNETES").Save();
        Assert.Single(Word.All());
    }

    [Fact]
    public async Task LiveDictationShowsTheLinesAndLiveLineStreamedToTheLocalServer()
    {
        typeof(WhisperUI.HttpStartServers.StreamWhisperHttpStartServerMini).GetProperty("Instance").SetValue(null, null);   // as at the app's start (a test may have started one)
        var vm = IOC.Container.GetInstance<LiveDictationPageViewModel>();
        await vm.LoadAsync();   // the page starts the server itself: FastTranscribe's menu has no DictationPage
        var server = WhisperUI.HttpStartServers.StreamWhisperHttpStartServerMini.Instance;
        Assert.StartsWith("http://127.0.0.1:", server.Url);
        vm.Texts.Clear();

        var pcm = await CLIToolBox.ReadSamplesAsync(TwoPhrases());
        var bytes = System.Runtime.InteropServices.MemoryMarshal.AsBytes(pcm.AsSpan()).ToArray();
        using var http = new HttpClient();
        await http.PostAsync(server.Url + "reset", null);
        var reply = await http.PostAsync(server.Url + "stream", new ByteArrayContent(bytes));
        var json = Newtonsoft.Json.Linq.JObject.Parse(await reply.Content.ReadAsStringAsync());
        Assert.Single(json["lines"]);
        Assert.Equal(json["lines"][0].ToString(), Assert.Single(vm.Texts));
        Assert.Equal(json["live"].ToString(), vm.LiveText);
        Assert.Equal(System.Net.HttpStatusCode.NotFound, (await http.GetAsync(server.Url + "stream")).StatusCode);
    }

    [Fact]
    public async Task DictationOfAFileGivesALinePerPhraseAndShowsTheServerAddress()
    {
        var vm = IOC.Container.GetInstance<DictationPageViewModel>();
        await vm.LoadAsync();
        Assert.Equal(WhisperUI.HttpStartServers.StreamWhisperHttpStartServerMini.Instance.Url, vm.AppHost);
        vm.ResetCommand.Execute(null);
        vm.SelectedItem = new AudioDevice { Id = TwoPhrases(), IsFile = true };
        await vm.RecordAsync();
        Assert.Equal(2, vm.Texts.Count);
        Assert.Equal(100, vm.Percentage);
        Assert.False(vm.IsRecording);
    }

    [Fact]
    public async Task TranscribeHubAnswersAPathSentToTheDebugServerWithWhispersJson()
    {
        await IOC.Container.GetInstance<TranscribePageViewModel>().LoadAsync();
        await IOC.Container.GetInstance<TranscribePageViewModel>().LoadAsync();
        using var client = new System.Net.Sockets.TcpClient();
        await client.ConnectAsync(System.Net.IPAddress.Loopback, DebugTcpServer.Instance.Port);
        var stream = client.GetStream();
        var reader = new StreamReader(stream);
        var writer = new StreamWriter(stream) { AutoFlush = true };

        await writer.WriteLineAsync(TwoPhrases());
        var done = Newtonsoft.Json.Linq.JObject.Parse(await reader.ReadLineAsync());
        Assert.Equal("done", done["type"].ToString());
        Assert.Equal(2, done["result"]["transcription"].Count());
        Assert.StartsWith("00:00:0", done["result"]["transcription"][1]["timestamps"]["from"].ToString());

        await writer.WriteLineAsync(Path.Combine(folder, "missing.wav"));
        Assert.Equal("{\"type\":\"done\",\"result\":null}", await reader.ReadLineAsync());
    }

    [Fact]
    public async Task ModelIsDownloadedOnlyWithItsMD5AndThenSelected()
    {
        var models = IOC.Container.GetInstance<ModelsPageViewModel>();
        await models.LoadAsync();
        Assert.Contains(models.Models, m => m.Item.Name == "ggml-small.bin" && m.IsNotAvailable);

        var bytes = System.Text.Encoding.ASCII.GetBytes("ggml model weights");
        using var web = new LocalServer();
        web.Files["/x"] = ("application/octet-stream", bytes);
        var url = web.Url + "/";

        var wrong = new WhisperModelViewModel(new WhisperModelItem { Name = "ggml-x.bin", Url = url + "x", MD5 = "00", Size = 18 }, null);
        Assert.False(await wrong.DownloadAsync());
        Assert.True(wrong.IsNotAvailable);
        Assert.Empty(Directory.GetFiles(FileSystemService.WhisperModelsFolder));

        var md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(bytes));
        var right = new WhisperModelViewModel(new WhisperModelItem { Name = "ggml-x.bin", Url = url + "x", MD5 = md5, Size = 18 }, null);
        right.ClickCommand.Execute(null);
        for (int i = 0; i < 100 && !right.IsSelected; i++) await Task.Delay(50);
        Assert.False(right.IsNotAvailable);
        Assert.Equal(100, right.Percentage);
        Assert.True(right.IsSelected);
    }

    [Fact]
    public async Task VoiceTypingTranscribesEachRecordingAfresh()
    {
        var vm = IOC.Container.GetInstance<AIVoiceTypingPageViewModel>();
        Assert.Equal("Ctrl+Shift+Space", vm.HotkeyDisplayText);
        var enabled = () => new WhisperUI.Helpers.FuncConverter().Convert(vm.TranscribedText, typeof(bool), "CountToBoolConverter_1", "");   // the page's text buttons
        Assert.Equal(false, enabled());
        var sound = await CLIToolBox.ReadSamplesAsync(TwoPhrases());
        await vm.TranscribeAsync(sound);
        await vm.TranscribeAsync(sound);
        Assert.Equal(2, vm.TranscribedText.Split('\n').Length);
        Assert.Equal(true, enabled());
        using var llm = new WhisperUI.Stubs.LLMServiceStandIn();
        var settings = IOC.Container.GetInstance<IAppSettings>();
        (settings.LLMEndpoint, settings.LLMModel) = (llm.Url, "corrector");
        var heard = vm.TranscribedText;
        await vm.CorrectTextAsync();
        Assert.Equal("[corrector] " + heard, vm.TranscribedText);
        Assert.Contains(heard, llm.LastRequest["messages"][1]["content"].ToString());
        Assert.False(vm.IsProcessing);
        settings.LLMEndpoint = "http://localhost:1/v1";
        await vm.CorrectTextAsync();
        Assert.Equal("[corrector] " + heard, vm.TranscribedText);
    }

    [Fact]
    public async Task NssmInstallsTheServerAsAServiceAndRemovesIt()
    {
        var nssm = Path.Combine(folder, "nssm");
        File.WriteAllText(nssm, "#!/bin/sh\nm=\"$(dirname \"$0\")/installed\"\ncase \"$1\" in\n status) [ -f \"$m\" ] ;;\n install) echo \"$2 $3\" > \"$m\" ;;\n remove) rm \"$m\" ;;\nesac\n");
        File.SetUnixFileMode(nssm, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var vm = IOC.Container.GetInstance<WhisperUI.Apps.WhisperUI.NssmControlViewModel>();
        vm.NssmExecutable = nssm;
        await vm.LoadAsync();
        Assert.False(vm.Installed);
        await vm.ToggleInstallAsync();
        Assert.True(vm.Installed);
        Assert.Equal($"WhisperUIServer {Environment.ProcessPath}", File.ReadAllText(Path.Combine(folder, "installed")).Trim());
        await vm.ToggleInstallAsync();
        Assert.False(vm.Installed);

        vm.NssmExecutable = Path.Combine(folder, "no-nssm");
        await vm.ToggleInstallAsync();
        Assert.False(vm.Installed);
    }

    [Fact]
    public void ModelsAndMediaTrackPagesAreInTheirFlavoursShellMenus()
    {
        Assert.Contains(typeof(GPTModelsPage), GPTShellPageViewModel.CreateMenuItems().Select(m => m.PageType));
        AppGlobalSettings.IsMediaInfoProbeApp = true;
        try
        {
            Assert.Equal([typeof(MediaInfoPagePage), typeof(MediaInfoSrtPage)], HeicShellPageViewModel.CreateMenuItems().Select(m => m.PageType));
        }
        finally
        {
            AppGlobalSettings.IsMediaInfoProbeApp = false;
        }
    }

    [Fact]
    public async Task LiveRecordingShowsTheWordsLiveThenKeepsAndTranscribesTheWav()
    {
        var vm = IOC.Container.GetInstance<LiveHomePageViewModel>();
        await vm.LoadAsync();
        vm.SelectedSourceLanguage = "en";
        vm.SelectedRuntime = "GPU";
        var samples = await CLIToolBox.ReadSamplesAsync(TwoPhrases());
        for (int at = 0; at < samples.Length; at += 1600)
            vm.Heard(samples[at..Math.Min(at + 1600, samples.Length)]);
        Assert.Equal(2, vm.LiveText.Split(Environment.NewLine).Count(l => l.Length > 0)); // the first phrase finished, the second live

        var result = await vm.FinishRecordingAsync();
        try
        {
            Assert.Equal(Path.Combine(LiveHomePageViewModel.RecordingsFolder, result.DisplayName + ".wav"), vm.OutputReferenceAudioPath);
            Assert.Equal(samples.Length, (await CLIToolBox.ReadSamplesAsync(vm.OutputReferenceAudioPath)).Length);
            var json = Newtonsoft.Json.Linq.JObject.Parse(result.JSON);
            Assert.Equal("en", json["result"]["language"].ToString());
            Assert.Equal(2, json["transcription"].Count());
            Assert.Contains($"{vm.SelectedOption} GPU", json["transcription"][0]["text"].ToString());
            Assert.Null(await vm.FinishRecordingAsync());
        }
        finally
        {
            File.Delete(vm.OutputReferenceAudioPath);
        }
    }
}
