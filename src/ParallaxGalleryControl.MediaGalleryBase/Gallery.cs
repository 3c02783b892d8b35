namespace ParallaxGalleryControl.MediaGalleryBase;

/// <summary>Names the JSON view (UIHint) that a control shows.</summary>
[AttributeUsage(AttributeTargets.Class)]
public partial class JSONViewAttribute : Attribute
{
    public string UIHint { get; set; }
}

/// <summary>A control that shows a JSON record and is given its new text.</summary>
public partial interface JSONViewUpdater
{
    void Update(string jsonStr);
}
