using Microsoft.UI.Xaml.Controls;
using MoviesFinder;
using System;
using System.ComponentModel;

namespace WhisperUI
{
    public sealed partial class CoverProductionControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public static double Sec = 1.0;
        bool isBusy;
        CollectionPlaylist _item;

        public bool IsBusy { get => isBusy; private set => Set("IsBusy", ref isBusy, value); }

        /// <summary>
        /// 高度值
        /// </summary>
        public double CHeight
        {
            get => _cHeight;
            set => Set("CHeight", ref _cHeight, value);
        }

        /// <summary>
        /// 宽度
        /// </summary>
        public double CWidtch
        {
            get => _cWidtch;
            set => Set("CWidtch", ref _cWidtch, value);
        }

        /// <summary>
        /// 是否显示标题
        /// </summary>
        public bool ShowTitle { get => _showTitle; set => Set("ShowTitle", ref _showTitle, value); }
        public int maxItem { set; get; } = 2;

        /// <summary>
        /// 设置值方法
        /// </summary>
        private void Set<T>(string propertyName, ref T field, T value)
        {
            if (field == null && value != null || field != null && !field.Equals(value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public CollectionPlaylist Item
        {
            get => _item;
            set => this.Set("Item", ref _item, value);
        }

        private double _cHeight = 175;

        private double _cWidtch = 126;

        private bool _showTitle = true;

        public CoverProductionControl()
        {
            this.InitializeComponent();
        }

        public CoverProductionControl(CollectionPlaylist item, double cwidth = 126, double cheight = 188, double maxItem = 2, bool calc = true) : this()
        {
            if (cwidth != 126 || calc)
            {
                var ratio = cwidth / cheight;
                CWidtch = XamarinExtension.GetWindowWidth() * 0.9 / maxItem;
                if (CWidtch > 186.3)
                    CWidtch = 186.3;
                CHeight = CWidtch / ratio;
            }
            else
            {
                CWidtch = cwidth;
                CHeight = cheight;
            }
            this._item = item;
        }

        public Microsoft.UI.Xaml.Controls.UIElementCollection TheParent => RootPage.Instance?.TheParent;



        private void PosterImage_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            dalnefen.Toolkit14.RateLimitor.CanEnter("CoverProductionControl", TimeSpan.FromSeconds(1));
        }
    }
}
