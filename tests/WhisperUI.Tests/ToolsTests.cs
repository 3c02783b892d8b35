using System.Runtime.CompilerServices;

namespace WhisperUI.Tests;

static class ToolsTestsStart
{
    /// <summary>Registers the services before any test resolves one (a resolve locks the container).</summary>
    [ModuleInitializer]
    internal static void Register() => App.RegisterServices();
}

public class SoftDeckTests
{
    [Fact]
    public void PageListsThePluginsToDragAndItsViewModelResolves()
    {
        var vm = IOC.Container.GetInstance<SoftDeckPageViewModel>();
        Assert.True(vm.RowsCount > 0 && vm.ColumnsCount > 0);

        var items = SoftDeckPage.CreateItems();
        Assert.Equal(new[] { "Close", "Open", "Powershell", "Website" }, items.Select(i => i.Name).Order());
        Assert.All(items, i => Assert.Equal("System", i.Catagory));
        Assert.Contains(items, i => i.Name == "Close" && i.EditorControl == nameof(SoftDeckPluginCloseControl));
    }

    [Fact]
    public void SavedButtonsAreReadBackWhateverTheCaseOfTheirKeys()
    {
        var plugin = new SoftDeckPluginItem { Name = "Close", Catagory = "System", EditorControl = nameof(SoftDeckPluginCloseControl) };
        var location = new SoftDeckLocation { RowIndex = 1, ColumnIndex = 2, RowsCount = 3, ColumnsCount = 4 };
        foreach (var saved in new[]
        {
            new { Id = "a", Title = "t", Link = "l", location, plugin }.ToJSONString(true, true),
            new { Id = "b", Title = "t", Link = "l", ForceQuit = true, Location = location, Plugin = plugin }.ToJSONString(true, true),
        })
        {
            var json = saved.TryFromJObject();
            var read = json.ToJSONString().FromJSONObject(new { Location = new SoftDeckLocation(), Plugin = new SoftDeckPluginItem() });
            Assert.Equal("0_1_2", read.Location.ToString());
            Assert.Equal(nameof(SoftDeckPluginCloseControl), read.Plugin.EditorControl);
            json.AddPropertyValue("IconPath", "/icons/x.png");
            Assert.Equal("/icons/x.png", json.ToJSONString(true, true).FromJObject().GetStringValue("iconpath"));
        }
        Assert.Null("not json".TryFromJObject());
    }
}
