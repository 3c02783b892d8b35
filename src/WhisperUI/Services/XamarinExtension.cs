using System.Diagnostics;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>Platform facts and small UI helpers; the app runs on Windows desktop.</summary>
public static partial class XamarinExtension
{
    public static bool IsUWP => true;
    public static bool IsDROID => false;
    public static bool IsDROIDTV => false;
    public static bool IsiPad => false;
    public static bool IsiPhoneX => false;
    public static bool IsIOS => false;
    public static bool IsM1 => false;

    /// <summary>The app's log: traced, and shown by the message bars (IMessageHub) once the services are in use.</summary>
    public static void WriteMessage(string message)
    {
        Trace.WriteLine(message);
        if (IOC.Container.IsLocked)
            (IOC.Container.GetRegistration(typeof(IMessageHub))?.GetInstance() as IMessageHub)?.Publish(message);
    }

    public static void TrackError(this Exception exception)
    {
        WriteMessage(exception.ToString());
        IOC.Container.GetInstance<ICustomEvent>().TrackError(exception);
    }

    public static double GetWindowWidth() => GlobalApp.Window?.Bounds.Width ?? 0;

    public static bool IsDarkTheme() => Application.Current.RequestedTheme == ApplicationTheme.Dark;

    public static Task TryOpenAsync(string url) => GlobalApp.OpenFileAsync(url);
}
