using dalnefen.Toolkit14;
using Microsoft.UI.Xaml.Media.Imaging;

namespace ParallaxGalleryControl;

/// <summary>The options the gallery and settings controls read: filled by the start (App.OnLaunched) before any shell.</summary>
public static partial class Initializer
{
    public static InitializerOption CurrentOption { get; set; }

    /// <summary>The app's options: settings in the app's settings store, brushes and images from the app's
    /// resources, and setting cells chosen by item type.</summary>
    public static InitializerOption CreateDefault() => new()
    {
        Platform = "UWP",
        DefaultSettingsAccessor = IOC.Container.GetInstance<SettingsStoreAccessor>(),
        EventHub = new EventHub(),
        BrushRequester = AppBrush,
        PageBrush = () => AppBrush("ApplicationPageBackgroundThemeBrush"),
        BitmapImageRequester = name => new BitmapImage(new Uri($"ms-appx:///Assets/{name}")),
        UIElementGettr = SettingsCells.Create,
        NativeHandlerExecutor = RunNativeHandler,
    };

    /// <summary>Runs the handler the app registered under the name in ConstantValues.NativeHandlers; an action
    /// with no handler is only recorded.</summary>
    static void RunNativeHandler(string name, SetttingsGroupEventArgs e)
    {
        if (name != null && ConstantValues.NativeHandlers.TryGetValue(name, out var handler) && handler != null)
            _ = handler(e);
        else
            IOC.Container.GetInstance<ICustomEvent>().TrackEvent(name,
                new Dictionary<string, string> { ["Group"] = e?.Group?.Key, ["Item"] = e?.SelectedItem?.Key });
    }

    static Brush AppBrush(string key) => Application.Current.Resources.TryGetValue(key, out var brush) ? brush as Brush : null;
}

public partial class InitializerOption
{
    /// <summary>Where the setting cells read and write the values.</summary>
    public ISettingsAccessor DefaultSettingsAccessor { get; set; }

    /// <summary>"UWP" on Windows desktop, "Droid" on Android.</summary>
    public string Platform { get; set; }

    public EventHub EventHub { get; set; }

    public Func<Brush> PageBrush { get; set; }

    public Func<string, Brush> BrushRequester { get; set; }

    public Func<string, object> BitmapImageRequester { get; set; }

    /// <summary>The UI element (a setting cell, or the element named by a "UIElement" item) for an item.</summary>
    public Func<SetttingsGroup.Item, object> UIElementGettr { get; set; }

    /// <summary>Lets the app adjust each cell (and its combo box or list) as it is created.</summary>
    public Action<string, UIElement, SetttingsGroupEventArgs> UIElementPassthrough { get; set; }

    /// <summary>Handles a settings action that the controls leave to the app ("SelectItem", "RightTappedItem").</summary>
    public Action<string, SetttingsGroupEventArgs> NativeHandlerExecutor { get; set; }

    /// <summary>Raised with the key and the new brush when a brush of BrushRequester changes.</summary>
    public event Action<string, object> BrushChanged;

    public void RaiseBrushChanged(string key, object brush)
    {
        BrushChanged?.Invoke(key, brush);
        EventHub?.RaiseBrushChanged(key, brush);
    }
}

public partial class EventHub
{
    public event Action<string, object> BrushChanged;

    public void RaiseBrushChanged(string key, object brush) => BrushChanged?.Invoke(key, brush);
}

public partial interface ISettingsAccessor
{
    T GetValue<T>(string key, T fallback);

    void SetValue(string key, string value);
}

/// <summary>The settings of the settings pages, kept in the app's settings store (a JSON file in the app data folder).</summary>
public class SettingsStoreAccessor(SettingsStore store) : ISettingsAccessor
{
    public T GetValue<T>(string key, T fallback) => store.Get(key, fallback);

    public void SetValue(string key, string value) => store.Set(key, value);
}
