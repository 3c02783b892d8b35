namespace dalnefen.Toolkit14;

public partial class SetttingsGroup
{
    public partial class Item { }

    /// <summary>A text shown through its translation key; DisplayName is its English text.</summary>
    public partial class Translatable
    {
        public string Key { get; set; }

        public string DisplayName { get; set; }

        public override string ToString() => Key;
    }
}
