namespace WhisperUI;

using dalnefen.Toolkit14;
using dalnefen.ScorpioPlayer.Core.NewPlayback;
using Microsoft.UI.Xaml.Controls;
using System;

public sealed partial class DropdownControl : UserControl, IStatusUpdatable, ITitleUpdatable
{
    public event EventHandler<dalnefen.ScorpioPlayer.Core.NewPlayback.TypedEventArgs<string>> TitleChanged;
    public DropdownControl(string json = null)
    {
        this.InitializeComponent();
        Apply(json);
    }

    public DropdownControl()
    {
        this.InitializeComponent();
        TextTitle.Text = "SCORPIO+";
        Loaded += DropdownControl_Loaded;
    }

    private void DropdownControl_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if (ParallaxGalleryControl.Initializer.CurrentOption.BitmapImageRequester?.Invoke(XamarinExtension.IsDarkTheme() ? "chevron.down.png" : "chevron.down.dark.png") is Microsoft.UI.Xaml.Media.Imaging.BitmapImage bitmapImage)
        {
            imgc.Source = bitmapImage;
        }
    }

    public void Apply(string json)
    {
        if (json != null)
        {
            TextTitle.Text = json.FromJSONObject(new { Title = "" })?.Title;
        }
        else
        {
            TextTitle.Text = "SCORPIO+";
        }
        TitleChanged?.Invoke(this, new TypedEventArgs<string> { Value = TextTitle.Text });
    }
}
