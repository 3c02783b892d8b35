using dalnefen.Toolkit14;

namespace ParallaxGalleryControl;

/// <summary>
/// Shows a settings group as a SettingsGridViewController in its own frame; a PageGroup item opens its group
/// in the same frame, another item runs its action and the app's handler named by its Type.
/// </summary>
public sealed partial class SettingsUINavigationController : UserControl, IReloadData, IHasSetttingsGroup
{
    readonly Frame _frame = new();
    SetttingsGroup _group;

    public SettingsUINavigationController(SetttingsGroup group)
    {
        _group = group;
        Content = _frame;
        Loaded += (s, e) =>
        {
            if (_frame.Content == null) NavToGroup(_group);
        };
    }

    /// <summary>2 and above: the grid keeps the app's page background.</summary>
    public int Version { get; set; }

    public SetttingsGroup Group => _group;

    /// <summary>Raised with the control that should take the keyboard focus (the shown grid or the clicked cell).</summary>
    public event EventHandler<object> GotFocusableControl;

    /// <summary>The group shown now (the opened sub-group, or the group itself).</summary>
    SetttingsGroup CurrentGroup => (_frame.Content as IHasSetttingsGroup)?.Group ?? _group;

    public void NavToGroup(SetttingsGroup group)
    {
        if (group == null) return;
        _frame.Navigate(typeof(SettingsGridViewController), new NavPack { Param = group, Version = Version, Callback = Shown });
    }

    void Shown(IHasSetttingsGroup page)
    {
        if (page is SettingsGridViewController grid)
        {
            grid.ItemSelected -= Grid_ItemSelected;
            grid.ItemSelected += Grid_ItemSelected;
            GotFocusableControl?.Invoke(grid, page.Group);
        }
    }

    void Grid_ItemSelected(object sender, SettingsEntrySelectEventArgs e)
    {
        if (e.Group != null)
        {
            NavToGroup(e.Group);
            return;
        }
        if (sender is Control control) GotFocusableControl?.Invoke(control, e.SelectedItem);
        Pick(sender, e.SelectedItem, CurrentGroup);
    }

    /// <summary>A picked item runs its own action (with its UI element), then the app's handler named by its Type.</summary>
    public static void Pick(object uiSource, SetttingsGroup.Item item, SetttingsGroup group)
    {
        item?.Action?.Invoke(uiSource, item);
        if (item?.Type is { Length: > 0 } handler)
            Initializer.CurrentOption?.NativeHandlerExecutor?.Invoke(handler, new SetttingsGroupEventArgs { UISource = uiSource, SelectedItem = item, Group = group });
    }

    public void UpdateGroupData(SetttingsGroup group)
    {
        _group = group;
        if (_frame.Content is SettingsGridViewController grid && !_frame.CanGoBack) grid.UpdateGroupData(group);
    }

    public async Task ReloadDataAsync()
    {
        if (_frame.Content is SettingsGridViewController grid) await grid.ReloadDataAsync();
        else NavToGroup(_group);
    }

    public Task EditModeAsync() => _frame.Content is SettingsGridViewController grid ? grid.EditModeAsync() : Task.CompletedTask;
}
