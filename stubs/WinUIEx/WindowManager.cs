// Stand-in for the WinUIEx package (not served): the WindowManager members FloatWindow uses, written over
// WinUI's own AppWindow and OverlappedPresenter. WindowMessageReceived is never raised (no message hook here).
using Microsoft.UI.Windowing;

namespace WinUIEx
{
    /// <summary>
    /// Passes property reads and writes to the window's presenter and turns AppWindow.Changed into
    /// position and state events.
    /// </summary>
    public enum WindowState { Normal, Minimized, Maximized }

    public class WindowManager
    {
        readonly AppWindow _appWindow;
        readonly OverlappedPresenter _presenter;

        WindowManager(Microsoft.UI.Xaml.Window window)
        {
            _appWindow = window.AppWindow;
            _presenter = _appWindow.Presenter as OverlappedPresenter ?? OverlappedPresenter.Create();
            _appWindow.Changed += (s, e) =>
            {
                if (e.DidPositionChange) PositionChanged?.Invoke(this, _appWindow.Position);
                if (e.DidPresenterChange || e.DidSizeChange)
                    WindowStateChanged?.Invoke(this, _presenter.State switch
                    {
                        OverlappedPresenterState.Maximized => WindowState.Maximized,
                        OverlappedPresenterState.Minimized => WindowState.Minimized,
                        _ => WindowState.Normal,
                    });
            };
        }

        /// <summary>
        /// Each call builds a new manager, unlike WinUIEx, which returns the one kept per window.
        /// </summary>
        public static WindowManager Get(Microsoft.UI.Xaml.Window window) => new(window);

        public bool IsAlwaysOnTop { get => _presenter.IsAlwaysOnTop; set => _presenter.IsAlwaysOnTop = value; }
        public bool IsResizable { get => _presenter.IsResizable; set => _presenter.IsResizable = value; }
        public double MaxWidth { get => _presenter.PreferredMaximumWidth ?? 0; set => _presenter.PreferredMaximumWidth = (int)value; }
        public double MaxHeight { get => _presenter.PreferredMaximumHeight ?? 0; set => _presenter.PreferredMaximumHeight = (int)value; }

        public event EventHandler<Windows.Graphics.PointInt32> PositionChanged;
        public event EventHandler<WindowState> WindowStateChanged;
        public event EventHandler<Messaging.WindowMessageEventArgs> WindowMessageReceived;
    }
}

namespace WinUIEx.Messaging
{
    public class WindowMessageEventArgs : EventArgs { }
}
