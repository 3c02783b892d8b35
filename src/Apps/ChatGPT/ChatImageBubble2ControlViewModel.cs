using dalnefen.Toolkit14;
using System.Diagnostics.CodeAnalysis;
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

namespace WhisperUI;

public class ChatImageBubble2ControlViewModel(ICustomEvent customEvent) : ViewModelBase
{
    public ICustomEvent CustomEvent { get; } = customEvent;

    public MessageItem? Item { get => _item; set => this.Set(ref _item, value); }
    private MessageItem _item;

    public string[] Images => Item?.ImagePath;

    public bool HasImage => Item != null && Item.ImagePath.IsNotEmptyItems();

    public override async Task LoadAsync()
    {
        this.RaisePropertyChanged(nameof(Images));
        this.RaisePropertyChanged(nameof(HasImage));
    }
}
