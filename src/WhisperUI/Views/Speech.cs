namespace WhisperUI;

/// <summary>The app logo at the top left (core's control); the media info pages only host it.</summary>
public sealed partial class LogoLeftTopControl : UserControl
{
}

/// <summary>A brush for a bool: TrueBrush for true, FalseBrush otherwise (null leaves the default).</summary>
public partial class BoolToBrushConverter : IValueConverter
{
    public Brush TrueBrush { get; set; }

    public Brush FalseBrush { get; set; }

    public object Convert(object value, Type targetType, object parameter, string language) => value is true ? TrueBrush : FalseBrush;

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

public static partial class ApplicationShared
{
    /// <summary>The running flavour's display name (strings key AppName_&lt;flavour&gt;).</summary>
    public static string UpdateAppName()
    {
        var flavour = typeof(AppGlobalSettings).GetProperties()
            .FirstOrDefault(p => p.PropertyType == typeof(bool) && p.Name.StartsWith("Is") && p.Name.EndsWith("App") && p.Name != "IsUno5App" && p.Name != "IsSkiaMacOSApp" && (bool)p.GetValue(null));
        return Extension.Translate("AppName_" + (flavour?.Name[2..^3] ?? "WhisperUI"));
    }
}

public static partial class WinUI3Helper
{
    /// <summary>Shows a dialog with the title and content, closed with OK.</summary>
    public static async Task DisplayDialogAsync(XamlRoot xamlRoot, object title, object content)
    {
        var dialog = new ContentDialog { XamlRoot = xamlRoot, Title = title, Content = content, CloseButtonText = "OK".Translate() };
        await dialog.ShowAsync();
    }
}
