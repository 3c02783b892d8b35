/*
 * View models for a torrent's row and for the row of one of its files. Each wraps a SelectedItem
 * and exposes text properties that are formatted on every read and are null while no item is set.
 * Between StartListen and StopListen, a one-second System.Threading.Timer re-raises their change
 * notifications so bindings read the live values again. Nothing is cached, so each refresh
 * reflects the item's current state.
 */
using dalnefen.Toolkit14;
using WhisperUI;

namespace TPlayer.Controls;

/// <summary>One torrent's row: progress, peers, speed, size and file count, refreshed every second while shown;
/// Open shows its details.</summary>
public class DLItemControlViewModel : ViewModelBase
{
    /// <summary>
    /// Null while not listening.
    /// </summary>
    System.Threading.Timer _timer;

    public DLItemControlViewModel()
    {
        UseLocalDispather = true;
        // SelectedItem is read when the command runs, so it opens the item shown at click time.
        OpenCommand = new(_ => IOC.Container.GetInstance<INavigation>().Navigate(typeof(TPlayer.Views.DLItemDetailPage), SelectedItem));
    }

    IDLItem _selectedItem;
    public IDLItem SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

    public SimpleCommand OpenCommand { get; protected set; }

    /// <summary>
    /// The "0.#" format keeps at most one decimal: 42.37 gives "42.4 %", and 50 gives "50 %".
    /// </summary>
    public string Progress => SelectedItem == null ? null : $"{SelectedItem.Progress:0.#} %";
    public string Peers => SelectedItem == null ? null : $"{SelectedItem.Peers.Seeds} / {SelectedItem.Peers.Leechs}";
    /// <summary>
    /// A null from PerSec is shown as "0 B/s".
    /// </summary>
    public string Speed => SelectedItem == null ? null : $"↓ {SelectedItem.Speed.DownloadSpeed.PerSec() ?? "0 B/s"}  ↑ {SelectedItem.Speed.UploadSpeed.PerSec() ?? "0 B/s"}";
    public string Size => SelectedItem == null ? null : DLItemSizes.Text(SelectedItem.Size);
    public string Count => SelectedItem == null ? null : $"{SelectedItem.Count} files";

    public override Task LoadAsync()
    {
        Refresh();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Virtual so that derived rows can raise more names. The timer calls it off the UI thread.
    /// </summary>
    protected virtual void Refresh()
    {
        foreach (var name in new[] { nameof(Progress), nameof(Peers), nameof(Speed), nameof(Size), nameof(Count), nameof(SelectedItem) })
            RaisePropertyChanged(name);
    }

    public void StartListen()
    {
        // Stopping first keeps a repeated StartListen from leaving an older timer running.
        StopListen();
        // The first tick comes after one second, then one every second.
        _timer = new(_ => Refresh(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
    }

    public void StopListen()
    {
        _timer?.Dispose();
        // Cleared after disposal so a second StopListen does nothing.
        _timer = null;
    }
}

/// <summary>One file's row of a torrent.</summary>
public class DLItemFileControlViewModel : ViewModelBase
{
    System.Threading.Timer _timer;

    public DLItemFileControlViewModel()
    {
        UseLocalDispather = true;
    }

    IDLItemFile _selectedItem;
    public IDLItemFile SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

    public string Size => SelectedItem == null ? null : DLItemSizes.Text(SelectedItem.Size);
    public string Progress => SelectedItem == null ? null : $"{SelectedItem.Progress:0.#} %";

    public override Task LoadAsync()
    {
        Refresh();
        return Task.CompletedTask;
    }

    void Refresh()
    {
        RaisePropertyChanged(nameof(Size));
        RaisePropertyChanged(nameof(Progress));
        RaisePropertyChanged(nameof(SelectedItem));
    }

    public void StartListen()
    {
        StopListen();
        _timer = new(_ => Refresh(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
    }

    public void StopListen()
    {
        _timer?.Dispose();
        _timer = null;
    }
}

/// <summary>
/// Sizes of zero or less are shown as "0 B" and are not passed to ToFileSizeText.
/// </summary>
public static class DLItemSizes
{
    /// <summary>Bytes as text ("1.5 MB").</summary>
    public static string Text(double bytes) => bytes <= 0 ? "0 B" : bytes.ToFileSizeText();
}
