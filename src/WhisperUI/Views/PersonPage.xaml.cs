using dalnefen.Toolkit14;
using dalnefen.ScorpioPlayer.Core.IMDb;
using MoviesFinder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace WhisperUI
{
    public sealed partial class PersonPage : Page, INotifyPropertyChanged, IHasMoreItems, NativeNavigable, IDismissable, HasModalParent
    {
        private PersonPageViewModel VM;
        public event PropertyChangedEventHandler PropertyChanged;
        public PersonPage(bool old)
        {
            _old = old;
            VM = IOC.Container.GetInstance<PersonPageViewModel>();
            this.InitializeComponent();
            if (extensionfeatureflag.HasFeatureFlag("OneModaliOS") && XamarinExtension.IsIOS)
            {
                root.Margin = new Thickness(0, 56, 0, 0);
            }
            this.Loaded += Page_Loaded;
            VM.PropertyChanged += VM_PropertyChanged;
        }
        /// <summary>
        /// ONLY for WinUI
        /// </summary>
        public PersonPage()
        {
            VM = IOC.Container.GetInstance<PersonPageViewModel>();
            this.InitializeComponent();
            if (extensionfeatureflag.HasFeatureFlag("OneModaliOS") && XamarinExtension.IsIOS)
            {
                root.Margin = new Thickness(0, 56, 0, 0);
            }
            this.Loaded += Page_Loaded;
            VM.PropertyChanged += VM_PropertyChanged;
        }
        async void VM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VM.IMDbId) && VM.IMDbId != null)
            {
                await VM.LoadAsync();
            }
        }
        public void LoadMore()
        {
            VM.LoadMore();
        }
        public bool _old;
        void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            RaiseOnNavigatedTo(e.Parameter);
        }

        public Action HideSelf
        {
            get; set;
        }

        public void RaiseOnNavigatedTo(object e)
        {
            if (e is string s)
            {
                VM.IMDbId = s;
            }
        }

        public global::Microsoft.UI.Xaml.Controls.UIElementCollection TheModalParent { get; set; }

    }

    public class PersonPageViewModel : ViewModelBase
    {
        readonly IAppSettings _appSettings;
        readonly IUserNotificationCenter userNotificationCenter;
        readonly INavigation navigation;
        readonly IUserManagement userManagement;
        readonly IDeviceTunnel _deviceTunnel;
        readonly ISPIMDbService sPIMDbService;

        public SimpleCommand SignInCommand;
        string _errorMessage;
        string _id;

        public PersonPageViewModel(IAppSettings appSettings,
            IUserNotificationCenter userNotificationCenter,
            ICustomEvent customEvent,
            INavigation navigation,
            IUserManagement userManagement,
            IDeviceTunnel deviceTunnel,
            ISPIMDbService sPIMDbService)
        {
            InitCommands();
            _appSettings = appSettings;
            this.userNotificationCenter = userNotificationCenter;
            CustomEvent = customEvent;
            this.navigation = navigation;
            this.userManagement = userManagement;
            this._deviceTunnel = deviceTunnel;
            this.sPIMDbService = sPIMDbService;
        }

        private void InitCommands()
        {
            SignInCommand = new SimpleCommand(async (o) =>
            {

            });
        }

        public string Error
        {
            get => _errorMessage;
            set => Set(ref _errorMessage, value);
        }
        public string IMDbId
        {
            get => _id;
            set => Set(ref _id, value);
        }

        IPeopleDetail _itemDetail;
        public IPeopleDetail ItemDetail
        {
            get => _itemDetail;
            set => Set(ref _itemDetail, value);
        }
        Microsoft.UI.Xaml.Controls.Control _itemsControl;
        public Microsoft.UI.Xaml.Controls.Control ItemsControl
        {
            get => _itemsControl;
            set => Set(ref _itemsControl, value);
        }
        public ICustomEvent CustomEvent { get; }

        public bool ForIOS { get; internal set; }

        Action loadMoreAction;

        public void LoadMore()
        {
            loadMoreAction?.Invoke();
        }
        public async Task TrySendDeviceTunnelAsync()
        {
            try
            {
                await _deviceTunnel.SendAsync(AppGlobalSettings.CurrentDevice, new DeviceCommand
                {
                    Command = nameof(PersonPage),
                    Payload = ItemDetail.ToJSONString(),
                    UserId = _appSettings.UserID,
                    ProfileID = _appSettings.ProfileID
                }.ToJSONString());
            }
            catch (Exception)
            {
            }
        }

        public string[] Items { get; set; }

        public override async Task LoadAsync()
        {
            try
            {
                using (CustomEvent.StartOp(nameof(PersonPageViewModel) + "_" + nameof(LoadAsync)))
                {
                    IsBusy = true;

                    var detail = await sPIMDbService.GetPeopleDetailAsync(IMDbId);

                    if (detail is not null)
                    {
                        if (detail.RelatedIMDbIds.IsEmptyItems())
                        {
                            detail.RelatedIMDbIds = await 
                                IMDbService.TryScorpioSearchMultipleIdAsync(detail.Name)
                                ;
                        }
                        ItemDetail = detail;

                        CustomEvent.TrackEvent(CustomEventNames.PersonPage_LoadAsync, new Dictionary<string, string>()
                        {
                            ["PersonId"] = ItemDetail.ID.ToString(),
                            ["PersonIMDbID"] = ItemDetail?.IMDbId,
                            ["PersonTMDbId"] = ItemDetail?.ID.ToString() ?? 0.ToString(),
                            ["PersonName"] = ItemDetail.Name,
                        });


                        if (AppGlobalSettings.CastToDevice && !string.IsNullOrEmpty(AppGlobalSettings.CurrentDevice))
                        {
                            await TrySendDeviceTunnelAsync();
                        }

                        if (ForIOS)
                        {
                            Items = detail.RelatedIMDbIds;
                        }
                        else
                        {
                            var ic = new WrapHListControl(3, 12, 12);
                            
                            ic.HeaderText = detail.Name;
                            var loaded = detail.RelatedIMDbIds?.Select(c => new IMDbItem
                            {
                                IMDbId = c
                            });
                            ic.Items.AddRange(loaded);
                            ic.InitLoadMore();

                            loadMoreAction = () =>
                            {
                                ic.LoadMore();
                            };

                            ItemsControl = ic;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }


    }
}
