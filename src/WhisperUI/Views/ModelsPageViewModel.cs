using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using WhisperUI.HttpStartServers;

namespace WhisperUI;

/// <summary>The Whisper models: download, verify and select one.</summary>
public class ModelsPageViewModel : ViewModelBase
{
    public Func<XamlRoot> GetXamlRootCallback;

    public ObservableCollection<WhisperModelViewModel> Models { get; } = new();

    /// <summary>Whether the local streaming-Whisper server runs.</summary>
    public bool IsServerActive => StreamWhisperHttpStartServerMini.Instance != null;

    public override Task LoadAsync()
    {
        using var _ = MakeBusy();
        Models.Clear();
        foreach (var item in WhisperModelItem.Catalogue())
            Models.Add(new WhisperModelViewModel(item, _ => { foreach (var m in Models) m.RaisePropertyChanged(nameof(WhisperModelViewModel.IsSelected)); }));
        RaisePropertyChanged(nameof(IsServerActive));
        return Task.CompletedTask;
    }
}
