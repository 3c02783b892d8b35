#pragma warning disable CS1998
#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0114
#pragma warning disable CA1416
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace ParallaxGalleryControl;

public class CellViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    public dalnefen.Toolkit14.SetttingsGroup.Item? _item { get; set; }

    public void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));


    public bool IsOn
    {
        get
        {
            if (_item != null)
                if (_item.Extension != null)
                    if (_item.Extension?.ViewModel is System.Collections.Specialized.OrderedDictionary dict)
                        if (dict.Contains("IsOn"))
                        {
                            return Convert.ToBoolean(dict["IsOn"]);
                        }
            return default;
        }
        set
        {
            if (_item != null)
                if (_item.Extension != null)
                    if (_item.Extension?.ViewModel is System.Collections.Specialized.OrderedDictionary dict)
                        if (dict.Contains("IsOn"))
                        {
                            dict["IsOn"] = Convert.ToBoolean(value);
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsOn)));
                        }
        }
    }
}

public sealed partial class IconCellControl : UserControl, INotifyPropertyChanged, ICellUserControl
{
    public CellViewModel VM;

    public dalnefen.Toolkit14.SetttingsGroup.Item? CellItem { get => VM._item; }
    public IconCellControl(dalnefen.Toolkit14.SetttingsGroup.Item item)
    {
        VM = new CellViewModel();
        VM._item = item;
        this.InitializeComponent();
        Initializer.CurrentOption.UIElementPassthrough?.Invoke("UserControlCell", this, new dalnefen.Toolkit14.SetttingsGroupEventArgs { UISource=this,SelectedItem = item });
    }
    public event PropertyChangedEventHandler? PropertyChanged;
    private void IconCellControl_Loaded(object sender, RoutedEventArgs e)
    {

    }
}
