using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Linq;

namespace ParallaxGalleryControl
{
    public sealed partial class MultiValueCellControl : UserControl, System.ComponentModel.INotifyPropertyChanged, ICellUserControl
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public CellViewModel VM;

        public dalnefen.Toolkit14.SetttingsGroup.Item CellItem => VM._item;
        
        public MultiValueCellControl(dalnefen.Toolkit14.SetttingsGroup.Item item)
        {
            VM = new();
            VM._item = item;
            this.InitializeComponent();

            Initializer.CurrentOption.UIElementPassthrough?.Invoke("MultiValueCellControl_ComboBox", combo, new() { UISource = this, SelectedItem = item });
            Initializer.CurrentOption.UIElementPassthrough?.Invoke("UserControlCell", this, new() { UISource = this, SelectedItem = item });
            Loaded += Control_Loaded;
        }
        
        void Control_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Control_Loaded;
            int index = GetIndex(VM._item);
            if (index != -1)
            {
                combo.SelectedIndex = index;
            }
            combo.SelectionChanged += ComboBox_SelectionChanged;
        }
        
        int GetIndex(dalnefen.Toolkit14.SetttingsGroup.Item item)
        {
            if (item.Type == "MultiValue")
            {
                var accessor = Initializer.CurrentOption.DefaultSettingsAccessor;
                if (accessor != null)
                {
                    if (SettingsViewController.EditGroup?.RuntimeSettings is null)
                    {
                        var storedKey = accessor.GetValue<string>(item.Key, item.DefaultValue);
                        return item.Values.Select(c => c.Key).ToList().IndexOf(storedKey);
                    }
                }

                int defaultIndex = item.Values.Select(c => c.Key).ToList().IndexOf(item.DefaultValue);
                if (SettingsViewController.EditGroup?.RuntimeSettings is not null)
                {
                    if (defaultIndex != -1)
                    {
                        SettingsViewController.EditGroup.RuntimeSettings[item.Key] = item.Values[defaultIndex].Key.ToString();
                    }
                }
                return defaultIndex;
            }
            return -1;
        }

        public void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems?.FirstOrDefault() is dalnefen.Toolkit14.SetttingsGroup.Item item)
            {
                if (SettingsViewController.EditGroup?.RuntimeSettings is not null)
                {
                    SettingsViewController.EditGroup.RuntimeSettings[VM._item.Key] = item.Key.ToString();
                }
                else if (Initializer.CurrentOption.DefaultSettingsAccessor is var accessor && accessor is not null)
                {
                    accessor.SetValue(VM._item.Key, item.Key);
                }
            }
        }
    }
}
