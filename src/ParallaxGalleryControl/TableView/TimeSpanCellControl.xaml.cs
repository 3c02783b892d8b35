using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using System.CodeDom.Compiler;
using Windows.ApplicationModel.Background;
using Windows.UI;
using dalnefen.Toolkit14;
using static dalnefen.Toolkit14.SetttingsGroup;

namespace ParallaxGalleryControl
{
    /// <summary>
    /// 项控件
    /// </summary>

    public sealed partial class TimeSpanCellControl : UserControl, System.ComponentModel.INotifyPropertyChanged, ICellUserControl
    {
        /// <summary>
        /// 当前控件的项
        /// </summary>
        public CellViewModel VM;

        public Item CellItem => VM._item;

        public TimeSpanCellControl(Item item)
        {
            VM = new CellViewModel();
            VM._item = item;
            InitializeComponent();
            Initializer.CurrentOption.UIElementPassthrough?.Invoke("UserControlCell", this, new SetttingsGroupEventArgs() { UISource = this, SelectedItem = item });
            Loaded += Control_Loaded;
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Control_Loaded;


            string value = VM._item.DefaultValue;
            if (value != null && value.IsNotEmptyItems() && TimeSpan.TryParse(value, out TimeSpan time))
            {
                // 如果 Value 有字符内容，而且是 时间格式 的字符串
                displayValue.Text = time.ToString();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
