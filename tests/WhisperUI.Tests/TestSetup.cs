using System.Reflection;
using System.Runtime.CompilerServices;

// The tests share the app's static state (settings, flavour flags, the container): they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WhisperUI.Tests;

/// <summary>Runs once before any test: the settings of the test run are kept in a temp folder, not the user's;
/// the services are registered before any test resolves from IOC (a resolve locks the container); and an inert
/// WinRT module stands in for the real one, whose finalizer calls Windows' COM (absent here) and would end the run
/// once a test has reached a Windows API.</summary>
static class TestSetup
{
    [ModuleInitializer]
    internal static void Start()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("whisperui-tests-data").FullName);
        App.RegisterServices();
        var module = typeof(WinRT.IObjectReference).Assembly.GetType("WinRT.WinRTModule");
        var inert = RuntimeHelpers.GetUninitializedObject(module);
        GC.SuppressFinalize(inert);
        module.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, inert);
    }

    /// <summary>A port of this machine that is free now.</summary>
    internal static int FreePort()
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        var port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
