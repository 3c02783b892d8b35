using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
namespace WhisperUI;

public sealed partial class ProgressRingControl : UserControl
{
    bool isActive;

    public ProgressRingControl()
    {
        InitializeComponent();
        Loaded += ProgressRingControl_Loaded;
    }
    async void ProgressRingControl_Loaded(object sender, RoutedEventArgs e)
    {
        var r = ConstantValues.ImagesCachesRead("loading.png");
        if (r != null && r.IsNotEmptyItems())
        {
            XamarinExtension.SetImageSource(image, r.FromBase64ToBytes());
        }
        else
        {
            XamarinExtension.SetImageSource(image, XamarinExtension.ProgressRingBytes);
        }
    }

    public bool IsActive
    {
        get
        {
            return this.isActive;
        }
        set
        {
            this.isActive = value;
            if (value)
            {
                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
            if (AppGlobalSettings.IsMACCATALYSTApp || AppGlobalSettings.IsDroidApp)
            {
                vb.Visibility = Visibility.Collapsed;
                rootRing.Visibility = Visibility.Visible;
                rootRing.IsActive = value;
            }
            else
            {
                if (value)
                {
                    this.runsb.Begin();
                    this.runsb2.Begin();
                }
            }
        }
    }
}
