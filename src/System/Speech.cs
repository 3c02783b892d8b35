namespace System;

public static partial class SystemExtension
{
    /// <summary>A new file name in the temp folder with the given extension ("wav" or ".wav").</summary>
    public static string GetTmpFileWithExtension(this string extension) =>
        IO.Path.Combine(IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + extension.TrimStart('.'));
}

public static partial class SystemExtension
{
    /// <summary>Adds the elements to a panel's children.</summary>
    public static void AddRangeEX(this Microsoft.UI.Xaml.Controls.UIElementCollection children, Collections.Generic.IEnumerable<Microsoft.UI.Xaml.UIElement> items)
    {
        foreach (var item in items) children.Add(item);
    }
}

public static partial class SystemExtension
{
    /// <summary>Adds a property to a telemetry operation (ICustomEvent.StartOp); written to the trace log.</summary>
    public static void AddUpdate(this IDisposable op, string key, string value) => Diagnostics.Trace.WriteLine($"op {key}={value}");
}

public static partial class SystemExtension
{
    public static void AddRange<T>(this Collections.ObjectModel.ObservableCollection<T> collection, Collections.Generic.IEnumerable<T> items)
    {
        foreach (var item in items) collection.Add(item);
    }
}
