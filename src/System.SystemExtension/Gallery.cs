namespace System.SystemExtension;

public static partial class QueueExtensions
{
    /// <summary>The next item of the queue, or the default when the queue is empty.</summary>
    public static T DequeueOrDefaultEX<T>(this Queue<T> queue) => queue != null && queue.TryDequeue(out var item) ? item : default;
}
