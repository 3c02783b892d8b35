using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json;
using Windows.Storage;

namespace WhisperUI;

/// <summary>One chat message: the user's (IsSystemMessage false) or the AI's, with its images. A reply that is
/// still coming in has a MessageGenerator that yields its pieces.</summary>
public partial class MessageItem : INotifyPropertyChanged
{
    string _message;
    IAsyncEnumerable<string> _messageGenerator;

    public event PropertyChangedEventHandler PropertyChanged;

    public string Message
    {
        get => _message;
        set { _message = value; Raise(); }
    }

    public bool IsSystemMessage { get; set; }

    public string[] ImagePath { get; set; }

    [JsonIgnore]
    public IAsyncEnumerable<string> MessageGenerator
    {
        get => _messageGenerator;
        set { _messageGenerator = value; Raise(); Raise(nameof(HasMessageGenerator)); }
    }

    [JsonIgnore]
    public bool HasMessageGenerator => MessageGenerator != null;

    void Raise([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    /// <summary>The message: what a list without an item template (the quick chat's) shows.</summary>
    public override string ToString() => Message;
}

/// <summary>A document added to a chat, with its thumbnail.</summary>
public partial class DocumentFileViewModel
{
    public StorageFile File { get; set; }

    /// <summary>The document's path.</summary>
    public string Name { get; set; }

    public ImageSource Thumbnail { get; set; }

    /// <summary>The document's text, read when it was added.</summary>
    public string Text { get; set; }
}

/// <summary>The brush of a bool: TrueBrush or FalseBrush (by default the card and the accent brushes of the app).</summary>
public partial class BoolToBrushConverter : IValueConverter
{
    public Brush TrueBrush { get; set; }

    public Brush FalseBrush { get; set; }

    public object Convert(object value, Type targetType, object parameter, string language) => value is true
        ? TrueBrush ?? (Brush)Application.Current.Resources["CardBackgroundFillColorDefaultBrush"]
        : FalseBrush ?? (Brush)Application.Current.Resources["AccentFillColorDefaultBrush"];

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

/// <summary>Shows text as its generator yields it.</summary>
public partial class AsyncTextBlockControl : UserControl
{
    public static readonly DependencyProperty TextGeneratorProperty = DependencyProperty.Register(nameof(TextGenerator),
        typeof(IAsyncEnumerable<string>), typeof(AsyncTextBlockControl), new PropertyMetadata(null, (d, e) => _ = ((AsyncTextBlockControl)d).ShowAsync()));

    readonly TextBlock _text = new() { TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true };

    public AsyncTextBlockControl()
    {
        Content = _text;
    }

    public IAsyncEnumerable<string> TextGenerator
    {
        get => (IAsyncEnumerable<string>)GetValue(TextGeneratorProperty);
        set => SetValue(TextGeneratorProperty, value);
    }

    async Task ShowAsync()
    {
        var generator = TextGenerator;
        _text.Text = "";
        if (generator == null) return;
        await foreach (var piece in generator)
        {
            if (generator != TextGenerator) return;
            _text.Text += piece;
        }
    }
}

/// <summary>A chat bubble: the AI's messages on the left, the user's on the right in the accent colour.</summary>
public partial class ChatBubbleControl : UserControl
{
    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message),
        typeof(MessageItem), typeof(ChatBubbleControl), new PropertyMetadata(null, (d, e) => ((ChatBubbleControl)d).Show(e.OldValue as MessageItem)));

    readonly TextBlock _text = new() { TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true };
    readonly Border _border = new() { CornerRadius = new CornerRadius(8), Padding = new Thickness(12, 8, 12, 8), Margin = new Thickness(8, 4, 8, 4) };

    public ChatBubbleControl()
    {
        _border.Child = _text;
        Content = _border;
    }

    public MessageItem Message
    {
        get => (MessageItem)GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }

    void Show(MessageItem old)
    {
        if (old != null) old.PropertyChanged -= Message_PropertyChanged;
        var message = Message;
        if (message == null) return;
        message.PropertyChanged += Message_PropertyChanged;
        _border.HorizontalAlignment = message.IsSystemMessage ? HorizontalAlignment.Left : HorizontalAlignment.Right;
        _border.Background = (Brush)new BoolToBrushConverter().Convert(message.IsSystemMessage, typeof(Brush), null, null);
        _text.Text = message.Message ?? "";
    }

    void Message_PropertyChanged(object sender, PropertyChangedEventArgs e) =>
        IOC.RunAtUI(() => _text.Text = Message?.Message ?? "");
}

