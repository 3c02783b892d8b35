using System.Collections.Specialized;
using System.ComponentModel;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using ParallaxGalleryControl;
using WhisperUI.Helpers;
using static dalnefen.Toolkit14.SetttingsGroup;

namespace WhisperUI.Tests;

/// <summary>Settings in memory, standing for the app's settings file.</summary>
class MemorySettings : ISettingsAccessor
{
    public readonly Dictionary<string, string> Values = new();

    public T GetValue<T>(string key, T fallback) => Values.TryGetValue(key, out var v) ? (T)(object)v : fallback;

    public void SetValue(string key, string value) => Values[key] = value;
}

// The tests that set Initializer.CurrentOption share this class, so that they do not run at the same time.
public class GalleryTests
{
    static readonly FuncConverter Converter = new();

    static object Convert(object value, string parameter) => Converter.Convert(value, typeof(object), parameter, "");

    static MemorySettings UseSettings()
    {
        var settings = new MemorySettings();
        Initializer.CurrentOption = new InitializerOption { DefaultSettingsAccessor = settings };
        SettingsViewController.EditGroup = null;
        return settings;
    }

    [Fact]
    public void StartFillsTheOptionsWithTheAppSettingsStoreAndTheCellFactory()
    {
        App.RegisterServices();
        var option = Initializer.CreateDefault();
        Assert.IsType<SettingsStoreAccessor>(option.DefaultSettingsAccessor);
        Assert.NotNull(option.EventHub);
        Assert.Equal(SettingsCells.Create, option.UIElementGettr);

        var key = "GalleryTests_" + Guid.NewGuid().ToString("N");
        Assert.Equal("fallback", option.DefaultSettingsAccessor.GetValue(key, "fallback"));
        option.DefaultSettingsAccessor.SetValue(key, "b");
        Assert.Equal("b", IOC.Container.GetInstance<SettingsStoreAccessor>().GetValue(key, "fallback"));
    }

    [Fact]
    public async Task PickedSettingRunsItsActionThenTheHandlerTheAppRegisteredUnderItsType()
    {
        App.RegisterServices();
        var name = "GalleryTests_" + Guid.NewGuid().ToString("N");
        var ran = new TaskCompletionSource<SetttingsGroupEventArgs>();
        ConstantValues.NativeHandlers[name] = e => { ran.SetResult(e); return Task.FromResult<object>(null); };
        var group = new SetttingsGroup { Key = "GalleryTests_Group" };
        var picked = new List<object>();
        var item = new Item("About", "text", "null", (source, it) => picked.AddRange([source, it])) { Type = name };
        try
        {
            Initializer.CurrentOption = Initializer.CreateDefault();
            SettingsUINavigationController.Pick("cell", item, group);
            Assert.Equal(["cell", item], picked);
            var args = await ran.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Same(item, args.SelectedItem);
            Assert.Same(group, args.Group);
            // An action with no handler is only recorded.
            SettingsUINavigationController.Pick("cell", new Item("Plain", "") { Type = "GalleryTests_NoHandler" }, group);
        }
        finally
        {
            ConstantValues.NativeHandlers.Remove(name);
        }
    }

    [Fact]
    public void SettingsGridShowsEachItemInTheCellOfItsTypeAndPagesThroughTheQueue()
    {
        Assert.Equal(typeof(MultiValueCellControl), SettingsCells.CellType(new Item { Type = "MultiValue" }));
        Assert.Equal(typeof(MultiValueEXTCellControl), SettingsCells.CellType(new Item { Type = "MultiValueEXT" }));
        Assert.Equal(typeof(TimeSpanCellControl), SettingsCells.CellType(new Item { Type = "TimeSpan" }));
        Assert.Equal(typeof(IconFontCellControl), SettingsCells.CellType(new Item { Type = "PageGroup" }));
        Assert.Equal(typeof(IconCellControl), SettingsCells.CellType(new Item("About", "text")));
        Assert.Null(SettingsCells.CellType(new Item { Type = "UIElement" }));

        // The grid's item template shows what the app's factory gives for the item.
        var item = new Item("Language", "en");
        Initializer.CurrentOption = new InitializerOption { UIElementGettr = i => "cell of " + i.Key };
        Assert.Equal("cell of Language", Convert(item, "SettingsCellConverter_"));

        var queue = new Queue<Item>([item]);
        Assert.Same(item, queue.DequeueOrDefaultEX());
        Assert.Null(queue.DequeueOrDefaultEX());
    }

    [Fact]
    public void ToggleCellWritesTheItemsStateAndNotifies()
    {
        var state = new OrderedDictionary { ["IsOn"] = false };
        var vm = new CellViewModel { _item = new Item { Key = "AutoStart", Extension = new ItemExtension { ViewModel = state } } };
        var changed = new List<string>();
        vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

        vm.IsOn = true;
        Assert.True((bool)state["IsOn"]);
        Assert.True(vm.IsOn);
        Assert.Equal(["IsOn"], changed);

        var plain = new CellViewModel { _item = new Item { Key = "Plain", Extension = new ItemExtension { ViewModel = new OrderedDictionary() } } };
        plain.IsOn = true;
        Assert.False(plain.IsOn);
    }

