/// <summary>A view that can be closed by whoever shows it.</summary>
public partial interface IDismissable
{
    Action HideSelf { get; set; }
}
