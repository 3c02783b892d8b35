/*
 * Gives view models property-change notification and a counted busy flag. Set compares with the
 * default equality comparer, then stores the value and raises PropertyChanged only when it
 * changed. With UseLocalDispather on, the event call is passed to IOC.RunAtUI instead of running
 * on the calling thread. MakeBusy and the Busy tokens it returns share _busyCount, so IsBusy stays
 * true until every token has been disposed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using WhisperUI;

namespace dalnefen.Toolkit14;

/// <summary>Base of the view models: change notification and a busy state.</summary>
public class ViewModelBase : INotifyPropertyChanged
{
    int _busyCount;
    bool _isBusy;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>When set, PropertyChanged is raised on the UI thread.</summary>
    public bool UseLocalDispather { get; set; }

    public bool IsBusy
    {
        get => _isBusy;
        set => Set(ref _isBusy, value);
    }

    public virtual Task LoadAsync() => Task.CompletedTask;

    /// <summary>Sets IsBusy until the returned object is disposed.</summary>
    public IDisposable MakeBusy()
    {
        // Example: two nested MakeBusy calls raise the count to 2. Disposing the inner token drops
        // it to 1, and IsBusy stays true. Disposing the outer token drops it to 0, and IsBusy
        // turns false.
        IsBusy = ++_busyCount > 0;
        return new Busy(this);
    }

    sealed class Busy(ViewModelBase owner) : IDisposable
    {
        bool _disposed;

        public void Dispose()
        {
            // Without this guard, a second Dispose on the same token would decrement the count
            // again and end another holder's busy state early.
            if (_disposed) return;
            _disposed = true;
            owner.IsBusy = --owner._busyCount > 0;
        }
    }

    public bool Set<T>(string propertyName, ref T field, T value)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    public bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null) => Set(propertyName, ref field, value);

    public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
        // The local copy keeps the checked delegate and the invoked delegate the same, including
        // inside the lambda that runs later on the UI path.
        var handler = PropertyChanged;
        if (handler == null) return;
        if (UseLocalDispather) IOC.RunAtUI(() => handler(this, new PropertyChangedEventArgs(propertyName)));
        else handler(this, new PropertyChangedEventArgs(propertyName));
    }
}
