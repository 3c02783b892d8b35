// Stand-in for ComputeSharp.WinUI's animated shader panel and the "HelloWorld" sample shader (ComputeSharp is not
// served here). A GPU renderer is not rebuilt: the panel holds the settings the dictation page gives it and shows
// an empty area; the shader only carries its time.
using Microsoft.UI.Xaml.Controls;

namespace ComputeSharp.SwapChain.Shaders
{
    /// <summary>The sample shader, at a time in seconds.</summary>
    public readonly struct HelloWorld
    {
        public HelloWorld(float time) => Time = time;

        public float Time { get; }
    }
}

namespace ComputeSharp.WinUI
{
    /// <summary>A panel that would run a shader every frame; here it renders nothing.</summary>
    public sealed partial class AnimatedComputeShaderPanel : UserControl
    {
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }
        public bool RunningInForeground { get; set; }
        public bool RunningInBackground { get; set; }
        public bool IsPaused { get; set; }

        /// <summary>The shader to draw for the time since the last frame.</summary>
        public Func<TimeSpan, object> BufferUpdateCallback { get; set; }
    }
}
