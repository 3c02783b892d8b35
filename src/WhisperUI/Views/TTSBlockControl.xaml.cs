using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI
{
    public sealed partial class TTSBlockControl : UserControl
    {
        public TTSBlockControlViewModel VM = IOC.Container.GetInstance<TTSBlockControlViewModel>();

        public TTSBlockControl()
        {
            this.InitializeComponent();

            this.Loaded += TTSBlockControl_Loaded;

            VM.GetXamlRootCallback = () => this.XamlRoot;
            VM.RelativeProgress = rbar;
            VM.RelativeProgress.MinDuration = TimeSpan.FromSeconds(2);

            if (!AppGlobalSettings.IsSkiaMacOSApp)
            {
                root.PointerEntered += (s, e) =>
                {
                    pauseBtn.Visibility = Visibility.Visible;
                };
                root.PointerExited += (s, e) =>
                {
                    pauseBtn.Visibility = Visibility.Collapsed;
                };
            }
        }

        private async void TTSBlockControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is TTSMessageBlock item)
            {
                if (TTSItem == null)
                {
                    TTSItem = item;
                }
                if (this.VM.SelectedItem == null)
                {
                    VM.SelectedItem = item;
                }
            }

            _ = Task.Run(async () =>
            {
                await Task.Delay(500);
                IOC.RunAtUI(async () =>
                {
                    await VM.LoadAsync();
                });
            });
        }



        public TTSMessageBlock TTSItem
        {
            get
            {
                return (TTSMessageBlock)GetValue(TTSItemProperty);
            }
            set
            {
                SetValue(TTSItemProperty, value);
                VM.SelectedItem = value;
            }
        }

        public static readonly DependencyProperty TTSItemProperty =
            DependencyProperty.Register("TTSItem", typeof(TTSMessageBlock), typeof(TTSBlockControl), new PropertyMetadata(null));
    }
}
