using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

using System.ComponentModel;
using Windows.Foundation;
using Windows.UI.ViewManagement;

namespace ParallaxGalleryControl;

public sealed partial class TabViewIconControl :  UserControl,  INotifyPropertyChanged, ISelectable {
    public TabViewIconControl(string displayName, string imageUri, string selectedUri = null,double iconWidth = 22) {
        this.DisplayName = displayName;
        this.ImageUri = imageUri;
        this.IconWidth = iconWidth;
        this.SelectedUri = selectedUri.IfEmptyUse(imageUri);
        InitializeComponent();
    }
    public double IconWidth { get; }
    public string DisplayName { get; }
    public string ImageUri { get; }
    public string SelectedUri { get; }

    private bool _selected;
    public event PropertyChangedEventHandler PropertyChanged;

    public string CurrentImage {
        get {
            if (!_selected)
                return ImageUri;
            else return SelectedUri;
        }
    }

    public void UpdateSelectionStatus(bool selected) {
        _selected = selected;
        if (ImageUri != SelectedUri) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentImage)));
        }
    }
}
