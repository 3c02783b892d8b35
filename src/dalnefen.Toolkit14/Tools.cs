namespace dalnefen.Toolkit14;

public partial class SetttingsGroup
{
    public partial class Item { }
}
