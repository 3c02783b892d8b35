using dalnefen.Toolkit14;
using ParallaxGalleryControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using WhisperUI;
using static dalnefen.Toolkit14.SetttingsGroup;

namespace ParallaxGalleryControl
{
    public sealed partial class MultiValueEXTSelectorControl : UserControl, INotifyPropertyChanged, ICellUserControl
    {
        public CellViewModel VM;
        public Item CellItem => VM._item;

        public MultiValueEXTSelectorControl(dalnefen.Toolkit14.SetttingsGroup.Item item)
        {

            VM = new CellViewModel { _item = item };
            InitializeComponent();
            Initializer.CurrentOption.UIElementPassthrough?.Invoke("MultiValueCellControl_ListView",
             combo, new SetttingsGroupEventArgs { UISource = this, SelectedItem = item });

            Initializer.CurrentOption.UIElementPassthrough?.Invoke("UserControlCell",
                   this, new SetttingsGroupEventArgs { UISource = this, SelectedItem = item });

            //HACK: TwoStageEXT的选择事件会导致GuideController更新列表，Loaded会被不必要地多次触发。暂时改成初始化时获取Index，之后则禁用。
            Loaded += Control_Loaded;

        }


        public event PropertyChangedEventHandler? PropertyChanged;

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Control_Loaded;
            IOC.RunAtUI(async () =>
            {
                await Task.Delay(1000);
                GetIndex(VM._item);
            });
        }


        public List<SetttingsGroup.Item> CurrentSelectedItems
        {
            get
            {
                if (combo.SelectedItems is not { } selectedItems)
                {
                    return null;
                }
                return selectedItems.OfType<SetttingsGroup.Item>().ToList();
            }
        }


        void GetIndex(Item Item)
        {
            if (Item.Type == "MultiValueEXT")
            {
                var accessor = Initializer.CurrentOption.DefaultSettingsAccessor;
                if (accessor != null)
                {
                    var v = accessor.GetValue(Item.Key, Item.DefaultValue);
                    combo.SelectedItems.Clear();
                    foreach (string key in v.Split(','))
                    {
                        Item match = (combo.ItemsSource as List<SetttingsGroup.Item>)?.FirstOrDefault(c => c.Key == key);
                        //如果列表中不存在，说明引用删除的录制捷径，之后无法再写入，因此没有意义
                        if (match != null)
                            combo.SelectedItems.Add(match);

                    }
                }
            }
        }

    }
}
