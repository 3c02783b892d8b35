using System.Collections.ObjectModel;
using System.Diagnostics;
using dalnefen.Toolkit14;

namespace WhisperUI.Apps.Downloader;

/// <summary>Searches YouTube with yt-dlp ("ytsearch"); choosing a result downloads it with the yt-dlp downloads.</summary>
public class YoutubePageViewModel(YtDlpPageViewModel downloads) : ViewModelBase
{
    public ObservableCollection<YtDlpItemViewModel> Messages { get; } = new();

    string _queryText;
    public string QueryText { get => _queryText; set => Set(ref _queryText, value); }

    YtDlpItemViewModel _selectedItem;
    public YtDlpItemViewModel SelectedItem
    {
        get => _selectedItem;
        set
        {
            if (Set(ref _selectedItem, value) && value != null && !value.Finished) _ = downloads.StartAsync(value);
        }
    }

    public async Task SearchAsync()
    {
        var query = QueryText?.Trim();
        if (query.IsEmptyItems()) return;
        using var _ = MakeBusy();
        Messages.Clear();
        var start = new ProcessStartInfo(AppGlobalSettings.YtDlpPath) { RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true };
        foreach (var arg in new[] { "--flat-playlist", "--print", "%(url)s|%(title)s|%(thumbnails.-1.url)s", $"ytsearch20:{query}" })
            start.ArgumentList.Add(arg);
        try
        {
            using var p = Process.Start(start);
            string line;
            while ((line = await p.StandardOutput.ReadLineAsync()) != null)
            {
                var parts = line.Split('|');
                if (parts.Length < 3 || !parts[0].StartsWith("http")) continue;
                Messages.Add(new YtDlpItemViewModel(downloads) { Url = parts[0], DisplayName = string.Join("|", parts[1..^1]), ImageUrl = parts[^1].StartsWith("http") ? parts[^1] : null });
            }
        }
        catch (System.ComponentModel.Win32Exception e)
        {
            (IOC.Container.GetInstance<IDownloadManager>() as DownloadManager)?.Report($"{AppGlobalSettings.YtDlpPath}: {e.Message}");
        }
    }
}
