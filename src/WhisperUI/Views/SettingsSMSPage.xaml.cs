using System;
using System.Diagnostics;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace WhisperUI
{
    public sealed partial class SettingsSMSPage : Page
    {
        public SettingSMSPageViewModel VM = IOC.Container.GetInstance<SettingSMSPageViewModel>();

        public SettingsSMSPage()
        {
            this.InitializeComponent();
            VM.GetXamlRootCallback = () => XamlRoot;
        }
    }

    public class SettingSMSPageViewModel : dalnefen.Toolkit14.ViewModelBase
    {
        private readonly IHostNavigator hostNavigator;

        private readonly ISMSAppSettings appSettings;

        public Func<string> GetIMDbIDAction;

        public Func<XamlRoot> GetXamlRootCallback;

        public SettingSMSPageViewModel(IHostNavigator hostNavigator, ISMSAppSettings appSettings)
        {
            this.InitCommands();

            this.hostNavigator = hostNavigator;

            this.appSettings = appSettings;
        }

        public SimpleCommand GobackCommand
        {
            get;
            set;
        }

        public SimpleCommand FeedbackCommand
        {
            get;
            set;
        }

        public SimpleCommand PrivacyCommand
        {
            get;
            set;
        }

        public SimpleCommand HelpCommand
        {
            get;
            set;
        }

        public SimpleCommand WebSiteCommand
        {
            get;
            set;
        }

        public SimpleCommand ConnectDeviceCommand
        {
            get;
            set;
        }

        void InitCommands()
        {
            this.GobackCommand = new SimpleCommand((p) => {

                this.hostNavigator.GoBack();

            });

            this.FeedbackCommand = new SimpleCommand(async (p) => {

                var supportMail = "support@vendor.example";

                string url = $"mailto:{supportMail}?subject={Uri.EscapeDataString("Scorpio Media Server v6 - REF: " + this.appSettings.UserIDTracker)}&body={Uri.EscapeDataString("")}";

                if (AppGlobalSettings.IsSkiaMacOSApp)
                {
                    await GlobalApp.OpenFileAsync(url);
                }
                else
                {
                    ProcessStartInfo processInfo = new ProcessStartInfo(url) { UseShellExecute = true };

                    System.Diagnostics.Process.Start(processInfo);
                }

            }); ;

            this.PrivacyCommand = new SimpleCommand(async (p) => {

                string url = $"https://docs.vendor.example/documents/pp.html";

                if (AppGlobalSettings.IsSkiaMacOSApp)
                {
                    await GlobalApp.OpenFileAsync(url);
                }
                else
                {
                    var command = "/c start " + url;
                    ProcessStartInfo processInfo = new ProcessStartInfo("cmd.exe", command);
                    System.Diagnostics.Process.Start(processInfo);
                }

            }); ;

            this.HelpCommand = new SimpleCommand(async (p) => {

                string url = $"https://blog.vendor.example";

                if (AppGlobalSettings.IsSkiaMacOSApp)
                {
                    await GlobalApp.OpenFileAsync(url);
                }
                else
                {
                    var command = "/c start " + url;

                    ProcessStartInfo processInfo = new ProcessStartInfo("cmd.exe", command);

                    System.Diagnostics.Process.Start(processInfo);
                }

            }); ;

            this.WebSiteCommand = new SimpleCommand(async (p) => {

                string url = $"https://vendor.example";

                if (AppGlobalSettings.IsSkiaMacOSApp)
                {
                    await GlobalApp.OpenFileAsync(url);
                }
                else
                {
                    var command = "/c start " + url;
                    ProcessStartInfo processInfo = new ProcessStartInfo("cmd.exe", command);
                    System.Diagnostics.Process.Start(processInfo);
                }

            }); ;

            this.ConnectDeviceCommand = new SimpleCommand(async (p) => {

                await new TheContentDialog { XamlRoot = GetXamlRootCallback?.Invoke() }.ShowAsync();

            });

        }

        #region Properties

        string _dropUrl;
        public string BackdropUrl { get => _dropUrl; set { Set(ref _dropUrl, value); } }
        #endregion

        bool _AutoStart;
        public bool AutoStart { get { return bool.Parse(this.appSettings.AutoStart); } set { Set(ref _AutoStart, value); this.appSettings.AutoStart = value.ToString(); if (value) StartUpManager.AddInStartUp(); else StartUpManager.RemoveFromStartUp(); } }

        bool _SendLog;
        public bool SendLog { get { return bool.Parse(this.appSettings.SendLog); } set { Set(ref _SendLog, value); this.appSettings.SendLog = value.ToString(); } }

        public override async Task LoadAsync()
        {

        }
    }
}
