namespace WhisperUI.Tests;

[Singleton]
public class OnceService { }

public class AnewService { }

[Collection("Flavour flags")]
public class StartTests
{
    [Fact]
    public void SingletonClassIsResolvedOnceAndOtherClassesAnew()
    {
        App.RegisterServices();
        Assert.Same(IOC.Container.GetInstance<OnceService>(), IOC.Container.GetInstance<OnceService>());
        Assert.NotSame(IOC.Container.GetInstance<AnewService>(), IOC.Container.GetInstance<AnewService>());
    }

    [Fact]
    public void LaunchArgumentSetsItsFlavourAndPicksTheRootPage()
    {
        AppGlobalSettings.SetFlavour("YtDlp");
        Assert.True(AppGlobalSettings.IsYtDlpApp);
        Assert.Equal(typeof(DLShellPage), AppGlobalSettings.RootPageType);
        AppGlobalSettings.IsYtDlpApp = false;
        AppGlobalSettings.SetFlavour(null);
        Assert.True(AppGlobalSettings.IsWhisperUIApp);
        Assert.Throws<ArgumentException>(() => AppGlobalSettings.SetFlavour("NoSuch"));
        AppGlobalSettings.IsYtDlpApp = AppGlobalSettings.IsWhisperUIApp = false;
        Assert.Equal(typeof(RootPage), AppGlobalSettings.RootPageType);
    }

    [Fact]
    public void CommandCanExecuteWhileCanBeExecuteHoldsAndSettingItTellsTheControls()
    {
        var command = new SimpleCommand(_ => { });
        var told = 0;
        command.CanExecuteChanged += (s, e) => told++;
        Assert.True(command.CanExecute(null));
        command.CanBeExecute = false;
        Assert.False(command.CanExecute(null));
        command.CanBeExecute = true;
        Assert.True(command.CanExecute(null));
        Assert.Equal(2, told);
    }
}
