using CommunityToolkit.WinUI.UI.Controls;

namespace WhisperUI;

// Partial piece (brief rule 2) of the downloader's DLStatusBarControl (Ui/Control/DLStatusBarControl.*): HeicShellPage
// only places it; the owner's file brings its members.
public sealed partial class DLStatusBarControl : UserControl
{
}

// Partial piece (brief rule 2) of the chat area's LogoControl, the app's logo that heads a dialog.
public partial class LogoControl : UserControl
{
}

public static partial class WinUI3Helper
{
    /// <summary>A button of a dialog and what it does.</summary>
    public partial record DialogButtonAction(string Text, Func<Task> Action);

    /// <summary>Shows a dialog with the title (a text or an element), the content and the buttons (null ones are
    /// skipped) and a Close button; runs the action of the button pressed.</summary>
    public static async Task DisplayDialogAsync(XamlRoot xamlRoot, object title, object content, params DialogButtonAction[] buttons)
    {
        var actions = (buttons ?? []).Where(b => b != null).ToList();
        var dialog = new ContentDialog
        {
            XamlRoot = xamlRoot,
            Title = title,
            Content = content,
            CloseButtonText = Extension.Translate("Close"),
            PrimaryButtonText = actions.ElementAtOrDefault(0)?.Text ?? "",
            SecondaryButtonText = actions.ElementAtOrDefault(1)?.Text ?? "",
        };
        var result = await dialog.ShowAsync();
        var pressed = result == ContentDialogResult.Primary ? actions.ElementAtOrDefault(0)
            : result == ContentDialogResult.Secondary ? actions.ElementAtOrDefault(1) : null;
        if (pressed?.Action != null) await pressed.Action();
    }
}

// Partial piece (brief rule 2) of the downloader's ReportAIControl (MyDlBackgroundPage/.../ReportAIControl.*): the
// images area's pages only place it; the owner's file brings its members.
public sealed partial class ReportAIControl : UserControl
{
}

// Partial piece (brief rule 2) of the chat area's MessageItem, the chat model, with the members the Stable Diffusion
// pages set: the text and the images of a message.
public partial class MessageItem
{
    public string Message { get; set; }

    public bool IsSystemMessage { get; set; }

    public string[] ImagePath { get; set; }
}

// Partial pieces (brief rule 2) of the chat area's bubbles (ChatBubbleControl; ChatImageBubbleControl in
// repos/PersonalVpnServer/WhisperUI/Views/ChatImageBubbleControl.*): the Stable Diffusion pages only place them.
public partial class ChatBubbleControl : UserControl
{
}

public sealed partial class ChatImageBubbleControl : UserControl
{
}

// Partial piece (brief rule 2) of the chat area's ChatImageBubbleControlViewModel: MediaPlayerFFControlViewModel only
// names it in its telemetry.
public partial class ChatImageBubbleControlViewModel
{
}

public static partial class ImagesAndVideoPageExtensions
{
    /// <summary>Runs the action on the UI thread after the delay (ms), once the page has settled.</summary>
    public static async void SafeExecuteAfterSuspendTimer(this Page page, int milliseconds, Action action)
    {
        await Task.Delay(milliseconds);
        await IOC.RunAtUI(action);
    }
}

// Partial piece (brief rule 2) of the speech area's WinUIControlsExtension (WhisperScorpioPlayer/WhisperSubPlayerExtensions.cs),
// written as there, for FaceFusionPage's trim range while that file is out of this branch's build.
public static partial class WinUIControlsExtension
{
    public static RangeSelector GetRangeSelector(this dalnefen.Toolkit14.ViewModelBase VM, Microsoft.UI.Xaml.ResourceDictionary Resources)
    {
        var converter = (Microsoft.UI.Xaml.Data.IValueConverter?)(Resources.TryGetValue("TimeSpanTimeSpanDoubleValueConverter", out var c) ? c : Microsoft.UI.Xaml.Application.Current.Resources["TimeSpanTimeSpanDoubleValueConverter"]);
        var r = new RangeSelector
        {

            Maximum = 1000,
            Minimum = 0,
            StepFrequency = 1
        };

        r.SetBinding(RangeSelector.IsEnabledProperty, new Binding
        {
            Source = VM,
            Path = new Microsoft.UI.Xaml.PropertyPath("CutVideo"),
            Mode = BindingMode.OneWay,
        });

        r.SetBinding(RangeSelector.RangeStartProperty, new Binding
        {
            Source = VM,
            Path = new Microsoft.UI.Xaml.PropertyPath("StartTimeTS"),
            Mode = BindingMode.TwoWay,
            Converter = converter,
            ConverterParameter = "Start"
        });

        r.SetBinding(RangeSelector.RangeEndProperty, new Binding
        {
            Source = VM,
            Path = new Microsoft.UI.Xaml.PropertyPath("EndTimeTS"),
            Mode = BindingMode.TwoWay,
            Converter = converter,
            ConverterParameter = "End"
        });

        return r;
    }
}

// The speech area's media info page, which the Media Info Probe app's shell (HeicShellPage) opens.
public sealed partial class MediaInfoPagePage : Page
{
}
