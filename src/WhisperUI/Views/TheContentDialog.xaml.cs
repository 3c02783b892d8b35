using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.ComponentModel;

namespace WhisperUI
{
    public sealed partial class TheContentDialog : INotifyPropertyChanged
    {
        public TheContentDialog() => InitializeComponent();

        public event PropertyChangedEventHandler PropertyChanged;
        private async void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            var def = args.GetDeferral();
            try
            {
                var df = GlobalApp.Finder;
                var devices = await df.GetValuesAsync($"SMF_Devices_{DeviceCode}");
                if (devices.IsEmptyItems())
                {
                    Error = "Invalid Device Code.";
                    args.Cancel = true;
                    return;
                }
                if (string.IsNullOrEmpty(DeviceName))
                {
                    Error = "Device Name is Required.";
                    args.Cancel = true;
                    return;
                }
                if(!await df.SetValueAsync(df.DevicesKeyFull(DeviceCode), DeviceName))
                {
                    Error = "Error happend.";
                    args.Cancel = true;
                    return ;
                }
                await df.GetValuesAsync(df.DevicesKey);
            }
            catch(Exception ex)
            {
                Error = ex.Message;
                args.Cancel = true;
                return;
            }
            finally
            {
                if (!XamarinExtension.IsDROID)
                {
                    try
                    {
                        def.Complete();
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }

        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {

        }

        public string DeviceName
        {
            get => _name;
            private set { Set(nameof(DeviceName), ref _name, value); Error = string.Empty; }
        }
        string _name;
        public string Error
        {
            get => _error;
            private set => Set(nameof(Error), ref _error, value);
        }
        string _error;
        public string DeviceCode
        {
            get => _deviceCode;
            private set { Set(nameof(DeviceCode), ref _deviceCode, value); Error = string.Empty; }
        }
        string _deviceCode;
        void Set<T>(string propertyName, ref T field, T value)
        {
            if (field == null && value != null
                || field != null && !field.Equals(value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private async void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            await XamarinExtension.TryOpenAsync(ForwarderEX.GetLink("scorpio-player-connect-device", "", "EditConnectDevice", "doc", false));
        }
    }
}
