using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using System;
using WinRT.Interop;

namespace WhisperUI;

public sealed partial class FloatWindow : Window
{
    DLStatusBarControlViewModel VM = IOC.Container.GetInstance<DLStatusBarControlViewModel>();
    AppWindow _apw;
    OverlappedPresenter _presenter;
    public bool IsClosed { get; private set; }
    public FloatWindow()
    {
        this.InitializeComponent();
        GetAppWindowAndPresenter();

        _apw.IsShownInSwitchers = false;

        _presenter.SetBorderAndTitleBar(false, false);
        ExtendsContentIntoTitleBar = true;
        SetTitleBar(MyTitleBar);

        var wm = WinUIEx.WindowManager.Get(this);
        wm.IsAlwaysOnTop = true;
        wm.IsResizable = false;
        wm.MaxHeight = 120;
        wm.MaxWidth = 120;

        wm.PositionChanged += Wm_PositionChanged;
        wm.WindowMessageReceived += Wm_WindowMessageReceived;
        wm.WindowStateChanged += Wm_WindowStateChanged;

        SystemBackdrop = new DesktopAcrylicBackdrop();
        var tb = _apw.TitleBar;
        tb.BackgroundColor = Microsoft.UI.Colors.Transparent;
        tb.ForegroundColor = Microsoft.UI.Colors.Transparent;
        tb.InactiveBackgroundColor = Microsoft.UI.Colors.Transparent;
        tb.InactiveForegroundColor = Microsoft.UI.Colors.Transparent;

        // Buttons should blend nicely and have the same color as caption
        tb.ButtonBackgroundColor = Microsoft.UI.Colors.Transparent;
        tb.ButtonForegroundColor = Microsoft.UI.Colors.Transparent;
        tb.ButtonInactiveBackgroundColor = Microsoft.UI.Colors.Transparent;
        tb.ButtonInactiveForegroundColor = Microsoft.UI.Colors.Transparent;
        tb.ButtonHoverBackgroundColor = Microsoft.UI.Colors.Transparent;
        tb.ButtonHoverForegroundColor = Microsoft.UI.Colors.Transparent;
        tb.ButtonPressedBackgroundColor = Microsoft.UI.Colors.Transparent;
        tb.ButtonPressedForegroundColor = Microsoft.UI.Colors.Transparent;

        this.Closed += FloatWindow_Closed;

        VisibilityChanged += FloatWindow_VisibilityChanged;
    }

    private void Wm_WindowStateChanged(object? sender, WinUIEx.WindowState e)
    {
        if (e == WinUIEx.WindowState.Maximized)
        {
            RequestRestore?.Invoke(this, EventArgs.Empty);
        }
    }

    private void Wm_WindowMessageReceived(object? sender, WinUIEx.Messaging.WindowMessageEventArgs e)
    {
    }
    async void FloatWindow_VisibilityChanged(object sender, WindowVisibilityChangedEventArgs args)
    {
        // 显示的时候重新加载信息
        VisibilityChanged -= FloatWindow_VisibilityChanged;
        await VM.LoadAsync();
        VM.StartListen();
    }

    public static (int, int) LastPosition;
    public void RestorePosition()
    {
        AppWindow.Move(new(LastPosition.Item1, LastPosition.Item2));
    }

    private void Wm_PositionChanged(object? sender, Windows.Graphics.PointInt32 e)
    {
        if (e.X != 0 || e.Y != 0)
            LastPosition = new(e.X, e.Y);

    }

    public event EventHandler? RequestRestore;

    private void FloatWindow_Closed(object sender, WindowEventArgs args)
    {
        IsClosed = true;
    }
    public void GetAppWindowAndPresenter()
    {
        var hwnd = WindowNative.GetWindowHandle(this);
        var id = Win32Interop.GetWindowIdFromWindow(hwnd);
        _apw = AppWindow.GetFromWindowId(id);
        _presenter = _apw.Presenter as OverlappedPresenter;
    }
}
