namespace dalnefen.Toolkit14;

/// <summary>A membership (subscription plan) the user holds: its name and its type.</summary>
public partial class Membership
{
    public string Name { get; set; }

    public string Type { get; set; }
}
