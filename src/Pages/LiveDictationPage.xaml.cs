using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace WhisperUI;

public sealed partial class LiveDictationPage
{
    public LiveDictationPageViewModel VM = IOC.Container.GetInstance<LiveDictationPageViewModel>();

    public LiveDictationPage()
    {
        this.InitializeComponent();
        this.Loaded += DictationPage_Loaded;

        VM.GetXamlRootCallback = () => this.XamlRoot;
    }

    private async void DictationPage_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadAsync();
    }
}

[Singleton]
public class LiveDictationPageViewModel : ViewModelBase
{
    public LiveDictationPageViewModel(INavigation navigation, ICustomEvent customEvent)
    {
        this.Navigation = navigation;
        this.customEvent = customEvent;

        UseLocalDispather = true;
        InitCommands();
    }

    public Func<XamlRoot>? GetXamlRootCallback;

    public SimpleCommand ResetCommand = null!;

    public TimeSpan Position, Duration;

    public INavigation Navigation { get; }

    public double Percentage =>
        Duration > TimeSpan.Zero
            ? Math.Min((Position.TotalSeconds / Duration.TotalSeconds) * 100, 100)
            : 0.0;

    private readonly ICustomEvent customEvent;

    public string LiveText { get; set; }

    private void InitCommands()
    {
        // 重置命令
        ResetCommand = new SimpleCommand(async (_) =>
        {
            using var op = customEvent.StartOp(nameof(LiveDictationPageViewModel) + "_" + nameof(ResetCommand));

            try
            {
                this.IsBusy = true;

                Texts.Clear();
            }
            finally
            {
                this.IsBusy = false;
            }
        });
    }

    private ObservableCollection<string> _texts = new();
    public ObservableCollection<string> Texts { get => _texts; set => Set(nameof(Texts), ref _texts, value); }

    private WhisperUI.HttpStartServers.StreamWhisperHttpStartServerMini mini;

    public override async Task LoadAsync()
    {
        using var ops = this.MakeBusy();

        using var op = customEvent.StartOp(nameof(LiveDictationPageViewModel) + "_" + nameof(LoadAsync));

        if (mini == null)
        {
            mini = WhisperUI.HttpStartServers.StreamWhisperHttpStartServerMini.StartGlobal(IOC.Container.GetInstance<IAppSettings>().StreamWhisperPort);

            mini.LinesReceived += new(((a, b) =>
            {
                if (b.IsNotEmptyItems())
                {
                    Dictionary<string, string> map = new()
                    { ["PromptText"] = string.Join(Environment.NewLine, b) };

                    this.customEvent.TrackEvent("LinesReceived", map);

                    IOC.RunAtUI(() => { Texts.AddRange(b); });
                }
            }));

            mini.LiveLineReceived += new((a, b) =>
            {
                if (b.IsNotEmptyItems())
                {
                    Dictionary<string, string> map = new()
                    { ["PromptText"] = b };

                    this.customEvent.TrackEvent("LiveLineReceived", map);

                    IOC.RunAtUI(() =>
                    {
                        LiveText = string.Join(string.Empty, [b]);
                        RaisePropertyChanged(nameof(LiveText));
                    });
                }
            });
        }
    }
}
