using System.Net.NetworkInformation;
using System.Reflection;
using Microsoft.UI.Dispatching;
using SimpleInjector;

namespace WhisperUI;

/// <summary>Marks a class that IOC creates once.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class SingletonAttribute : Attribute { }

public enum AppBehaviorDoWhenNoInternet { DoNothing }

public static class IOC
{
    /// <summary>[Singleton] classes are created once, other concrete classes anew on each request.</summary>
    public static Container Container { get; } = Create();

    /// <summary>The main window's queue; null where no window runs (then work runs at once).</summary>
    public static DispatcherQueue MainDispatcher { get; set; }

    static Container Create()
    {
        var container = new Container();
        container.Options.EnableAutoVerification = false;
        container.Options.ResolveUnregisteredConcreteTypes = true;
        container.ResolveUnregisteredType += (s, e) =>
        {
            var type = e.UnregisteredServiceType;
            if (!type.IsAbstract && type.GetCustomAttribute<SingletonAttribute>() != null)
                e.Register(Lifestyle.Singleton.CreateRegistration(type, container));
        };
        return container;
    }

    public static Task RunAtUI(Action action) => RunAtUI(() => { action(); return Task.CompletedTask; });

    public static Task RunAtUI(Func<Task> action)
    {
        var queue = MainDispatcher;
        if (queue == null || queue.HasThreadAccess) return action();
        var done = new TaskCompletionSource();
        queue.TryEnqueue(async () =>
        {
            try { await action(); done.SetResult(); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task;
    }

    /// <summary>Runs an AI task that needs the network; without one, the behavior decides.</summary>
    public static async Task ExecAITask(Func<Task> task, AppBehaviorDoWhenNoInternet behavior)
    {
        if (!NetworkInterface.GetIsNetworkAvailable() && behavior == AppBehaviorDoWhenNoInternet.DoNothing) return;
        await task();
    }
}
