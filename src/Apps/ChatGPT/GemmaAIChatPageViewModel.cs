using dalnefen.Toolkit14;

namespace WhisperUI;
[Microsoft.UI.Xaml.Data.Bindable]
public class GemmaAIChatPageViewModel : ViewModelBase
{
    private readonly ICustomEvent customEvent;

    public INavigation Navigation { get; }

    public GemmaAIChatPageViewModel(INavigation navigation, ICustomEvent customEvent)
    {
        Navigation = navigation;
        this.customEvent = customEvent;
        UseLocalDispather = true;
    }
}
