using System.Diagnostics;

namespace dalnefen.Toolkit14;

/// <summary>Usage telemetry: operations, events, page views and errors.</summary>
public partial interface ICustomEvent
{
    /// <summary>Starts a timed operation; disposing it ends it.</summary>
    IDisposable StartOp(string name);

    void TrackEvent(string name, Dictionary<string, string> properties = null);

    void TrackView(string name, Dictionary<string, string> properties = null);

    void TrackError(Exception exception);
}

/// <summary>Writes the telemetry to the trace log (the app has no telemetry service).</summary>
public partial class CustomEvent : ICustomEvent
{
    public IDisposable StartOp(string name)
    {
        Trace.WriteLine($"op start {name}");
        var watch = Stopwatch.StartNew();
        return new Op(() => Trace.WriteLine($"op end {name} {watch.ElapsedMilliseconds} ms"));
    }

    public void TrackEvent(string name, Dictionary<string, string> properties = null) => Trace.WriteLine($"event {name} {Format(properties)}");

    public void TrackView(string name, Dictionary<string, string> properties = null) => Trace.WriteLine($"view {name} {Format(properties)}");

    public void TrackError(Exception exception) => Trace.WriteLine($"error {exception}");

    static string Format(Dictionary<string, string> properties) =>
        properties == null ? "" : string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));

    sealed class Op(Action end) : IDisposable
    {
        public void Dispose() => end();
    }
}

/// <summary>Lets an action through at most once per interval and key.</summary>
public static class RateLimitor
{
    static readonly Dictionary<string, DateTime> Last = new();

    public static bool CanEnter(string key, TimeSpan interval)
    {
        lock (Last)
        {
            var now = DateTime.UtcNow;
            if (Last.TryGetValue(key, out var last) && now - last < interval) return false;
            Last[key] = now;
            return true;
        }
    }
}

/// <summary>Where toolkit code posts a message for the current shell to show.</summary>
public static class UIMessageCenter
{
    public static Action<string> Action { get; set; }
}
