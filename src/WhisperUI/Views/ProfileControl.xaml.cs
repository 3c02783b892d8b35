using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using MoviesFinder;
using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Windows.ApplicationModel.Contacts;
using Windows.Foundation;
using Windows.Gaming.Preview.GamesEnumeration;
using Windows.Graphics.Imaging;
using Windows.Media.Audio;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.FileProperties;
using WinRT;


// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace WhisperUI
{
    public sealed partial class ProfileControl : UserControl, INotifyPropertyChanged
    {

        public static double Sec = 1;
        bool isBusy;
        public bool IsBusy
        {
            get => this.isBusy;
            private set => this.Set(nameof(IsBusy), ref this.isBusy, value);
        }        
        private void Set<T>(string propertyName, ref T field, T value)
        {
            if ((field == null && value != null) || (field != null && !field.Equals(value)))
            {
                field = value;

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        ProfileItem item;
        public ProfileItem Item
        {
            get => this.item;
            set => this.Set(nameof(Item), ref this.item, value);
        }

        public double CHeight { get; set; }
        public double CWidtch { get; set; }

        public bool SuppressClick { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public ProfileControl(ProfileItem item, double cwidth = 90, double cheight = 90, double maxItem = 2)
        {
            this.CWidtch = cwidth;
            this.CHeight = cheight;
            this.item = item;
             
            this.InitializeComponent();

            ConstantValues.UserProfileChanged += ConstantValues_UserProfileChanged;
        }

        private void ConstantValues_UserProfileChanged(object sender, EventArgs e)
        {
            if (!Item.IsEmpty)
            {
                Item.IsEnabled = Item.ID == AppGlobalSettings.ProfileID;
                Item.Raise();
            }
        }

        private void PosterImage_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (SuppressClick)
            {
                return;
            }
            XamarinExtension.WriteMessage($"Profile Tapped - {Item?.ID}");
            if (Item.IsEmpty)
            {
                UserPage.Instance.Frame.Navigate(typeof(ExploreAvatarPage));
                return;
            }
            if (Item != null && Item.ID > -1 && Item.Poster.IsNotEmptyItems())
            {
                AppGlobalSettings.ProfileID = Item.ID;
                AppGlobalSettings.ProfileIcon = Item.Poster;
                Item.IsEnabled = true;
                Item.Raise();

                ConstantValues.RaiseUserProfileChanged();
            }
        }
    }
}
