using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ParallaxGalleryControl.MediaGalleryBase;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace ParallaxGalleryControl
{
    [JSONView(UIHint = "MediaSessionControl")]
    public sealed partial class MediaSessionControl : UserControl, INotifyPropertyChanged, JSONViewUpdater
    {
        public MediaSessionControl(string item) { 
            Update(item); 
            this.Debug = false;
            this.InitializeComponent(); 
            Loaded += MediaSessionControl_Loaded;
        }

        public MediaSessionControl()
        {
            this.InitializeComponent();
        }

        Newtonsoft.Json.Linq.JObject _item;
        public Newtonsoft.Json.Linq.JObject Item { get => _item; }

        public static bool UseBlocksStatic = false;
        public event PropertyChangedEventHandler? PropertyChanged;
        public bool UseBlocks = UseBlocksStatic;

        private void MediaSessionControl_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= MediaSessionControl_Loaded;
            var element = Initializer.CurrentOption.UIElementGettr?.Invoke(new dalnefen.Toolkit14.SetttingsGroup.Item() { Key = "MediaSessionControl", RuntimeObj = _item, Type = "UIElement" }) as UIElement;
            if (Debugger.IsAttached && element == null) element = new TextBlock() { Text = "Place Holder" };
            if (element != null) placeholder.Children.Add(element);
        }

        public void Update(string jsonStr)
        {
            _item = jsonStr?.FromJSONObject<JObject>();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Item)));
        }

        public bool Debug { get; private set; }
        public void Update(bool debug)
        {
            Debug = debug;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Debug)));
        }
    }


    public sealed partial class MediaIndexConfigControl : UserControl
    {
        readonly dalnefen.Toolkit14.SetttingsGroup _item;
        public MediaIndexConfigControl(dalnefen.Toolkit14.SetttingsGroup item)
        {
            this.InitializeComponent();
            _item = item;
            this.Loaded += MediaIndexConfigControl_Loaded;
        }

        private void MediaIndexConfigControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.text.Text = _item.ToJSONString();
        }
    }
}
