using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>Dictation's progress, as the chat pages show it.</summary>
public partial class DictationPageViewModel : ViewModelBase
{
    bool _shouldShowProgrossBar;
    double _percentage;

    public bool ShouldShowProgrossBar { get => _shouldShowProgrossBar; set => Set(ref _shouldShowProgrossBar, value); }

    public double Percentage { get => _percentage; set => Set(ref _percentage, value); }
}
