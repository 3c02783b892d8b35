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

public class ConvertCaseTests
{
    static string Run(ConvertCasePageViewModel vm, SimpleCommand command, string text)
    {
        vm.InputText = text;
        command.Execute(null);
        return vm.InputText;
    }

    [Fact]
    public void EachCaseButtonConvertsTheText()
    {
        var vm = new ConvertCasePageViewModel();
        const string text = "the QUICK fox. is it OF the woods? yes";
        Assert.Equal("The quick fox. Is it of the woods? Yes", Run(vm, vm.SentenceCaseCommand, text));
        Assert.Equal("the quick fox. is it of the woods? yes", Run(vm, vm.LowerCaseCommand, text));
        Assert.Equal("THE QUICK FOX. IS IT OF THE WOODS? YES", Run(vm, vm.UpperCaseCommand, text));
        Assert.Equal("The Quick Fox. Is It Of The Woods? Yes", Run(vm, vm.CapitalizedCaseCommand, text));
        Assert.Equal("The Quick Fox. Is It of the Woods? Yes", Run(vm, vm.TitleCaseCommand, text));
        Assert.Equal("aBc. DeF", Run(vm, vm.AlternatingCaseCommand, "abc. def"));
        Assert.Equal("THE quick", Run(vm, vm.InverseCaseCommand, "the QUICK"));
        Assert.True(vm.CanCopyToClipboard);
        vm.ClearTextCommand.Execute(null);
        Assert.False(vm.CanCopyToClipboard);
    }

    [Fact]
    public void ReplaceTakesTheRegexThenClustersAndSingleWhitespace()
    {
        var vm = new ConvertCasePageViewModel { CustomReplaceText = @"^#\s*", CustomReplacementText = "" };
        Assert.Equal("a\nb  c\t\td", Run(vm, vm.ReplaceCharactersCommand, "# a\n#b  c\t\td"));

        vm = new ConvertCasePageViewModel { ReplaceNewlineClusters = true, ReplaceNewlines = true, NewlineReplacement = " | " };
        Assert.Equal("a | b | c", Run(vm, vm.ReplaceCharactersCommand, "a\r\n\r\nb\nc"));

        vm = new ConvertCasePageViewModel { ReplaceTabs = true, TabReplacement = "-", ReplaceSpaceClusters = true };
        Assert.Equal("a--b c", Run(vm, vm.ReplaceCharactersCommand, "a\t\tb    c"));

        vm = new ConvertCasePageViewModel { CustomReplaceText = "(", ReplaceSpaces = true, SpaceReplacement = "_" };
        Assert.Equal("x_(", Run(vm, vm.ReplaceCharactersCommand, "x ("));
    }
}

public class UTCNowTests
{
    [Fact]
    public async Task ClockShowsTheUtcTimeInEveryFormat()
    {
        var vm = IOC.Container.GetInstance<UTCNowPageViewModel>();
        await vm.LoadAsync();
        vm.StopTimer();
        Assert.False(string.IsNullOrEmpty(vm.DisplayTime));

        vm.Update(new DateTime(2024, 3, 5, 14, 7, 9, DateTimeKind.Utc));
        Assert.Equal("14:07:09", vm.DisplayTime);
        Assert.Equal("Tuesday, March 5, 2024", vm.DisplayDate);
        vm.Is24HourFormat = false;
        Assert.Equal("02:07:09 PM", vm.DisplayTime);
        var formats = vm.TimeFormats.ToDictionary(f => f.FormatName, f => f.FormatValue);
        Assert.Equal("2024-03-05T14:07:09Z", formats["ISO 8601"]);
        Assert.Equal("1709647629", formats["Unix timestamp"]);
        Assert.Equal("2024-W10", formats["ISO week"]);
        Assert.Contains("Unix timestamp: 1709647629", vm.AllFormatsText.Split(Environment.NewLine));
    }
}

public class ToolsConverterTests
{
    [Fact]
    public void BoolConvertersPickTheTrueOrFalseValueOfTheirArgument()
    {
        var converter = new WhisperUI.Helpers.FuncConverter();
        Assert.Equal(1.0, converter.Convert(true, typeof(double), "BoolToDoubleConverter_1.0-0.7", ""));
        Assert.Equal(0.7, converter.Convert(false, typeof(double), "BoolToDoubleConverter_1.0-0.7", ""));
        Assert.Equal("\uE840", converter.Convert(true, typeof(string), "BoolToStringConverter_\uE840-\uE77A", ""));
        Assert.Equal("\uE77A", converter.Convert(null, typeof(string), "BoolToStringConverter_\uE840-\uE77A", ""));
    }
}
