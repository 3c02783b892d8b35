using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Interop;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.Web.WebView2.Core;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Resources;
using Windows.Devices.Midi;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Diagnostics;
using Windows.Graphics;
using Windows.Media;
using Windows.Media.Devices;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Search;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI;
using Windows.UI.WindowManagement;

namespace WhisperUI
{
    public sealed partial class PinPage : Page
    {
        public PinPageViewModel VM = IOC.Container.GetInstance<PinPageViewModel>();

        public PinPage()
        {
            InitializeComponent();
        }

        /// <inheritdoc/>
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            bool isPassportAvailable = await PasswordHello.Services.MicrosoftPassportHelper.MicrosoftPassportAvailableCheckAsync();
            if (isPassportAvailable)
            {
                //If yes, let's update the status text to tell the user that he's Hello-compatible.
                PassportStatusText.Text = "PasswordHello_PassportStatusText_IsReady".Translate();
            }
            else
            {
                //If no, let's update the status text to tell the user that he's not Hello-compatible and change the background.
                PassportStatus.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 50, 170, 207));
                PassportStatusText.Text = "PasswordHello_PassportStatusText_NotReady".Translate();

                //Let's disable the passport sign-in button since it's not compatible.
                PassportSignInButton.IsEnabled = false;
            }
        }
        private async void PassportSignInButton_Click(object sender, RoutedEventArgs e)
        {
            ErrorMessage.Text = String.Empty;
            await SignInPassportAsync();
        }

       
        private void RegisterButtonTextBlock_OnPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            ErrorMessage.Text = String.Empty;
        }

        /// <summary>
        /// Handles the crednetial retrieval for a sign in.
        /// </summary>
        /// <returns>The task for asynchronous code.</returns>
        private async Task SignInPassportAsync()
        {
            if (await PasswordHello.Services.MicrosoftPassportHelper.CreatePassportKeyAsync())
            {
                Frame.Navigate(typeof(UserPage));
            }
            else
            {
                ErrorMessage.Text = "PasswordHello_InvalidCredentials".Translate();
            }
        }
    }
}
