using dalnefen.Toolkit14;
using ParallaxGalleryControl;

namespace WhisperUI;

/// <summary>One block of the TTS project (a control per block, so one view model each): edit its text, make its speech again, play it.</summary>
public class TTSBlockControlViewModel : ViewModelBase
{
    readonly IMediaPlayerInstance mediaPlayerInstance;

    public Func<XamlRoot> GetXamlRootCallback;

    public IRelativeProgressBar RelativeProgress { get; set; }

    public SimpleCommand SendCommand { get; }
    public SimpleCommand PlayCommand { get; }
    public SimpleCommand PauseCommand { get; }

    public TTSBlockControlViewModel(IMediaPlayerInstance mediaPlayerInstance)
    {
        this.mediaPlayerInstance = mediaPlayerInstance;
        SendCommand = new SimpleCommand(async _ => await SendAsync());
        PlayCommand = new SimpleCommand(_ => { if (SelectedItem?.ActiveFileName.IsNotEmptyItems() == true) mediaPlayerInstance.Play(SelectedItem.ActiveFileName); });
        PauseCommand = new SimpleCommand(_ => mediaPlayerInstance.Pause());
    }

    TTSMessageBlock _selectedItem;
    public TTSMessageBlock SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

    string _inputMessage;
    public string InputMessage { get => _inputMessage; set => Set(ref _inputMessage, value); }

    public override Task LoadAsync()
    {
        InputMessage = SelectedItem?.Message;
        return Task.CompletedTask;
    }

    /// <summary>The edited text becomes the block's text, and its speech is made again.</summary>
    public async Task<bool> SendAsync()
    {
        if (SelectedItem == null || IsBusy) return false;
        using var _ = MakeBusy();
        RelativeProgress?.Start();
        try
        {
            SelectedItem.Message = InputMessage;
            var project = IOC.Container.GetInstance<ChatTTSPageViewModel>().SelectedItem;
            return await SelectedItem.GenerateAsync(project?.Folder ?? Path.Combine(TTSProjectViewModel.ProjectsFolder, "_"));
        }
        finally
        {
            RelativeProgress?.Stop();
        }
    }
}
