namespace System;

public static partial class SystemExtension
{
    /// <summary>The next item of the queue, or the default when the queue is empty.</summary>
    public static T DequeueOrDefaultEX<T>(this Queue<T> queue) => queue != null && queue.TryDequeue(out var item) ? item : default;
}
