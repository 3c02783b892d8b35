namespace ParallaxGalleryControl
{
    // Partial pieces (brief rule 2) of the gallery's NavigationCapsule (addons/windows_ui/Source/generated/NavigationCapsule.*),
    // with only the members the images area's HeicShellPage uses, written as there; the owner's file brings the rest.
    public sealed partial class NavigationCapsule : global::Microsoft.UI.Xaml.Controls.UserControl
    {
        public event global::Windows.Foundation.TypedEventHandler<NavigationCapsule, global::dalnefen.Toolkit14.MenuItem> SelectionChanged;
    }
}

namespace ParallaxGalleryControl
{
    /// <summary>A bar that shows how long a task takes compared with its last run.</summary>
    public partial interface IRelativeProgressBar
    {
        void Start();

        void Stop();
    }

    // Partial piece (brief rule 2) of the gallery's RelativeProgressBar (VMPorts/.../Controls/RelativeProgressBar.xaml(.cs)),
    // for the images area's pages to place it while that file is out of the build: the owner's file has these two
    // members (with its drawing) and replaces them at merge.
    public sealed partial class RelativeProgressBar : global::Microsoft.UI.Xaml.Controls.UserControl, IRelativeProgressBar
    {
        public void Start() { }

        public void Stop() { }
    }
}
