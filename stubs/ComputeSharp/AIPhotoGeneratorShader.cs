// Stand-in for ComputeSharp.WinUI's shader runner and AIPhotoGeneratorPage's "working" shader (ComputeSharp is not
// served here): a GPU renderer is not rebuilt. The runner keeps the function that makes the shader for a time; the
// panel holds it and renders nothing.
namespace ComputeSharp.SwapChain.Shaders
{
    /// <summary>AIPhotoGeneratorPage's shader, at a time in seconds.</summary>
    public readonly struct AIPhotoGeneratorShader
    {
        public AIPhotoGeneratorShader(float time) => Time = time;

        public float Time { get; }
    }
}

namespace ComputeSharp.WinUI
{
    /// <summary>Makes the shader to draw for the time since the start.</summary>
    public sealed class ShaderRunner<T>(Func<TimeSpan, T> shaderFactory) where T : struct
    {
        public T CreateShader(TimeSpan time) => shaderFactory(time);
    }

    public sealed partial class AnimatedComputeShaderPanel
    {
        /// <summary>The runner of the shader to draw (a ShaderRunner).</summary>
        public object ShaderRunner { get; set; }
    }
}
