namespace ParallaxGalleryControl
{
    // Partial pieces (brief rule 2) of the gallery's NavigationCapsule (addons/windows_ui/Source/generated/NavigationCapsule.*),
    // with only the members the images area's HeicShellPage uses, written as there; the owner's file brings the rest.
    public sealed partial class NavigationCapsule : global::Microsoft.UI.Xaml.Controls.UserControl
    {
        public event global::Windows.Foundation.TypedEventHandler<NavigationCapsule, global::dalnefen.Toolkit14.MenuItem> SelectionChanged;
    }
}
