using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Windows.Input;
using WinRT;

namespace WhisperUI;

public sealed partial class NoDataControl : UserControl
{
    public ICommand Command { get; set; }
    public NoDataControl()
    {
        InitializeComponent();
        reloadButton.Click += ReloadButton_Click;
    }

    private void ReloadButton_Click(object sender, RoutedEventArgs e)
    {
        if (RateLimitor.CanEnter("NoDataControl",TimeSpan.FromSeconds(1)))
        {
            reloadButton.Visibility = Visibility.Collapsed;
            title.Visibility = Visibility.Collapsed;
            desc.Visibility = Visibility.Collapsed;
            Command?.Execute(this);
        }
    }
}
