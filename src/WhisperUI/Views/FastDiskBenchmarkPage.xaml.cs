using Microsoft.UI.Xaml.Controls;

namespace WhisperUI
{
    public sealed partial class FastDiskBenchmarkPage : Page
    {
        public FastDiskBenchmarkPageViewModel VM = IOC.Container.GetInstance<FastDiskBenchmarkPageViewModel>();

        public FastDiskBenchmarkPage()
        {
            this.InitializeComponent();
        }
    }
}
