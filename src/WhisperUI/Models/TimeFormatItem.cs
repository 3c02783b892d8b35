using dalnefen.Toolkit14;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI.Models;

/// <summary>A time written in one format; its Copy button puts the value on the clipboard.</summary>
public class TimeFormatItem : ViewModelBase
{
    string _formatValue;

    public string FormatName { get; set; }

    public bool IsPrimary { get; set; }

    public string FormatValue { get => _formatValue; set => Set(ref _formatValue, value); }

    public SimpleCommand CopyCommand { get; } = new(p => CopyText((p as TimeFormatItem)?.FormatValue));

    public static void CopyText(string text)
    {
        if (text == null) return;
        var package = new DataPackage();
        package.SetText(text);
        Clipboard.SetContent(package);
    }
}
