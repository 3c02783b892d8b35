using dalnefen.Toolkit14;

namespace WhisperUI.Tests;

[Collection("Flavour flags")]
public class CoreRootPageTests
{
    [Fact]
    public void EachFlavourOpensItsShellAndTheUpscalerAppOpensTheChoiceUntilTheUserMadeIt()
    {
        try
        {
            AppGlobalSettings.IsWhisperUIApp = true;
            Assert.Equal(typeof(ShellPage), AppGlobalSettings.RootPageType);
            AppGlobalSettings.IsWhisperUIApp = false;
            AppGlobalSettings.IsTranscribeProApp = true;
            Assert.Equal(typeof(ShellMainPage), AppGlobalSettings.RootPageType);
            AppGlobalSettings.IsTranscribeProApp = false;
            AppGlobalSettings.IsFastTranscribeApp = true;
            Assert.Equal(typeof(ShellIWPage), AppGlobalSettings.RootPageType);
            AppGlobalSettings.IsFastTranscribeApp = false;

            AppGlobalSettings.SetFlavour("AIPhotoVideoUpscaler");
            Assert.True(AppGlobalSettings.IsAIPhotoVideoUpscalerAppForced);
            Assert.Equal(typeof(AppSelectionPage), AppGlobalSettings.RootPageType);
            AppGlobalSettings.RuntimeIsMegaZoomApp = true;
            AppGlobalSettings.RuntimeIsAIPhotoVideoUpscalerApp = false;
            Assert.Equal(typeof(MegaZoomPage), AppGlobalSettings.RootPageType);
            AppGlobalSettings.RuntimeIsMegaZoomApp = false;
            AppGlobalSettings.RuntimeIsAIPhotoVideoUpscalerApp = true;
            Assert.Equal(typeof(VideoUpscalerPage), AppGlobalSettings.RootPageType);
            AppGlobalSettings.RuntimeIsMegaZoomApp = AppGlobalSettings.RuntimeIsAIPhotoVideoUpscalerApp = null;
            Assert.Equal(typeof(AppSelectionPage), AppGlobalSettings.RootPageType);
        }
        finally
        {
            AppGlobalSettings.IsWhisperUIApp = AppGlobalSettings.IsTranscribeProApp = AppGlobalSettings.IsFastTranscribeApp = false;
            AppGlobalSettings.IsAIPhotoVideoUpscalerAppForced = false;
            AppGlobalSettings.RuntimeIsMegaZoomApp = AppGlobalSettings.RuntimeIsAIPhotoVideoUpscalerApp = null;
        }
    }
}

[Collection("Flavour flags")]
public class CoreTests
{
    [Fact]
    public void ShellsListTheirFlavoursPagesUnderDistinctTranslatedTitles()
    {
        App.RegisterServices();
        ShellViewModelBase[] shells =
        [
            IOC.Container.GetInstance<ShellPageViewModel>(),
            IOC.Container.GetInstance<ShellMainPageViewModel>(),
            IOC.Container.GetInstance<ShellIWPageViewModel>(),
        ];
        Assert.Same(shells[0], IOC.Container.GetInstance<ShellPageViewModel>());
        Assert.Equal(typeof(TranscribePage), shells[0].CreateMenuItems().First().PageType);
        Assert.Contains(shells[2].CreateMenuItems(), m => m.PageType == typeof(MessageBarPage));
        foreach (var shell in shells)
        {
            var items = shell.CreateMenuItems().ToList();
            Assert.Equal(items.Count, items.Select(m => m.Title).Distinct().Count());
            Assert.All(items, m => Assert.DoesNotContain("_", m.Title));
            Assert.All(items, m => Assert.True(typeof(Microsoft.UI.Xaml.Controls.Page).IsAssignableFrom(m.PageType)));
            Assert.False(shell.CanGoBack);
        }
    }

    [Fact]
    public void TranscriptionAppOpensItsShellWhoseMenuFollowsItsNavigationItems()
    {
        try
        {
            AppGlobalSettings.SetFlavour("Transcription");
            Assert.Equal(typeof(ShellPSPage), AppGlobalSettings.RootPageType);
            // ShellPSPage picks its items by position: Pick File, Dictation, Editor, Models.
            Assert.Equal([typeof(TranscribePage), typeof(DictationPage), typeof(EditorPage), typeof(ModelsPage)],
                IOC.Container.GetInstance<ShellPageViewModel>().CreateMenuItems().Select(m => m.PageType));
        }
        finally
        {
            AppGlobalSettings.IsTranscriptionApp = false;
        }
    }

