using dalnefen.Toolkit14;
using System.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;

namespace WhisperUI
{
    public sealed partial class MovieSpecControl : UserControl, INotifyPropertyChanged
    {
        public TitleSpecs Item { get => _item; set { _item = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item")); } }
        TitleSpecs _item = null;

        public MovieSpecControl()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
