using System.ComponentModel;
using Microsoft.UI.Xaml.Controls;
using WhisperUI;
using WhisperUI.Apps.Downloader;

namespace TPlayer.Views
{
    public sealed partial class DLAddNewPage : Page, INotifyPropertyChanged
    {
        public DLAddNewPageViewModel VM = IOC.Container.GetInstance<DLAddNewPageViewModel>();

        public DLAddNewPage()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