    [Fact]
    public async Task SubscriptionOffersThePaypalLinkToASignedInUserTheBillingServiceFindsUnpaid()
    {
        App.RegisterServices();
        var settings = IOC.Container.GetInstance<IAppSettings>();
        var userId = settings.UserID;
        try
        {
            settings.UserID = null;
            var vm = IOC.Container.GetInstance<SubscriptionPageViewModel>();
            await vm.LoadAsync();
            Assert.False(vm.CanSubscribe);
            Assert.Null(vm.PaypalLink);

            settings.UserID = "core-test-user";
            await vm.LoadAsync();
            Assert.Empty(vm.Items);
            Assert.True(vm.CanSubscribe);
            Assert.Contains("user=core-test-user", vm.PaypalLink.ToString());
            Assert.True(File.Exists(DocumentPage.PathOf("ios_premium.html")));
            Assert.False(vm.IsBusy);

            vm.PageType = SubscriptionPageType.List;
            await vm.LoadAsync();
            Assert.False(vm.CanSubscribe);

            var member = new SubscriptionPageViewModel(settings, new HeldMembership(), vm.CustomEvent);
            await member.LoadAsync();
            Assert.Equal("Premium", Assert.Single(member.Items).Name);
            Assert.False(member.CanSubscribe);
        }
        finally
        {
            settings.UserID = userId;
        }
    }

    class HeldMembership : IMembershipService
    {
        public Task<List<Membership>> GetMembershipsAsync(string userId) =>
            Task.FromResult(new List<Membership> { new() { Name = "Premium", Type = "Monthly" } });
    }

    [Fact]
    public async Task MembershipCardDescribesThePlanOfItsType()
    {
        App.RegisterServices();
        var vm = IOC.Container.GetInstance<MembershipControlViewModel>();
        vm.Item = new Membership { Name = "Premium", Type = "Monthly" };
        await vm.LoadAsync();
        Assert.StartsWith("Renews every month", vm.Desc);
        vm.ToggleManageCommand.Execute(null);
        Assert.True(vm.ManageExpanded);
    }

    [Fact]
    public void MessageBarKeepsOnlyTheLastLinesOfTheAppsLog()
    {
        App.RegisterServices();
        Assert.Same(IOC.Container.GetInstance<MessageBarControlViewModel>(), IOC.Container.GetInstance<MessageBarControlViewModel>());
        var hub = new MessageHub();
        var vm = new MessageBarControlViewModel(null, null, null, IOC.Container.GetInstance<ICustomEvent>(), hub) { MaxLines = 3 };
        foreach (var i in Enumerable.Range(1, 5)) hub.Publish($"line {i}");
        Assert.Equal(string.Join(Environment.NewLine, "line 3", "line 4", "line 5"), vm.Message);

        // What the app writes to its log reaches the message bars.
        var seen = new List<string>();
        EventHandler<MessageReceivedEventArgs> handler = (s, e) => seen.Add(e.Message);
        IOC.Container.GetInstance<IMessageHub>().MessageReceived += handler;
        try
        {
            var line = $"core-tests {Guid.NewGuid():N}";
            XamarinExtension.WriteMessage(line);
            Assert.Contains(line, seen);
        }
        finally
        {
            IOC.Container.GetInstance<IMessageHub>().MessageReceived -= handler;
        }
    }

    [Fact]
    public void SettingsReadUnsetSwitchesAsOffAndKeepWhatTheUserSets()
    {
        App.RegisterServices();
        var settings = IOC.Container.GetInstance<ISMSAppSettings>();
        var sendLog = settings.SendLog;
        try
        {
            var vm = IOC.Container.GetInstance<SettingSMSPageViewModel>();
            settings.SendLog = null;
            Assert.False(vm.SendLog);
            vm.SendLog = true;
            Assert.Equal("True", settings.SendLog);
            Assert.True(IOC.Container.GetInstance<SettingSMSPageViewModel>().SendLog);
            Assert.Equal(settings.UserIDTracker, settings.UserIDTracker);
        }
        finally
        {
            settings.SendLog = sendLog;
        }
    }

