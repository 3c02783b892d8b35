using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using System;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Threading.Tasks;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.Storage.Pickers;
using Windows.Storage;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml.Media;
using ParallaxGalleryControl;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace WhisperUI
{
    public sealed partial class SettingsPage : Page, IReloadData
    {
        private SettingsUINavigationController nv = null;

        private IUserNotificationCenter _notificationCenter = IOC.Container.GetInstance<IUserNotificationCenter>();

        public SettingsPage()
        {
            this.InitializeComponent();
            this.Loaded += this.SettingsPage_Loaded;
        }

        public async Task EditModeAsync()
        {

        }

        public async Task ReloadDataAsync()
        {
            if (nv != null)
            {
                var groups = await ApplicationShared.GetUserPageGroupAsync();
                this.nv.UpdateGroupData(groups);
                await this.nv.ReloadDataAsync();
            }
        }

        public void UpdateGroupData(SetttingsGroup group)
        {

        }

        private async void SettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            var groups = await ApplicationShared.GetUserPageGroupAsync();
            if (nv == null) root.Children.Add(nv = new SettingsUINavigationController(groups));
            this.nv.UpdateGroupData(groups);
            await this.nv.ReloadDataAsync();
        }

        private async void HandleImportCommandClick(object sender, EventArgs e)
        {
            var groups = await ApplicationShared.GetUserPageGroupAsync();
            this.nv.UpdateGroupData(groups);
            await this.nv.ReloadDataAsync();
        }

        private async void SMSMarketCommand_Click(object sender, EventArgs e)
        {
            var groups = await ApplicationShared.GetUserPageGroupAsync();
            this.nv.UpdateGroupData(groups);
            await this.nv.ReloadDataAsync();
        }
    }
}
