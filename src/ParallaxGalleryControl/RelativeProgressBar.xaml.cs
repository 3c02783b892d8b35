using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using WhisperUI;
using Microsoft.UI.Xaml;

namespace ParallaxGalleryControl
{
    public sealed partial class RelativeProgressBar : UserControl, IRelativeProgressBar
    {
        public RelativeProgressBarViewModel VM = IOC.Container.GetInstance<RelativeProgressBarViewModel>();
        Stopwatch _timer = null;
        private Timer _timerLoop;

        private Dictionary<string, string> _dics = new Dictionary<string, string>();

        public TimeSpan? MinDuration { get; set; }
        public RelativeProgressBar()
        {
            InitializeComponent();
        }

        Action stopSessionCallback = null;

        public void Start()
        {
            _dics.Clear();
            stopSessionCallback = () => { _dics["EndTime"] = (DateTimeOffset.UtcNow).ToString(); VM.CustomEvent.TrackEvent("RelativeProgressBar", _dics); };
            _dics["StartTime"] = (DateTimeOffset.UtcNow).ToString();

            VM.Status = ExtInternal.Translate("Shared_Processing");
            VM.RaisePropertyChanged("DurationTime");
            VM.RaisePropertyChanged("Status");
            root.Children.Clear();

            _timer = Stopwatch.StartNew();
            _timerLoop = new Timer(a =>
            {
                IOC.RunAtUI(() =>
                {
                    VM.UpdateCurrentTime(_timer?.Elapsed);
                });
            }, null, TimeSpan.FromSeconds(0.01), TimeSpan.FromSeconds(0.01));

            UpdateColorAreas(VM.CurrentDuration);
        }

        public void Cancel()
        {
            _timer = null;
            _timerLoop?.Dispose();
            _timerLoop = null;
            return;
        }

        public void Stop()
        {
            try
            {
                root.Children.Clear();
                if (_timer != null)
                {
                    var execDuration = _timer.Elapsed;
                    if (execDuration > TimeSpan.Zero)
                    {
                        _timer = null;
                        _timerLoop?.Dispose();
                        _timerLoop = null;

                        VM.Status = string.Empty;
                        if (MinDuration != null)
                        {
                            var min = MinDuration.GetValueOrDefault();
                            if (execDuration > min)
                            {
                                _dics["UpdateCurrentDuration"] = execDuration.TotalSeconds.ToString();
                                VM.CurrentDuration = execDuration;
                            }
                        }
                        else
                        {
                            _dics["UpdateCurrentDuration"] = execDuration.TotalSeconds.ToString();
                            VM.CurrentDuration = execDuration;
                        }
                        VM.RaisePropertyChanged("DurationTime");
                        VM.RaisePropertyChanged("Status");
                    }
                }
            }
            finally
            {
                stopSessionCallback?.Invoke();
            }
        }

        public void UpdateTopRightMargin(Thickness value)
        {
            this.rightTopText.Margin = value;
        }

        void UpdateColorAreas(TimeSpan duration)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });


            var border = new Grid()
            {
                Background = AppGlobalSettings.UseLightTheme ? (Brush)Application.Current.Resources["CustomAcrylicInAppBrush"] : (Brush)Application.Current.Resources["CustomAcrylicInAppLuminosity"]
            };

            var border2 = new Grid();
            Grid.SetColumn(border2, 1);

            grid.Children.Add(border);
            grid.Children.Add(border2);

            root.Children.Clear();
            root.Children.Add(grid);

            Storyboard myStoryboard = new Storyboard();
            var x = ActualWidth;
            _dics["RootActualWidth"] = root.ActualWidth.ToString();
            _dics["RootWidth"] = root.Width.ToString();
            _dics["ActualWidth"] = x.ToString();
            DoubleAnimation myDoubleAnimation = new DoubleAnimation
            {
                Duration = duration,
                From = 0,
                To = x,
                EnableDependentAnimation = true
            };

            Storyboard.SetTarget(myDoubleAnimation, border);
            Storyboard.SetTargetProperty(myDoubleAnimation, "Width");

            myStoryboard.Children.Add(myDoubleAnimation);

            myStoryboard.Begin();
        }
    }
}
