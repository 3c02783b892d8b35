using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using Windows.Storage.Pickers;

namespace WhisperUI;

/// <summary>The voice clones of the TTS projects: list, play, delete, and clone a voice from a media file.</summary>
public class TTSVoicePageViewModel : ViewModelBase
{
    readonly ICustomEvent customEvent;
    readonly IMediaPlayerInstance mediaPlayerInstance;

    public Func<XamlRoot> GetXamlRootCallback;

    public ObservableCollection<TTSVoiceCloneViewModel> Messages { get; } = new();

    public SimpleCommand CreateVoiceCloneCommand { get; }

    public SimpleCommand ClearSelectionCommand { get; }

    public SimpleCommand PickFileCloneCommand { get; }

    public TTSVoicePageViewModel(ICustomEvent customEvent, IMediaPlayerInstance mediaPlayerInstance)
    {
        this.customEvent = customEvent;
        this.mediaPlayerInstance = mediaPlayerInstance;
        CreateVoiceCloneCommand = new SimpleCommand(async _ => await CreateVoiceCloneAsync());
        ClearSelectionCommand = new SimpleCommand(_ => SelectedItem = null);
        PickFileCloneCommand = new SimpleCommand(async _ => await PickFileCloneAsync());
    }

    TTSVoiceCloneViewModel _selectedItem;
    public TTSVoiceCloneViewModel SelectedItem
    {
        get => _selectedItem;
        set => Set(ref _selectedItem, value);
    }

    public override async Task LoadAsync()
    {
        using var _ = MakeBusy();
        Messages.Clear();
        foreach (var file in Directory.GetFiles(FileSystemService.TTSProjectsFolderVoiceClone, "*.wav").Order())
            Messages.Add(new TTSVoiceCloneViewModel(file, mediaPlayerInstance, item => Messages.Remove(item)));
    }

    /// <summary>Asks for a name and a cut of a media file, and makes the voice from it.</summary>
    async Task CreateVoiceCloneAsync()
    {
        using var _ = customEvent.StartOp(nameof(TTSVoicePageViewModel) + "_" + nameof(CreateVoiceCloneAsync));
        var dialog = new ContentDialog
        {
            XamlRoot = GetXamlRootCallback?.Invoke(),
            Title = "TTS_CloneVoice".Translate(),
            Content = new TTSCreateVoiceControl(),
            PrimaryButtonText = "TTS_Create".Translate(),
            CloseButtonText = "TTS_Cancel".Translate(),
        };
        if (await dialog.ShowAsync() != ContentDialogResult.Primary) return;
        using (MakeBusy())
            await TTSCreateVoiceControlViewModel.Instance.TryCreateVoiceAsync();
        await LoadAsync();
    }

    /// <summary>Makes a voice of a whole audio file, named after it.</summary>
    async Task PickFileCloneAsync()
    {
        var path = await GlobalApp.PickFilePathAsync(PickerLocationId.MusicLibrary, "*");
        if (path == null) return;
        using (MakeBusy())
            await CloneWholeFileAsync(path);
        await LoadAsync();
    }

    public async Task<string> CloneWholeFileAsync(string path)
    {
        using var _ = customEvent.StartOp(nameof(TTSVoicePageViewModel) + "_" + nameof(CloneWholeFileAsync));
        var pcm = await CLIToolBox.ConverToPCMAsync(path, "wav".GetTmpFileWithExtension(), null, null, null);
        if (pcm == null) return null;
        var target = Path.Combine(FileSystemService.TTSProjectsFolderVoiceClone, Apps.Downloader.SubhubPageItemViewModel.GetValidFileName(Path.GetFileNameWithoutExtension(path)) + ".wav");
        File.Move(pcm, target, true);
        return target;
    }
}
