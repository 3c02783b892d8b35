/*
 * Lists the .wav voice clones in name order and mirrors the chosen one into AppGlobalSettings.
 * Setup restores the stored choice quietly; a user's choice writes the path and clears
 * TTSFastTTSItem; both run SelectedItemChangedCallback.
 */
using System.Collections.ObjectModel;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>Picks the voice clone the TTS project speaks with (AppGlobalSettings.TTSFastTTSItemSpeakerFilePath).</summary>
public class TTSSpeakerPageViewModel : ViewModelBase
{
    public IMediaPlayerInstance MediaPlayerInstance { get; }

    public Func<XamlRoot> GetXamlRootCallback;

    public Action SelectedItemChangedCallback;

    public ObservableCollection<TTSVoiceCloneViewModel> Items { get; } = new();

    public SimpleCommand ClearSelectionCommand { get; }

    public TTSSpeakerPageViewModel(IMediaPlayerInstance mediaPlayerInstance)
    {
        MediaPlayerInstance = mediaPlayerInstance;
        ClearSelectionCommand = new SimpleCommand(_ => SelectedItem = null);
    }

    TTSVoiceCloneViewModel _selectedItem;
    public TTSVoiceCloneViewModel SelectedItem
    {
        get => _selectedItem;
        set
        {
            // Set returns false for an unchanged value, so picking the same clone again leaves the
            // settings alone.
            if (!Set(ref _selectedItem, value)) return;
            AppGlobalSettings.TTSFastTTSItem = null;
            AppGlobalSettings.TTSFastTTSItemSpeakerFilePath = value?.Path;
            SelectedItemChangedCallback?.Invoke();
        }
    }

    /// <summary>Lists the voice clones, the chosen one selected.</summary>
    public Task Setup()
    {
        using var _ = MakeBusy();
        Items.Clear();
        foreach (var file in Directory.GetFiles(FileSystemService.TTSProjectsFolderVoiceClone, "*.wav").Order())
            Items.Add(new TTSVoiceCloneViewModel(file, MediaPlayerInstance, item => Items.Remove(item)));
        // The field is written, so no change is raised and TTSFastTTSItem stays; a stored path not
        // found leaves nothing selected.
        _selectedItem = Items.FirstOrDefault(i => i.Path == AppGlobalSettings.TTSFastTTSItemSpeakerFilePath);
        SelectedItemChangedCallback?.Invoke();
        return Task.CompletedTask;
    }
}
