using System.Security.Cryptography;
using dalnefen.Toolkit14;
using Newtonsoft.Json;

namespace WhisperUI;

/// <summary>A Whisper model of the catalogue (SpeechData/ggml-models.json): its file name, where to get it (relative to
/// IAppSettings.WhisperModelsUrl, or absolute), its size and, when known, its MD5.</summary>
public class WhisperModelItem
{
    public string Name { get; set; }
    public string Url { get; set; }
    public long Size { get; set; }
    public string MD5 { get; set; }

    public static List<WhisperModelItem> Catalogue() =>
        JsonConvert.DeserializeObject<List<WhisperModelItem>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SpeechData", "ggml-models.json")));
}

/// <summary>A model tile: a click downloads the model (progress, MD5 check) or, once it is there, selects it.</summary>
public class WhisperModelViewModel : ViewModelBase
{
    readonly Action<WhisperModelViewModel> selected;

    public WhisperModelViewModel(WhisperModelItem item, Action<WhisperModelViewModel> selected)
    {
        Item = item;
        this.selected = selected;
        ClickCommand = new SimpleCommand(async _ =>
        {
            if (IsNotAvailable) await DownloadAsync();
            if (!IsNotAvailable) Select();
        });
    }

    public WhisperModelItem Item { get; }

    public SimpleCommand ClickCommand { get; }

    public string Path => System.IO.Path.Combine(FileSystemService.WhisperModelsFolder, Item.Name);

    public bool IsNotAvailable => !File.Exists(Path);

    public bool IsSelected => SelectedModelName == Item.Name;

    public string Icon { get; set; }

    public string Size => $"{Item.Size / 1_000_000.0:0} MB";

    double _percentage;
    public double Percentage { get => _percentage; set => Set(ref _percentage, value); }

    /// <summary>The selected model's file name, kept in the models folder.</summary>
    public static string SelectedModelName
    {
        get => File.Exists(SelectionFile) ? File.ReadAllText(SelectionFile) : null;
        set { Directory.CreateDirectory(FileSystemService.WhisperModelsFolder); File.WriteAllText(SelectionFile, value); }
    }

    static string SelectionFile => System.IO.Path.Combine(FileSystemService.WhisperModelsFolder, "selected-model.txt");

    public void Select()
    {
        SelectedModelName = Item.Name;
        selected?.Invoke(this);
    }

    /// <summary>Downloads the model; a file whose MD5 is not the catalogue's is thrown away. Returns whether the model is there.</summary>
    public async Task<bool> DownloadAsync()
    {
        if (IsBusy) return false;
        using var _ = MakeBusy();
        var url = new Uri(new Uri(IOC.Container.GetInstance<IAppSettings>().WhisperModelsUrl), Item.Url);
        var part = Path + ".part";
        Directory.CreateDirectory(FileSystemService.WhisperModelsFolder);
        try
        {
            using var http = new HttpClient();
            using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            var total = response.Content.Headers.ContentLength ?? Item.Size;
            using (var source = await response.Content.ReadAsStreamAsync())
            using (var target = File.Create(part))
            {
                var buffer = new byte[81920];
                long done = 0;
                for (int n; (n = await source.ReadAsync(buffer)) > 0;)
                {
                    await target.WriteAsync(buffer.AsMemory(0, n));
                    done += n;
                    Percentage = total > 0 ? 100.0 * done / total : 0;
                }
            }
            if (Item.MD5.IsNotEmptyItems())
            {
                using var file = File.OpenRead(part);
                if (!Convert.ToHexString(await MD5.HashDataAsync(file)).Equals(Item.MD5, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            File.Move(part, Path, true);
            return true;
        }
        catch (Exception e) when (e is HttpRequestException or IOException)
        {
            IOC.Container.GetInstance<ICustomEvent>().TrackError(e);
            return false;
        }
        finally
        {
            File.Delete(part);
            RaisePropertyChanged(nameof(IsNotAvailable));
        }
    }
}
