using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>A chat bubble with a generated image: open it, copy it to Downloads, save it elsewhere, see its log.</summary>
public class ChatImageBubbleControlViewModel : ViewModelBase
{
    MessageItem _item;

    public MessageItem Item { get => _item; set => Set(ref _item, value); }

    /// <summary>The bubble's image file.</summary>
    public string ImagePath => Item?.ImagePath?.FirstOrDefault(File.Exists);

    public bool HasImage => ImagePath != null;

    public bool IsNotPixelPioneerApp => !AppGlobalSettings.IsPixelPioneerApp;

    public SimpleCommand OpenCommand { get; }
    public SimpleCommand DownloadCommand { get; }
    public SimpleCommand SaveCommand { get; }
    public SimpleCommand LogsCommand { get; }

    /// <summary>Where DownloadCommand copies the image.</summary>
    public static string DownloadsFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

    public ChatImageBubbleControlViewModel()
    {
        OpenCommand = new SimpleCommand(async _ => { if (HasImage) await GlobalApp.OpenFileAsync(ImagePath); });
        DownloadCommand = new SimpleCommand(async _ => { if (HasImage) await GlobalApp.OpenFileAsync(Path.GetDirectoryName(Download(DownloadsFolder))); });
        SaveCommand = new SimpleCommand(async _ => await SaveAsync());
        LogsCommand = new SimpleCommand(async _ =>
        {
            var dialog = new ContentDialog
            {
                XamlRoot = GlobalApp.Window.Content.XamlRoot,
                Title = Path.GetFileName(ImagePath),
                Content = new TextBlock { Text = Item?.Message ?? "", TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true },
                CloseButtonText = Extension.Translate("Chat_Close"),
            };
            await dialog.ShowAsync();
        });
    }

    public override Task LoadAsync()
    {
        RaisePropertyChanged(nameof(ImagePath));
        RaisePropertyChanged(nameof(HasImage));
        return Task.CompletedTask;
    }

    /// <summary>Copies the image into the folder under a name not yet taken there; returns the copy's path.</summary>
    public string Download(string folder)
    {
        Directory.CreateDirectory(folder);
        var name = Path.GetFileNameWithoutExtension(ImagePath);
        var extension = Path.GetExtension(ImagePath);
        var target = Path.Combine(folder, name + extension);
        for (var i = 1; File.Exists(target); i++) target = Path.Combine(folder, $"{name} ({i}){extension}");
        File.Copy(ImagePath, target);
        return target;
    }

    async Task SaveAsync()
    {
        if (!HasImage) return;
        await GlobalApp.SaveCopyAsAsync(ImagePath, Path.GetFileName(ImagePath), Path.GetExtension(ImagePath).TrimStart('.').ToUpperInvariant(), Path.GetExtension(ImagePath));
    }
}
