using System.Collections.Generic;
using System.Threading.Tasks;
using dalnefen.Toolkit14;

namespace WhisperUI;

public class MembershipControlViewModel : ViewModelBase
{
    readonly IPageAccessor _pageAccessor;

    readonly IAppSettings appSettings;

    public SimpleCommand MoreCommand;

    public SimpleCommand ToggleManageCommand;

    public MembershipControlViewModel(IPageAccessor pageAccessor, IAppSettings appSettings, ICustomEvent customEvent)
    {
        UseLocalDispather = true;
        InitCommands();
        _pageAccessor = pageAccessor;
        this.appSettings = appSettings;
        CustomEvent = customEvent;

    }

    void InitCommands()
    {
        MoreCommand = new SimpleCommand(cancel =>
        {
        });

        ToggleManageCommand = new SimpleCommand(async delegate
        {
            ManageExpanded = !ManageExpanded;
        });
    }

    Membership _item;

    public Membership Item
    {
        get => _item; set
        {
            Set(ref _item, value);
        }
    }

    string _desc;

    public string Title { get; set; }

    public string Desc { get => _desc; set => Set(ref _desc, value); }

    public ICustomEvent CustomEvent { get; }

    public IPageAccessor PageAccessor => _pageAccessor;

    bool _expanded;
    public bool ManageExpanded
    {
        get => _expanded; set => Set(ref _expanded, value);
    }

    public override async Task LoadAsync()
    {
        using var _=CustomEvent.StartOp($"{nameof(MembershipControlViewModel)}_{nameof(LoadAsync)}");

        CustomEvent.TrackView(CustomPageViewNames.MembershipControlViewModel, new Dictionary<string, string>());

        Desc = $"IXREVIK_Code_MembershipControlDesc_{Item.Type}".Translate();
    }
}
