using System.ComponentModel;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace ParallaxGalleryControl
{
    public sealed partial class MultiValueEXTCellControl : Microsoft.UI.Xaml.Controls.UserControl, global::System.ComponentModel.INotifyPropertyChanged, ICellUserControl
    {
        public CellViewModel VM;

        public dalnefen.Toolkit14.SetttingsGroup.Item CellItem
        {
            get { return VM._item; }
        }

        public MultiValueEXTCellControl(dalnefen.Toolkit14.SetttingsGroup.Item item)
        {
            VM = new CellViewModel();
            VM._item = item;
            this.InitializeComponent();

            Initializer.CurrentOption.UIElementPassthrough?.Invoke("MultiValueCellControl_ComboBox", this.combo, new dalnefen.Toolkit14.SetttingsGroupEventArgs() { UISource = this, SelectedItem = item });
            Initializer.CurrentOption.UIElementPassthrough?.Invoke("UserControlCell", this, new dalnefen.Toolkit14.SetttingsGroupEventArgs() { UISource = this, SelectedItem = item });

            Loaded += Control_Loaded;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void Control_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Control_Loaded;
            combo.SelectedIndex = 0;
            combo.SelectionChanged += ComboBox_SelectionChanged;
        }


        public async void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems?.FirstOrDefault() is dalnefen.Toolkit14.SetttingsGroup.Item it)
            {

                if (it.Key == "IXREVIK_Code_UpdateValues")
                {
                    var _this = this;
                    selectionRegion.Visibility = Visibility.Visible;
                    var selector = new MultiValueEXTSelectorControl(VM._item);
                    selectionContent.Content = selector;
                    button1.Content = "WhisperUI_Save".Translate();
                    button1.Command = new XamlCommand<string>(c =>
                    {
                        var lvi = selector.CurrentSelectedItems?.ToList();
                        if (lvi.IsNotEmptyItems())
                        {
                            var selectedValues = string.Join(',', lvi.Select(g => g.Key).Distinct());
                            Initializer.CurrentOption.DefaultSettingsAccessor?.SetValue(_this.VM._item.Key, selectedValues);
                        }
                        _this.VM.RaisePropertyChanged(nameof(_this.VM._item));
                        selectionRegion.Visibility = Visibility.Collapsed;
                    });

                    button2.Content = "DLUI_Cancel".Translate();
                    button2.Command = new XamlCommand<string>(c =>
                    {
                        combo.SelectedIndex = 0;
                        selectionRegion.Visibility = Visibility.Collapsed;
                    });
                }
                return;

            }

            combo.SelectedIndex = 0;
        }
    }
}
