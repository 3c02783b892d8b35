/*
 * Backs the buttons of one file: playing it through TheFilePlayer, copying its URL, and
 * downloading it with progress. Errors from play and download are tracked, not thrown.
 */
using dalnefen.ScorpioPlayer.Core.Cast;
using dalnefen.Toolkit14;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI;

/// <summary>The buttons of one file (PlaybackButtonControl): play it (or send it to the user's device), copy its
/// address, download it.</summary>
public class PlaybackButtonControlViewModel(TheFilePlayer player) : ViewModelBase
{
    TheFile _item;
    /// <summary>
    /// Setting the file also raises CanPlay, which needs a non-empty Url.
    /// </summary>
    public TheFile Item { get => _item; set { Set(ref _item, value); RaisePropertyChanged(nameof(CanPlay)); } }

    public bool CanPlay => Item?.Url.IsNotEmptyItems() == true;

    public GoogleTV GoogleTV { get; } = new();

    public CastManager CastManager { get; } = new();

    bool _copied;
    public bool Copied { get => _copied; private set => Set(ref _copied, value); }

    double _theFileProgress;
    /// <summary>How much of the file is downloaded (0..1).</summary>
    public double TheFileProgress { get => _theFileProgress; private set { Set(ref _theFileProgress, value); RaisePropertyChanged(nameof(DownloadProgress)); } }

    /// <summary>The same in percent.</summary>
    public double DownloadProgress => TheFileProgress * 100;

    /// <summary>
    /// Each get returns a new command, and a failed playback is only tracked.
    /// </summary>
    public SimpleCommand PlaybackCommand => new(async _ =>
    {
        try { await player.PlayAsync(Item); }
        catch (Exception e) { e.TrackError(); }
    });

    public SimpleCommand CopyCommand => new(_ =>
    {
        var package = new DataPackage();
        package.SetText(Item.Url);
        Clipboard.SetContent(package);
        // Copied is set once here and never reset by this class.
        Copied = true;
    });

    public SimpleCommand DownloadCommand => new(async _ => await DownloadAsync());

    public async Task<string> DownloadAsync()
    {
        try
        {
            // The player reports progress from 0 to 1 and returns a string from the download. On
            // failure the error is tracked and null is returned.
            return await player.DownloadAsync(Item, new Progress<double>(p => TheFileProgress = p));
        }
        catch (Exception e)
        {
            e.TrackError();
            return null;
        }
    }
}
