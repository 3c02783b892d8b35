namespace WhisperUI;

using Microsoft.UI.Xaml.Controls;
using WhisperUI.Models;
using Microsoft.UI.Xaml;
using System;
using Windows.Graphics;
using Microsoft.UI.Windowing;
using WinRT.Interop;
using Microsoft.UI.Dispatching;

public sealed partial class UTCNowPage : Page
{
    public UTCNowPageViewModel VM = IOC.Container.GetInstance<UTCNowPageViewModel>();

    public UTCNowPage()
    {
        InitializeComponent();

        Loaded += UTCNowPage_Loaded;
        Unloaded += UTCNowPage_Unloaded;
    }

    private async void UTCNowPage_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadAsync();
        VM.ClockUpdated += UpdateClockHands;
        UpdateClockHands(DateTime.UtcNow);
    }

    private void UTCNowPage_Unloaded(object sender, RoutedEventArgs e)
    {
        VM.ClockUpdated -= UpdateClockHands;
        VM.StopTimer();
    }

    private void UpdateClockHands(DateTime utcTime)
    {
        // 秒针：每秒 6 度
        double secondAngle = utcTime.Second * 6;

        // 分针：每分钟 6 度，秒针带动每秒 0.1 度
        double minuteAngle = utcTime.Minute * 6 + utcTime.Second * 0.1;

        // 时针：每小时 30 度，分针带动每分钟 0.5 度
        double hourAngle = (utcTime.Hour % 12) * 30 + utcTime.Minute * 0.5;

        // 更新旋转角度
        SecondHandRotation.Angle = secondAngle;
        MinuteHandRotation.Angle = minuteAngle;
        HourHandRotation.Angle = hourAngle;
    }
}
