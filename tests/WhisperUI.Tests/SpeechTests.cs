using System.Diagnostics;
using dalnefen.Toolkit14;

namespace WhisperUI.Tests;

/// <summary>The speech area's jobs. One class: its tests share FileSystemService.TTSRootFolder, pointed at a temp folder.</summary>
public class SpeechTests : IDisposable
{
    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "speech-" + Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>Registers the services before any test of the assembly resolves from IOC (that locks the container).</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void RegisterServices() => App.RegisterServices();

    public SpeechTests()
    {
        FileSystemService.TTSRootFolder = folder;
    }

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>A spoken WAV made with espeak-ng.</summary>
    string Speech(string text, string name = "speech.wav")
    {
        var path = Path.Combine(folder, name);
        Process.Start("espeak-ng", new[] { "-w", path, text }).WaitForExit();
        return path;
    }

    /// <summary>Seconds of sound in a 16 kHz mono 16-bit PCM WAV (a 44-byte header).</summary>
    static double PcmSeconds(string wav) => (new FileInfo(wav).Length - 44) / 32000.0;

    [Fact]
    public void TTSShellListsTheVoicesPage()
    {
        Assert.Contains(TTSShellPageViewModel.MenuPages(), p => p.Page == typeof(TTSVoicePage));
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
}
