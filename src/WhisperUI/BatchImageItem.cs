using dalnefen.Toolkit14;
using Microsoft.UI.Xaml.Media.Imaging;

namespace WhisperUI;

/// <summary>An image of the batch resizer: its size now, its size to be, and the result.</summary>
public class BatchImageItem(string filePath, uint width, uint height) : ViewModelBase
{
    public string FilePath { get; } = filePath;
    public uint Width { get; } = width;
    public uint Height { get; } = height;

    public string FileName => Path.GetFileName(FilePath);
    public string FileSizeText => new FileInfo(FilePath).Length.ToFileSizeText();
    public string DimensionsText => $"{Width} × {Height}";

    ImageSource _thumbnail;
    public ImageSource Thumbnail => _thumbnail ??= new BitmapImage(new Uri(FilePath)) { DecodePixelWidth = 200 };

    string _newDimensionsText;
    public string NewDimensionsText { get => _newDimensionsText; set => Set(ref _newDimensionsText, value); }

    string _outputPath, _error;
    public string OutputPath { get => _outputPath; set { Set(ref _outputPath, value); RaiseStatus(); } }
    public string Error { get => _error; set { Set(ref _error, value); RaiseStatus(); } }

    /// <summary>Done (a check), failed (a warning) or waiting (nothing).</summary>
    public string StatusIcon => OutputPath != null ? "\uE73E" : Error != null ? "\uE7BA" : "";

    public Brush StatusColor => new SolidColorBrush(OutputPath != null ? Microsoft.UI.Colors.SeaGreen : Microsoft.UI.Colors.OrangeRed);

    void RaiseStatus()
    {
        RaisePropertyChanged(nameof(StatusIcon));
        RaisePropertyChanged(nameof(StatusColor));
    }
}

/// <summary>An input photo of the photo operations page.</summary>
public class InputImageItem(string filePath)
{
    public string FilePath { get; } = filePath;

    public string FileName => Path.GetFileName(FilePath);

    ImageSource _thumbnail;
    public ImageSource Thumbnail => _thumbnail ??= new BitmapImage(new Uri(FilePath)) { DecodePixelWidth = 200 };
}

/// <summary>A style of the photo generator.</summary>
public class StylePresetItem(string key, string displayName, string glyph) : ViewModelBase
{
    public string Key { get; } = key;
    public string DisplayName { get; } = displayName;
    public string Glyph { get; } = glyph;

    bool _isSelected;
    public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }
}

/// <summary>An image of the photo generator's history.</summary>
public class ImageHistoryItem(string path)
{
    public string Path { get; } = path;

    public int Index { get; set; }

    ImageSource _thumbnail;
    public ImageSource Thumbnail => _thumbnail ??= new BitmapImage(new Uri(Path)) { DecodePixelWidth = 120 };
}
