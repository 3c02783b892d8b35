namespace WhisperUI;

public sealed partial class MembershipControl : UserControl
{
    public static readonly DependencyProperty ItemProperty =
        DependencyProperty.Register("Item", typeof(bosxixi.Toolkit14.Membership), typeof(MembershipControl), new PropertyMetadata(default(string)));

    public bosxixi.Toolkit14.Membership Item
    {
        get { return (bosxixi.Toolkit14.Membership)GetValue(ItemProperty); }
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
