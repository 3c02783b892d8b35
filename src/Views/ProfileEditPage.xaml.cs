/*
 * Edits one profile handed over by navigation, showing it in a detail control and saving it as
 * JSON through the finder's key-value store. RaiseOnNavigatedTo stores the ProfileItem that
 * SaveCommand later writes, so saving does nothing until a profile has arrived. A profile with ID
 * -1 is given a free ID before its first save. An existing one is overwritten under its own key,
 * and the page then navigates back. GoBackCommand fades the page out and goes back once the
 * storyboard completes.
 */
using MoviesFinder;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Linq;

namespace WhisperUI;

public sealed partial class ProfileEditPage : Page, System.ComponentModel.INotifyPropertyChanged, NativeNavigable, IDismissable
{


    private SimpleCommand GoBackCommand;

    private SimpleCommand SaveCommand;

    public Action? HideSelf { get; set; }

    public ProfileEditPage()
    {

        // The delegate reads GoBackCommand only when it runs, so assigning GoBackCommand after
        // this one is fine.
        this.SaveCommand = new SimpleCommand(async delegate (object? parameter)
        {
            try
            {
                if (_profileItem != null)
                {
                    // An ID of -1 marks a profile that has not been stored yet.
                    if (_profileItem.ID == -1)
                    {
                        var keys = await GlobalApp.Finder.GetValuesAsync(GlobalApp.Finder.UserProfileKey);
                        if (keys.IsNotEmptyItems())
                        {
                            // Each stored value is parsed back into a ProfileItem to collect the
                            // used IDs. The loop then picks the smallest ID from 1 up that is not
                            // taken. For example, stored {0,1,2} gives 3 and stored {2,3} gives 1.
                            var itemsIds = keys.Select(c => c.Value.FromJSONObject<ProfileItem>()).Select(c => c.ID).ToArray();
                            _profileItem.ID = 0;
                            do
                            {
                                _profileItem.ID++;
                            }
                            while (itemsIds.Contains(_profileItem.ID));
                        }
                        else
                        {
                            // With no stored profiles the first one gets ID 0.
                            _profileItem.ID = 0;
                        }
                        // The key is UserProfileKey, an underscore and the ID, and the global
                        // settings change only if the store reports success.
                        if (await GlobalApp.Finder.SetValueAsync($"{GlobalApp.Finder.UserProfileKey}_{_profileItem.ID}", _profileItem.ToJSONString()))
                        {
                            AppGlobalSettings.ProfileID = _profileItem.ID;
                            AppGlobalSettings.ProfileIcon = _profileItem.Poster;
                        }
                    }
                    else
                    {
                        if (await GlobalApp.Finder.SetValueAsync($"{GlobalApp.Finder.UserProfileKey}_{_profileItem.ID}", _profileItem.ToJSONString()))
                        {
                            AppGlobalSettings.ProfileID = _profileItem.ID;
                            AppGlobalSettings.ProfileIcon = _profileItem.Poster;
                            // This fades this page back and also steps the user page's frame back.
                            this.GoBackCommand.Execute(null);
                            UserPage.Instance.Frame.GoBack();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed save leaves the page and settings unchanged.
                XamarinExtension.WriteMessage(ex.Message);
                XamarinExtension.WriteMessage(ex.StackTrace);
            }
        });
        this.GoBackCommand = new SimpleCommand(delegate (object? parameter)
        {
            try
            {
                // Without a back entry the command does nothing, not even the fade.
                if (base.Frame.CanGoBack)
                {
                    // Removing before adding keeps a single handler when the command runs more
                    // than once.
                    this.fadeoutsb.Completed -= this.FadeoutCompleted;
                    this.fadeoutsb.Completed += this.FadeoutCompleted;
                    this.fadeoutsb.Begin();
                }
            }
            catch (Exception ex)
            {
                XamarinExtension.WriteMessage(ex.Message);
                XamarinExtension.WriteMessage(ex.StackTrace);
            }
        });
        InitializeComponent();
    }

    private void FadeoutCompleted(object sender, object e)
    {
        // Detaching here stops a later Begin from triggering a second GoBack.
        this.fadeoutsb.Completed -= this.FadeoutCompleted;
        base.Frame.GoBack(new EntranceNavigationTransitionInfo());
    }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    private bool isBusy;
    public bool IsBusy
    {
        get
        {
            return this.isBusy;
        }
        private set
        {
            this.Set<bool>("IsBusy", ref this.isBusy, value);
        }
    }

    private string _currentTitle;
    public string CurrentTitle
    {
        get
        {
            return this._currentTitle;
        }
        private set
        {
            this.Set("CurrentTitle", ref this._currentTitle, value);
        }
    }

    private string _pageTitle;
    public string PageTitle
    {
        get
        {
            return this._pageTitle;
        }
        private set
        {
            this.Set("PageTitle", ref this._pageTitle, value);
        }
    }

    /// <summary>
    /// PropertyChanged fires only on a real change. Null to null raises nothing, while a value to
    /// null raises it because Equals(null) is false.
    /// </summary>
    private void Set<T>(string propertyName, ref T field, T value)
    {
        if ((field == null && value != null) || (field != null && !field.Equals(value)))
        {
            field = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        this.RaiseOnNavigatedTo(e.Parameter);
    }
    ProfileItem? _profileItem;
    public void RaiseOnNavigatedTo(object e)
    {
        // Other parameters leave the current profile in place, and each ProfileItem call adds one
        // more detail control.
        if (e is ProfileItem item)
        {
            _profileItem = item;
            this.rootContent.Children.Add(new ProfileDetailControl(item, 126, 188, 2));
        }
    }
}