    [Fact]
    public void CellShowsTheAccessoryOfItsItem()
    {
        Visibility Shown(Item item, string accessory) => (Visibility)Convert(item, "AccessoryViewConverter_" + accessory);
        var toggle = new Item { Extension = new ItemExtension { ViewModel = new OrderedDictionary { ["IsOn"] = true } } };
        var group = new Item { Type = "PageGroup", Group = new SetttingsGroup() };
        var plain = new Item("About", "text");

        Assert.Equal(Visibility.Visible, Shown(toggle, "ToggleSwitch"));
        Assert.Equal(Visibility.Collapsed, Shown(toggle, "Disclosure"));
        Assert.Equal(Visibility.Visible, Shown(new Item { Type = "Slider" }, "Slider"));
        Assert.Equal(Visibility.Visible, Shown(group, "Disclosure"));
        Assert.Equal(Visibility.Collapsed, (Visibility)Convert(plain, "MoreIndicatorConverter_"));
        Assert.Equal(Visibility.Visible, (Visibility)Convert(group, "MoreIndicatorConverter_"));
    }

    [Fact]
    public void CellsReadTheEditedGroupFirstThenTheStoredValueThenTheDefault()
    {
        var settings = UseSettings();
        var volume = new Item("Volume", "40") { Type = "Slider" };
        Assert.Equal(40d, Convert(volume, "ItemDoubleValueConverter_"));

        settings.SetValue("Volume", "75");
        Assert.Equal(75d, Convert(volume, "ItemDoubleValueConverter_"));

        SettingsViewController.EditGroup = new SetttingsGroup { RuntimeSettings = new() { ["Volume"] = "10" } };
        try
        {
            Assert.Equal(10d, Convert(volume, "ItemDoubleValueConverter_"));
        }
        finally
        {
            SettingsViewController.EditGroup = null;
        }
    }

    [Fact]
    public void MultiValueCellsOfferTheValuesAndShowTheStoredChoice()
    {
        var settings = UseSettings();
        var values = new List<Item> { new() { Key = "en", DisplayName = "English" }, new() { Key = "fr", DisplayName = "French" }, new() { Key = "de", DisplayName = "German" } };
        var languages = new Item("Languages", "en") { Type = "MultiValueEXT", Values = values };

        Assert.Same(values, Convert(new Item { Type = "MultiValue", Values = values }, "MultiValueConverter_"));
        Assert.Same(values, Convert(languages, "MultiValueEXTConverter_Selector"));

        var choices = (List<Item>)Convert(languages, "MultiValueEXTConverter_");
        Assert.Equal("English", choices[0].ToString());
        Assert.Equal(SettingsCells.UpdateValuesKey, choices[1].Key);

        settings.SetValue("Languages", "fr,de");
        Assert.Equal("French, German", ((List<Item>)Convert(languages, "MultiValueEXTConverter_"))[0].ToString());
    }

    [Fact]
    public void ItemsTabsAndMenuEntriesShowTheirTextOrTheirDisplayName()
    {
        Assert.Equal("Cancel", new Item { Key = "DLUI_Cancel", DisplayName = "ignored" }.ToString());
        Assert.Equal("Episodes", ExtInternal.Translate(new TabViewItem { Key = "EPISODES", DisplayName = "Episodes" }));
        Assert.Equal("Key only", new Item { Key = "Key only" }.ToString());
        Assert.Equal("Downloads", Convert(new MenuItem { Title = "Downloads" }, "ITranslateConverter_"));

        var subtitled = new Item { Subtitle = new Translatable { DisplayName = "More" } };
        Assert.Equal("More", Convert(subtitled, "SubtitleITranslateConverter_"));
        Assert.Equal(Visibility.Collapsed, (Visibility)Convert(new Item(), "SubtitleTextVisibilityConverter_"));
    }

    [Fact]
    public void TabViewLaysOutTheBarOnTheSideItNames()
    {
        var auto = GridLength.Auto;
        var star = new GridLength(1, GridUnitType.Star);
        object Part(string position, int part) => Convert(position, "BarPositionConverter_" + part);

        // Bottom: body in row 0 (star), bar in row 1 (auto), one column.
        Assert.Equal(new object[] { star, auto, star, auto, 0, 0, 1, 0 }, Enumerable.Range(1, 8).Select(p => Part("Bottom", p)).ToArray());
        // Left: bar in column 0 (auto), body in column 1 (star), one row.
        Assert.Equal(new object[] { star, auto, auto, star, 0, 1, 0, 0 }, Enumerable.Range(1, 8).Select(p => Part("Left", p)).ToArray());
        Assert.Equal(0, Part("Top", 7));
        Assert.Equal(1, Part("Right", 8));
    }

    [Fact]
    public void ProgressBarShowsTheElapsedAndTheExpectedTime()
    {
        App.RegisterServices();
        var vm = IOC.Container.GetInstance<RelativeProgressBarViewModel>();
        Assert.NotNull(vm.CustomEvent);
        var changed = new List<string>();
        vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

        vm.UpdateCurrentTime(TimeSpan.FromSeconds(3.25));
        Assert.Equal("00:03.2", vm.CurrentTime);
        Assert.Contains("CurrentTime", changed);
        vm.CurrentDuration = TimeSpan.FromMinutes(75);
        Assert.Equal("1:15:00", vm.DurationTime);

        // A cancelled run (no stopwatch) hides the time.
        vm.UpdateCurrentTime(null);
        Assert.Equal(Visibility.Collapsed, (Visibility)Convert(vm.CurrentTime, "HasItemsConverter_"));
    }
}
