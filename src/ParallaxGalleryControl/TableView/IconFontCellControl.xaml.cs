using System.ComponentModel;
using dalnefen.Toolkit14;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using WhisperUI.Helpers;

namespace ParallaxGalleryControl {
    public sealed partial class IconFontCellControl : global::Microsoft.UI.Xaml.Controls.UserControl, global::System.ComponentModel.INotifyPropertyChanged, ICellUserControl {
        public global::ParallaxGalleryControl.CellViewModel VM;
        
        public dalnefen.Toolkit14.SetttingsGroup.Item CellItem
        {
            get
            {
                return VM._item;
            }
        }
        public IconFontCellControl(dalnefen.Toolkit14.SetttingsGroup.Item item, bool useButton)
        {
            VM = new CellViewModel();
            VM._item = item;
            InitializeComponent();



            
                if (useButton && item.Group!=null)
                {
                var content = this.root;
                this.Content = null;
                var button = new Button()
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    Background = new SolidColorBrush(Colors.Transparent),
                    BorderThickness = new Microsoft.UI.Xaml.Thickness(0),
                    Content = content
                };


                    button.Click += (sender, args) =>
                    {


                        var uc = UIHelper.FindParent<SettingsUINavigationController>(this);

                        if (uc != null)
                        {
                            uc.NavToGroup(item.Group);
                        }

                    };
                this.Content = button;
                }







            Initializer.CurrentOption.UIElementPassthrough?.Invoke("UserControlCell", this, new SetttingsGroupEventArgs()
            {
                UISource = this,
                SelectedItem = item
            });



            this.Loaded += IconFontCellControl_Loaded;


        }

        private void IconFontCellControl_Loaded(object sender, RoutedEventArgs e)
        {
            var brush = FuncConverter.Converters["ForegroundConverter"].Convert(VM._item,null,null,null) as Brush;


            if (brush!=null)
            {
                this.fontIcon.Foreground = brush;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
