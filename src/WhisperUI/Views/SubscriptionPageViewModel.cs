using System.Collections.ObjectModel;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>Default: the user's memberships and, when there is none, the offer to subscribe; List: the
/// memberships only.</summary>
public enum SubscriptionPageType { Default, List }

/// <summary>The user's memberships from the billing service; a signed-in user without one may subscribe.</summary>
public class SubscriptionPageViewModel : ViewModelBase
{
    readonly IAppSettings appSettings;
    readonly IMembershipService membershipService;

    public SubscriptionPageViewModel(IAppSettings appSettings, IMembershipService membershipService, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        this.appSettings = appSettings;
        this.membershipService = membershipService;
        CustomEvent = customEvent;
    }

    public ICustomEvent CustomEvent { get; }

    /// <summary>Asks the billing service again (the "no data" control's Reload).</summary>
    public SimpleCommand ReloadCommand => new(async _ => await LoadAsync());

    public SubscriptionPageType PageType { get; set; }

    public string UserId => appSettings.UserID;

    ObservableCollection<Membership> _items = new();
    public ObservableCollection<Membership> Items { get => _items; set => Set(ref _items, value); }

    bool _canSubscribe;
    public bool CanSubscribe { get => _canSubscribe; set => Set(ref _canSubscribe, value); }

    Uri _paypalLink;
    public Uri PaypalLink { get => _paypalLink; set => Set(ref _paypalLink, value); }

    public override async Task LoadAsync()
    {
        using var _ = MakeBusy();
        using var op = CustomEvent.StartOp($"{nameof(SubscriptionPageViewModel)}_{nameof(LoadAsync)}");

        var memberships = UserId.IsNotEmptyItems() ? await membershipService.GetMembershipsAsync(UserId) : new List<Membership>();
        Items = new ObservableCollection<Membership>(memberships);
        CanSubscribe = PageType == SubscriptionPageType.Default && UserId.IsNotEmptyItems() && memberships.IsEmptyItems();
        PaypalLink = CanSubscribe ? new Uri(ForwarderEX.GetLink("paypal-subscription", "", nameof(SubscriptionPage))) : null;
    }
}
