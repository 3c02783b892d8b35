using System.ComponentModel;

using CommunityToolkit.WinUI.UI;

using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Input;
using System.CodeDom.Compiler;
using Windows.Graphics.Printing;
using System.Diagnostics.CodeAnalysis;

using System.Web;

using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Text;



using Windows.Storage;
using Windows.Storage.Pickers;
using dalnefen.Toolkit14;

namespace WhisperUI;
using System;
using dalnefen.ScorpioPlayer.Core;
using Microsoft.UI;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

[WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IUIElementOverrides")]
public sealed partial class PlaybackButtonControl : UserControl
{
    private global::WhisperUI.PlaybackButtonControlViewModel VM = IOC.Container.GetInstance<PlaybackButtonControlViewModel>();
    public PlaybackButtonControl(dalnefen.Toolkit14.TheFile item)
    {
        InitializeComponent();

        this.VM.Item = item;
        this.copyText.Text = "Copy".Translate();
        this.downloadText.Text = "TT_Download".Translate();
        this.Loaded += this.PlaybackButtonControl_Loaded;
        
    }
    public bool IsCasting =>  this.VM.GoogleTV.IsCasting || (AppGlobalSettings.CastToDevice && AppGlobalSettings.CurrentDevice.IsNotEmptyItems());
    
    private void ChangeCastToDevice()
    {
        
        if (this.IsCasting)
        {
            this.playIcon.Glyph = "E957".TryUniCode(); 
            return;
        }
        this.playIcon.Glyph = "E768".TryUniCode();

    }
    private void CastManager_IsCastingChanged(object? sender, EventArgs e)
    {
        IOC.RunAtUI(()=>
        { 
            this.ChangeCastToDevice();
        });
    }
    private async void PlaybackButtonControl_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {


        if (this.VM.CastManager != null)
        {
            this.ChangeCastToDevice();
            this.VM.CastManager.IsCastingChanged += CastManager_IsCastingChanged;
        }
        this.VM.PropertyChanged += delegate (object? a, PropertyChangedEventArgs b)
        {
            if (b.PropertyName == "Copied")
            {
                if (this.VM.Copied)
                {

                    this.copyText.Text = "Copied".Translate();
                    this.copyButton.Background = new SolidColorBrush(Microsoft.UI.Colors.Green);
                    this.copyButton.Foreground = new SolidColorBrush(Microsoft.UI.Colors.White);
                }
            }
        };
        await this.VM.LoadAsync();
    }
}
