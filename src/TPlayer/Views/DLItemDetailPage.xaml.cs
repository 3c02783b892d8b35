using System;
using Microsoft.UI.Xaml;

namespace TPlayer.Views
{
    /// <summary>
    /// DLItemDetailPage
    /// </summary>
    public sealed partial class DLItemDetailPage : global::Microsoft.UI.Xaml.Controls.Page, global::System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// PropertyChanged
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private DLItemDetailPageViewModel VM = WhisperUI.IOC.Container.GetInstance<DLItemDetailPageViewModel>();

        public DLItemDetailPage()
        {
            this.InitializeComponent();

            this.Loaded += DLItemDetailPage_Loaded;
            this.Loaded += DLItemControl_Loaded;
            this.Unloaded += DLItemControl_Unloaded;
            VM.GotoFilesCallback = new Action(() =>
            {
                pv.SelectedIndex = 2;
            });
        }

        private void DLItemControl_Unloaded(object sender, RoutedEventArgs e)
        {
            VM.StopListen();
        }

        private void DLItemControl_Loaded(object sender, RoutedEventArgs e)
        {
            VM.StartListen();
        }

        private async void DLItemDetailPage_Loaded(object sender, RoutedEventArgs e)
        { 

        }    

        protected override void OnNavigatedTo(global::Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (e.Parameter is WhisperUI.IDLItem item)
            {
                VM.SelectedItem = item;
            }
        }
    }
}
