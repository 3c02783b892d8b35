using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>The yt-dlp downloads: a URL pasted (or handed over by the podcast page) runs yt-dlp into the save folder.</summary>
[Singleton]
public class YtDlpPageViewModel : ViewModelBase
{
    public Func<XamlRoot> GetXamlRootCallback;

    public ObservableCollection<YtDlpItemViewModel> Messages { get; } = new();

    YtDlpItemViewModel _selectedItem;
    public YtDlpItemViewModel SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

    string _queryText;
    public string QueryText { get => _queryText; set => Set(ref _queryText, value); }

    public SimpleCommand DownloadNowCommand { get; }
    public SimpleCommand CloseCommand { get; }

    public YtDlpPageViewModel()
    {
        DownloadNowCommand = new(async _ =>
        {
            var url = QueryText?.Trim();
            if (url.IsEmptyItems()) return;
            QueryText = string.Empty;
            await DownloadAsync(url);
        });
        // Close: cancels what still runs and clears the list.
        CloseCommand = new(_ =>
        {
            foreach (var item in Messages) item.CancelCommand.Execute(null);
            Messages.Clear();
        });
    }

    /// <summary>Runs yt-dlp on the URL; the item is listed first and follows the download until it ends.</summary>
    public async Task<YtDlpItemViewModel> DownloadAsync(string url, string displayName = null, string imageUrl = null)
    {
        var item = new YtDlpItemViewModel(this) { Url = url, DisplayName = displayName ?? url, ImageUrl = imageUrl };
        await StartAsync(item);
        return item;
    }

    /// <summary>Lists the item (once) and runs its download.</summary>
    public async Task StartAsync(YtDlpItemViewModel item)
    {
        if (item.IsBusy) return;
        await IOC.RunAtUI(() => { if (!Messages.Contains(item)) Messages.Insert(0, item); });
        await item.RunAsync(AppGlobalSettings.SaveLocationPath.IfEmptyUse(AppGlobalSettings.DefaultDownloadFolder),
            AppGlobalSettings.IsYtDlpMusicApp || AppGlobalSettings.IsAudioGrabberProApp || AppGlobalSettings.IsPodcastDLApp);
    }

    internal async Task ShowLogAsync(YtDlpItemViewModel item)
    {
        var root = GetXamlRootCallback?.Invoke();
        if (root != null) await WinUI3Helper.DisplayDialogAsync(root, item.DisplayName, item.Log);
    }
}

/// <summary>One yt-dlp run: its progress, speed, log and the file it made.</summary>
public class YtDlpItemViewModel : ViewModelBase
{
    readonly YtDlpPageViewModel _owner;
    readonly System.Text.StringBuilder _log = new();
    Process _process;

    public YtDlpItemViewModel(YtDlpPageViewModel owner)
    {
        _owner = owner;
        UseLocalDispather = true;
        PlayCommand = new(async _ => { if (HasFile) await GlobalApp.OpenFileAsync(FilePath); });
        LogCommand = new(async _ => await _owner.ShowLogAsync(this));
        CancelCommand = new(_ =>
        {
            try { if (_process is { HasExited: false }) _process.Kill(true); } catch (InvalidOperationException) { }
        });
        DeleteCommand = new(_ =>
        {
            if (!Finished) return;
            if (HasFile) File.Delete(FilePath);
            _owner.Messages.Remove(this);
        });
    }

    public string Url { get; set; }

    /// <summary>A podcast episode's title and its podcast's name.</summary>
    public string Title { get; set; }
    public string PlaylistName { get; set; }

    string _displayName;
    public string DisplayName { get => _displayName; set => Set(ref _displayName, value); }

    string _status;
    public string Status { get => _status; set => Set(ref _status, value); }

    string _imageUrl;
    public string ImageUrl { get => _imageUrl; set => Set(ref _imageUrl, value); }

    double _progressValue;
    public double ProgressValue { get => _progressValue; set => Set(ref _progressValue, value); }

    double _bytesPerSeconds;
    public double BytesPerSeconds { get => _bytesPerSeconds; set => Set(ref _bytesPerSeconds, value); }

