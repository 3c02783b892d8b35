using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Windows.System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using WhisperUI;

namespace WhisperUI;

[DisplayName("Website")]
[SoftDeckCategory("System")]
public sealed partial class SoftDeckPluginWebsiteControl : UserControl, ISoftDeckPluginItemExecuter, ISoftDeckPluginItemSaver, ISoftDeckPluginItem, INotifyPropertyChanged, ISoftDeckPluginItemLoader
{
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(SoftDeckPluginWebsiteControl), new PropertyMetadata(null));

    public static readonly DependencyProperty SourceProperty =
        DependencyProperty.Register("Source", typeof(object), typeof(SoftDeckPluginWebsiteControl), new PropertyMetadata(null));

    public static readonly DependencyProperty LinkProperty =
        DependencyProperty.Register("Link", typeof(string), typeof(SoftDeckPluginWebsiteControl), new PropertyMetadata(null));


    JObject? _payload;

    public SoftDeckPluginWebsiteControl()
    {
        this.InitializeComponent();

        RegisterPropertyChangedCallback(TitleProperty, (a, b) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title))));
        RegisterPropertyChangedCallback(LinkProperty, (a, b) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Link))));
    }

    public string Id { get; set; } = null!;

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public object Source { get => GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public string Link { get => (string)GetValue(LinkProperty); set => SetValue(LinkProperty, value); }

    public event PropertyChangedEventHandler? PropertyChanged;

    public async Task ExecuteAsync()
    {
        if (Uri.TryCreate(Link, UriKind.Absolute, out var result))
            _ = await Launcher.LaunchUriAsync(result);
    }

    public async Task<string?> SaveAsync(SoftDeckLocation location, SoftDeckPluginItem plugin)
    {
        return new { Id = Id, Title = Title, Link = Link, location = location, plugin = plugin }.ToJSONString(true, true);
    }

    public async Task LoadAsync(JObject json, SoftDeckPluginItemHandler handler)
    {
        if (json == null)
            return;

        _payload = json;

        var link = json.GetStringValue(nameof(Link));
        var title = json.GetStringValue(nameof(Title));
        var id = json.GetStringValue(nameof(Id));
        Title = title;
        handler.SetupTextCallback?.Invoke(title);
        Link = link;
        Id = id;
    }
    public JObject? GetPayload() => _payload;
}
