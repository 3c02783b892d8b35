using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics;
using Windows.Media.Core;
using Windows.Networking.NetworkOperators;
using Windows.UI;
using Windows.UI.ViewManagement;
using static System.Net.WebRequestMethods;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace WhisperUI
{
    public sealed partial class DialogControl : UserControl, INotifyPropertyChanged
    {
        SimpleCommand FirstCommand;
        SimpleCommand SecondCommand;
	    public Action RemoveCallBack;
        public ObservableCollection<SelectionItem> Items { get; set; } = new ObservableCollection<SelectionItem>();
        public DialogControl()
        {
            FirstCommand = new SimpleCommand((_) =>
            {
                try
                {
                    RemoveCallBack.Invoke();
                }
                catch(Exception ex)
                {
                    XamarinExtension.TrackError(ex);
                }
            });

            SecondCommand = new SimpleCommand(async (_) =>
            {
                try
                {
                    ContentDialog_PrimaryButtonClick(null, null);
                }
                catch (Exception ex)
                {
                    XamarinExtension.TrackError(ex);
                }
            });
            this.InitializeComponent();
            this.Loaded += Page_Loaded;
            this.Unloaded += DialogControl_Unloaded;
        }

        private void DialogControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var _ = AppGlobalSettings.SMF_MovieDetailPage_FrameBlur;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= Page_Loaded;
            var _ = AppGlobalSettings.SMF_MovieDetailPage_FrameBlur;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public bool NeedDispather
        {
            get
            {
                return !(this.DispatcherQueue.HasThreadAccess);
            }
        }
        public void AddAction<T>(T item, Action<T> action, Func<T, string> labelFunc)
            where T : class
        {
            this.Items.Add(new SelectionItem()
            {
                DisplayName = labelFunc(item),
                Payload = item,
                Action = new Action<object>((o) => action(item))
            });
        }

        public void GenericRaisePropertyChanged(string propertyName)
        {
            if (NeedDispather)
                IOC.RunAtUI(() => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
            else
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void TheContentDialog_Loaded(object sender, RoutedEventArgs e)
        {
            XamarinExtension.AddBlurToGrid(this.root, nameof(DialogControl), this.RequestedTheme.ToString());
        }

        private async void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            try
            {
                IOC.Container.GetInstance<IAppSettings>();
                var theDeviceCode = this.DeviceCode?.ToUpper();
                var check = await GlobalApp.Finder.GetValuesAsync("SMF_Devices_" + theDeviceCode);
                var empty = check.IsEmptyItems();
                if (empty)
                {
                    this.Error = "InvalidDeviceCode".Translate();
                    if (args != null)
                        args.Cancel = true;
                    return;
                }
                else
                {
                    var isAdded = await GlobalApp.Finder.SetValueAsync(GlobalApp.Finder.DevicesKeyFull(theDeviceCode), this.DeviceName.IfEmptyUse(theDeviceCode));
                    if (!isAdded)
                    {
                        this.Error = "Error_Title".Translate();
                        if (args != null)
                            args.Cancel = true;
                        return;
                    }
                }

                var kvs = await GlobalApp.Finder.GetValuesAsync(GlobalApp.Finder.DevicesKey);
                this.FirstCommand.Execute(null);
            }
            catch (Exception ex)
            {
                XamarinExtension.TrackError(ex);
            }
        }

        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
        }

        public string DeviceName
        {
            get => _name;
            private set
            {
                Set(nameof(DeviceName), ref _name, value);
                Error = string.Empty;
            }
        }
         public string Error
        {
            get => _error;
            private set => Set(nameof(Error), ref _error, value);
        }
        public string DeviceCode
        {
            get => _deviceCode;
            private set
            {
                Set(nameof(DeviceCode), ref _deviceCode, value);
                Error = string.Empty;
            }
        }
        string _name;
        string _error;
        string _deviceCode;
        void Set<T>(string propertyName, ref T field, T value)
            {
                if ((field == null && value != null) || (field != null && !field.Equals(value)))
                {
                    field = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }

        private async void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            await XamarinExtension.TryOpenAsync(ForwarderEX.GetLink("scorpio-player-connect-device", "",
                "HowToConnectDevice"));
        }
    }
}
