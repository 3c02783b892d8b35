/*
 * Shows the torrents of TorrentService, filtered by Number and ordered by SortBy, in an observable
 * list for the page. Actions on the selected items run one at a time, and LoadAsync then rebuilds
 * the list so state filters and ordering stay current. Adding a torrent navigates to DLAddNewPage.
 */
using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using TPlayer.Apps.Downloader;
using WhisperUI;

namespace TPlayer.Views;

/// <summary>The torrent list: add, start, pause, stop, delete the selected ones, sort. Number picks the list:
/// 0 all, 1 active (checking, downloading, seeding), 2 not running (stopped, paused, error).</summary>
public class DLItemsPageViewModel : ViewModelBase
{
    readonly TorrentService _torrents;
    readonly INavigation _navigation;

    public DLItemsPageViewModel(TorrentService torrents, INavigation navigation)
    {
        _torrents = torrents;
        _navigation = navigation;
        AddNewCommand = new(_ => _navigation.Navigate(typeof(DLAddNewPage)));
        StartCommand = new(async _ => await ForSelectedAsync(i => i.StartAsync()));
        PauseCommand = new(async _ => await ForSelectedAsync(i => i.PauseAsync()));
        StopCommand = new(async _ => await ForSelectedAsync(i => i.StopAsync()));
        DeleteCommand = new(async _ => await ForSelectedAsync(i => _torrents.RemoveAsync(i)));
        // The sort key comes from the command parameter. A non-string parameter falls back to
        // "Default", which keeps the service's order.
        SelectSortCommand = new(async p => { SortBy = p as string ?? "Default"; await LoadAsync(); });
    }

    public Microsoft.UI.Dispatching.DispatcherQueue DispatcherQueue { get; set; }

    public int Number { get; set; }

    public ObservableCollection<IDLItem> Items { get; } = new();

    public IDLItem[] SelectedItems { get; set; }

    string _sortBy = "Default";
    public string SortBy { get => _sortBy; set => Set(ref _sortBy, value); }

    public SimpleCommand AddNewCommand { get; }
    public SimpleCommand StartCommand { get; }
    public SimpleCommand PauseCommand { get; }
    public SimpleCommand StopCommand { get; }
    public SimpleCommand DeleteCommand { get; }
    public SimpleCommand SelectSortCommand { get; }

    /// <summary>
    /// These states count as active for Number 1. Number 2 takes every other state, so the two
    /// lists split all items between them.
    /// </summary>
    static readonly string[] Active = ["Hashing", "Downloading", "Seeding", "Starting", "Metadata"];

    public override Task LoadAsync()
    {
        var items = _torrents.Items.Where(i => Number switch
        {
            1 => Active.Contains(i.State),
            2 => !Active.Contains(i.State),
            _ => true,
        });
        // ByRemaining orders by the amount still to download: Size 1000 at Progress 40 gives 1000
        // * 60 / 100 = 600.
        items = SortBy switch
        {
            "ByFileName" => items.OrderBy(i => i.Name, StringComparer.OrdinalIgnoreCase),
            "ByFileSize" => items.OrderByDescending(i => i.Size),
            "ByProgress" => items.OrderByDescending(i => i.Progress),
            "ByRemaining" => items.OrderBy(i => i.Size * (100 - i.Progress) / 100),
            "ByDownloadSpeed" => items.OrderByDescending(i => i.Speed.DownloadSpeed),
            "ByUploadSpeed" => items.OrderByDescending(i => i.Speed.UploadSpeed),
            _ => items,
        };
        // The query runs once into a list before Items is cleared, so the page sees one clear
        // followed by adds of the finished result.
        var list = items.ToList();
        Items.Clear();
        foreach (var item in list) Items.Add(item);
        return Task.CompletedTask;
    }

    async Task ForSelectedAsync(Func<IDLItem, Task> action)
    {
        using var _ = MakeBusy();
        // A null selection does nothing. Items are processed in order, each awaited before the
        // next, and the list is then reloaded to reflect the new states.
        foreach (var item in SelectedItems ?? []) await action(item);
        await LoadAsync();
    }
}