    [Fact]
    public async Task UserSettingsPageOpensEverySettingsGroupTheAppKnows()
    {
        App.RegisterServices();
        var group = new SetttingsGroup { Key = "CoreTests_Group", DisplayName = "Core tests" };
        AppGlobalSettings.SettingsFiles.Add(group);
        var appSettings = IOC.Container.GetInstance<IAppSettings>();
        var (ffmpeg, debugPort) = (AppGlobalSettings.FFmpegPath, appSettings.DebugServerPort);
        try
        {
            var page = await ApplicationShared.GetUserPageGroupAsync();
            var item = Assert.Single(page.Settings.SelectMany(s => s.Items), i => i.Key == "CoreTests_Group");
            Assert.Equal("PageGroup", item.Type);
            Assert.Same(group, item.Group);

            // The app's own groups ship with it; their items are edited in a box under the settings keys the app reads.
            var shipped = page.Settings.SelectMany(s => s.Items).Where(i => i.Key.StartsWith("Settings_")).SelectMany(i => i.Group.Items).ToList();
            Assert.Contains("Services", page.Settings.SelectMany(s => s.Items).Select(i => i.ToString()));
            Assert.All(shipped, i => Assert.True(ConstantValues.NativeHandlers.ContainsKey(i.Type)));
            ParallaxGalleryControl.Initializer.CurrentOption = ParallaxGalleryControl.Initializer.CreateDefault();
            var accessor = ParallaxGalleryControl.Initializer.CurrentOption.DefaultSettingsAccessor;
            accessor.SetValue(shipped.Single(i => i.Key == "FFmpegPath").Key, "/opt/ffmpeg/bin/ffmpeg");
            Assert.Equal("/opt/ffmpeg/bin/ffmpeg", AppGlobalSettings.FFmpegPath);
            // A number-valued setting shows as text in its cell, and the text edited there is the number the app reads.
            appSettings.DebugServerPort = 5000;
            var port = shipped.Single(i => i.Key == "DebugServerPort");
            Assert.Equal("5000", ParallaxGalleryControl.SettingsCells.Value(port));
            accessor.SetValue(port.Key, "5001");
            Assert.Equal(5001, appSettings.DebugServerPort);
            accessor.SetValue(port.Key, "none");
            Assert.Equal(0, appSettings.DebugServerPort);
        }
        finally
        {
            AppGlobalSettings.SettingsFiles.Remove(group);
            (AppGlobalSettings.FFmpegPath, appSettings.DebugServerPort) = (ffmpeg, debugPort);
        }
    }

    [Fact]
    public async Task PairingNeedsACodeTheDeviceRegisteredAndDoesNotRegisterTheCodeItself()
    {
        var path = Path.Combine(Path.GetTempPath(), $"core-finder-{Guid.NewGuid():N}.json");
        try
        {
            var finder = new KeyValueFinder(path);
            Assert.Empty(await finder.GetValuesAsync("SMF_Devices_ABC123"));
            await finder.SetValueAsync("SMF_Devices_ABC123", "{}");
            Assert.NotEmpty(await finder.GetValuesAsync("SMF_Devices_ABC123"));

            Assert.True(await finder.SetValueAsync(finder.DevicesKeyFull("XYZ999"), "Living room"));
            Assert.Equal("Living room", (await finder.GetValuesAsync(finder.DevicesKey))[finder.DevicesKeyFull("XYZ999")]);
            Assert.Empty(await finder.GetValuesAsync("SMF_Devices_XYZ999"));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public async Task FilePickerShowsHowManyFilesItHoldsAndLoadingForgetsThem()
    {
        App.RegisterServices();
        var vm = new MultiplePickerControlViewModel(IOC.Container.GetInstance<INavigation>(), IOC.Container.GetInstance<ICustomEvent>(), null);
        Assert.Equal("0 files", vm.AppHost);
        vm.PickedFiles = ["a.pdf", "b.pdf"];
        MultiplePickerControlViewModel.PickedFilesStatic = vm.PickedFiles;
        Assert.Equal("2 files", vm.AppHost);
        await vm.LoadAsync();
        Assert.Null(MultiplePickerControlViewModel.PickedFilesStatic);
    }

    [Fact]
    public void SpinnerShowsTheCachedSkinImageElseTheImageShippedWithTheApp()
    {
        Assert.Null(ConstantValues.ImagesCachesRead($"core-tests-{Guid.NewGuid():N}.png"));
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, XamarinExtension.ProgressRingBytes[..4]);
    }

    [Fact]
    public void ReloadRunsAtMostOncePerSecondForEachKey()
    {
        var key = $"CoreTests_{Guid.NewGuid():N}";
        Assert.True(RateLimitor.CanEnter(key, TimeSpan.FromSeconds(1)));
        Assert.False(RateLimitor.CanEnter(key, TimeSpan.FromSeconds(1)));
        Assert.True(RateLimitor.CanEnter(key + "_other", TimeSpan.FromSeconds(1)));
    }

    [Fact]
    public void TimelineTicksNameWholeUnitsAndLongSpansInHours()
    {
        var tick = new TimeSpanTick();
        var scale = HalfTick.TimelineScale;
        try
        {
            HalfTick.TimelineScale = 50;
            Assert.Equal("5s", tick.Convert(TimeSpan.FromSeconds(5), typeof(string), null, ""));
            Assert.Equal("2m 5s", tick.Convert(TimeSpan.FromSeconds(125), typeof(string), null, ""));
            Assert.Equal("25h 0m 1s", tick.Convert(TimeSpan.FromHours(25) + TimeSpan.FromSeconds(1), typeof(string), null, ""));
            HalfTick.TimelineScale = 10;
            Assert.Equal("1h 30m", tick.Convert(TimeSpan.FromMinutes(90), typeof(string), null, ""));
            Assert.Equal(string.Empty, tick.Convert(TimeSpan.FromSeconds(61), typeof(string), null, ""));
            Assert.Equal(30.0, new TimeSpanDouble().Convert(TimeSpan.FromSeconds(3), typeof(double), null, ""));
        }
        finally
        {
            HalfTick.TimelineScale = scale;
        }
    }
}
