using System.Windows.Input;
using dalnefen.Toolkit14;
using static dalnefen.Toolkit14.SetttingsGroup;

namespace ParallaxGalleryControl;

/// <summary>A setting cell: the item it shows.</summary>
public partial interface ICellUserControl
{
    Item CellItem { get; }
}

/// <summary>A tab header that shows whether its tab is the selected one.</summary>
public partial interface ISelectable
{
    void UpdateSelectionStatus(bool selected);
}

public partial interface IHasSetttingsGroup
{
    SetttingsGroup Group { get; }
}

/// <summary>A page hosted without a Frame navigation: it is handed its parameter directly.</summary>
public partial interface INativeNavigable
{
    void RaiseOnNavigatedTo(object parameter);
}

/// <summary>A cell that plays an animation when clicked, then runs the action.</summary>
public partial interface IUIViewHasAnimator
{
    void StartAnimator(Action completed);
}

/// <summary>The bar that fills over the last measured duration of an operation.</summary>
public partial interface IRelativeProgressBar
{
    /// <summary>A run shorter than this does not become the new expected duration.</summary>
    TimeSpan? MinDuration { get; set; }

    void Start();

    void Stop();

    void Cancel();

    void UpdateTopRightMargin(Thickness value);
}

public partial class SettingsEntrySelectEventArgs : EventArgs
{
    public Item SelectedItem { get; set; }

    /// <summary>The group to open, for a PageGroup item.</summary>
    public SetttingsGroup Group { get; set; }
}

public static partial class SettingsViewController
{
    /// <summary>The group being edited: while set, cells write its RuntimeSettings instead of the stored settings.</summary>
    public static SetttingsGroup EditGroup { get; set; }
}

/// <summary>A tab of TabViewControl: its header (Content, else the translated name) and its body.</summary>
public partial class TabViewItem
{
    public int Priority { get; set; }

    public string Key { get; set; }

    public string DisplayName { get; set; }

    public object Content { get; set; }

    public UIElement BodyContent { get; set; }

    /// <summary>Position in the bar, set when the bar is built.</summary>
    public int Index { get; set; }
}

public static partial class ExtInternal
{
    public static string Translate(string key) => Extension.Translate(key);

    /// <summary>A named object's text: the text of its key, else its display name.</summary>
    public static string Translate(object value) => value switch
    {
        null => null,
        Translatable t => Translate(t.Key, t.DisplayName),
        TabViewItem t => Translate(t.Key, t.DisplayName),
        _ => Extension.Translate(value.ToString()),
    };

    static string Translate(string key, string displayName)
    {
        if (key.IsEmptyItems()) return displayName;
        var text = Extension.Translate(key);
        return text == key && displayName.IsNotEmptyItems() ? displayName : text;
    }
}

/// <summary>A command that runs an action with its parameter.</summary>
public partial class XamlCommand<T>(Action<T> execute) : ICommand
{
    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => execute(parameter is T value ? value : default);
}

public static partial class UIHelper
{
    public static T FindParent<T>(DependencyObject child) where T : class => child.FindParent<T>();
}

/// <summary>The cell that shows a setting, by the item's type.</summary>
public static partial class SettingsCells
{
    public static Type CellType(Item item) => item == null ? null : item.Type switch
    {
        "MultiValue" => typeof(MultiValueCellControl),
        "MultiValueEXT" => typeof(MultiValueEXTCellControl),
        "TimeSpan" => typeof(TimeSpanCellControl),
        "PageGroup" => typeof(IconFontCellControl),
        "UIElement" => null,
        _ => typeof(IconCellControl),
    };

    public static object Create(Item item)
    {
        var type = CellType(item);
        if (type == typeof(IconFontCellControl)) return new IconFontCellControl(item, useButton: false);
        return type == null ? null : Activator.CreateInstance(type, item);
    }

    public const string UpdateValuesKey = "IXREVIK_Code_UpdateValues";

    /// <summary>The item's value: the one chosen in the group being edited, else the stored one, else its default.</summary>
    public static string Value(Item item)
    {
        if (item == null) return null;
        if (SettingsViewController.EditGroup?.RuntimeSettings is { } runtime && runtime.TryGetValue(item.Key, out var value)) return value;
        return Initializer.CurrentOption?.DefaultSettingsAccessor is { } accessor ? accessor.GetValue(item.Key, item.DefaultValue) : item.DefaultValue;
    }

    /// <summary>The combo of a MultiValueEXT cell: first the chosen values (comma-separated keys), then the entry that opens the selector.</summary>
    public static List<Item> MultiValueEXTChoices(Item item)
    {
        if (item == null) return null;
        var chosen = (Value(item) ?? "").Split(',');
        var names = item.Values?.Where(v => chosen.Contains(v.Key)).Select(v => v.ToString()) ?? [];
        return [new Item { DisplayName = string.Join(", ", names) }, new Item { Key = UpdateValuesKey, DisplayName = "Change" }];
    }
}

/// <summary>The text colour of a capsule menu entry: on the accent when selected.</summary>
public partial class SelectedTextColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) =>
        Application.Current.Resources[value is true ? "TextOnAccentFillColorPrimaryBrush" : "TextFillColorPrimaryBrush"];

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

/// <summary>The gallery control (only named as a field type so far).</summary>
public partial class ParallaxGallery { }

/// <summary>The page of stored histories (only imported with `using static` so far).</summary>
public partial class HistoriesDataViewPage { }
