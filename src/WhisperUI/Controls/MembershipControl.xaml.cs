namespace WhisperUI;

public sealed partial class MembershipControl : UserControl
{
    public static readonly DependencyProperty ItemProperty =
        DependencyProperty.Register("Item", typeof(dalnefen.Toolkit14.Membership), typeof(MembershipControl), new PropertyMetadata(default(string)));

    public dalnefen.Toolkit14.Membership Item
    {
        get { return (dalnefen.Toolkit14.Membership)GetValue(ItemProperty); }
        set { SetValue(ItemProperty, value); }
    }

    public MembershipControlViewModel VM = IOC.Container.GetInstance<MembershipControlViewModel>();
    public MembershipControl()
    {
        InitializeComponent();
        RegisterPropertyChangedCallback(ItemProperty, async (sender, property) =>
        {
            if (Item != null)
            {
                VM.Item = Item;
                await VM.LoadAsync();
            }
        });
    }
}