    string _filePath;
    public string FilePath { get => _filePath; set { Set(ref _filePath, value); RaisePropertyChanged(nameof(HasFile)); } }

    public bool HasFile => FilePath != null && File.Exists(FilePath);

    bool _finished;
    public bool Finished { get => _finished; set => Set(ref _finished, value); }

    public ObservableCollection<string> TagValues { get; } = new();

    public string Log => _log.ToString();

    public SimpleCommand PlayCommand { get; }
    public SimpleCommand LogCommand { get; }
    public SimpleCommand DeleteCommand { get; }
    public SimpleCommand CancelCommand { get; }

    internal async Task RunAsync(string folder, bool audioOnly)
    {
        using var _ = MakeBusy();
        Directory.CreateDirectory(folder);
        var start = new ProcessStartInfo(AppGlobalSettings.YtDlpPath)
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true,
        };
        foreach (var arg in new[] { "--newline", "--progress", "--no-simulate", "--no-playlist",
            "--print", "before_dl:[info] %(title)s|%(thumbnail)s",
            "--print", "after_move:[file] %(filepath)s",
            "--progress-template", "download:[progress] %(progress.downloaded_bytes)s|%(progress.total_bytes)s|%(progress.total_bytes_estimate)s|%(progress.speed)s",
            "-o", Path.Combine(folder, "%(title)s.%(ext)s") })
            start.ArgumentList.Add(arg);
        if (!string.IsNullOrEmpty(Path.GetDirectoryName(AppGlobalSettings.FFmpegPath)))   // a bare name or none: yt-dlp finds ffmpeg on PATH
        {
            start.ArgumentList.Add("--ffmpeg-location");
            start.ArgumentList.Add(AppGlobalSettings.FFmpegPath);
        }
        if (audioOnly)
        {
            start.ArgumentList.Add("-x");
            start.ArgumentList.Add("--audio-format");
            start.ArgumentList.Add("mp3");
            TagValues.Add("mp3");
        }
        start.ArgumentList.Add(Url);
        Status = "Downloading".Translate();
        try
        {
            _process = Process.Start(start);
            var errors = Task.Run(async () =>
            {
                string line;
                while ((line = await _process.StandardError.ReadLineAsync()) != null) ReadLine(line);
            });
            string output;
            while ((output = await _process.StandardOutput.ReadLineAsync()) != null) ReadLine(output);
            await errors;
            await _process.WaitForExitAsync();
            Status = _process.ExitCode == 0 ? "Finished".Translate() : "Failed".Translate();
        }
        catch (System.ComponentModel.Win32Exception e)
        {
            ReadLine($"ERROR: {AppGlobalSettings.YtDlpPath}: {e.Message}");
            Status = "Failed".Translate();
        }
        BytesPerSeconds = 0;
        Finished = true;
        RaisePropertyChanged(nameof(HasFile));
    }

    /// <summary>Reads one line of yt-dlp's output: the title and thumbnail, the progress, the file made.</summary>
    public void ReadLine(string line)
    {
        lock (_log) _log.AppendLine(line);
        if (line.StartsWith("[info] "))
        {
            var parts = line[7..].Split('|');
            DisplayName = string.Join("|", parts.Length > 1 ? parts[..^1] : parts);
            if (parts.Length > 1 && parts[^1].StartsWith("http")) ImageUrl = parts[^1];
        }
        else if (line.StartsWith("[progress] "))
        {
            var v = line[11..].Split('|').Select(AsDouble).ToArray();
            var total = v[1] ?? v[2];
            if (v[0] != null && total > 0) ProgressValue = Math.Min(100, v[0].Value * 100 / total.Value);
            BytesPerSeconds = v[3] ?? 0;
        }
        else if (line.StartsWith("[file] "))
        {
            FilePath = line[7..];
            ProgressValue = 100;
        }
        else if (line.StartsWith("ERROR:"))
        {
            Status = line;
        }
    }

    static double? AsDouble(string s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;
}
