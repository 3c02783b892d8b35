using System;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI
{
    public sealed partial class DesktopOTPAuthenticatorPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        public DesktopOTPAuthenticatorPageViewModel VM = IOC.Container.GetInstance<DesktopOTPAuthenticatorPageViewModel>();

        public DesktopOTPAuthenticatorPage()
        {
            InitializeComponent();
            VM.ShowAddDialogRequested = ShowAddAccountDialog;
            VM.ShowEditDialogRequested = ShowEditAccountDialog;
        }

        private async void ShowAddAccountDialog()
        {
            var dialog = new AddOTPAccountDialog();
            dialog.XamlRoot = this.XamlRoot;
            var result = await dialog.ShowAsync();
            if (result == ContentDialogResult.Primary)
            {
                VM.AddAccount(
                    dialog.Issuer,
                    dialog.AccountName,
                    dialog.Secret,
                    dialog.Digits,
                    dialog.Period,
                    dialog.Algorithm);
            }
        }

        private async void ShowEditAccountDialog(OTPAccountItem item)
        {
            var dialog = new AddOTPAccountDialog();
            dialog.XamlRoot = this.XamlRoot;
            dialog.Title = "Edit Account";
            dialog.PrimaryButtonText = "Save";
            dialog.SetEditMode(item.Issuer, item.AccountName, item.Secret, item.Digits, item.Period, item.Algorithm);
            var result = await dialog.ShowAsync();
            if (result == ContentDialogResult.Primary)
            {
                item.Issuer = dialog.Issuer;
                item.AccountName = dialog.AccountName;
                item.Secret = dialog.Secret;
                item.Digits = dialog.Digits;
                item.Period = dialog.Period;
                item.Algorithm = dialog.Algorithm;
                item.GenerateCode();
                VM.SaveAfterEdit();
            }
        }

        private void Card_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (sender is Microsoft.UI.Xaml.Controls.Grid grid)
            {
                grid.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 30, 40, 80));
            }
        }

        private void Card_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (sender is Microsoft.UI.Xaml.Controls.Grid grid)
            {
                grid.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 22, 33, 62));
            }
        }
    }
}
