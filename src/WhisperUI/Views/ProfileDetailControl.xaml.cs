using MoviesFinder;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.ComponentModel;
using System.Linq;
using Microsoft.UI.Xaml.Input;

namespace WhisperUI;

public sealed partial class ProfileDetailControl : UserControl, INotifyPropertyChanged
{

    private bool isBusy;
    public bool IsBusy
    {
        get => isBusy;
        private set => Set(nameof(IsBusy), ref isBusy, value);
    }


    bool Set<T>(string propertyName, ref T field, T value)
    {
        if (field == null && value != null || field != null && !field.Equals(value))
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        return false;
    }

    private ProfileItem item;

    public ProfileItem Item
    {
        get => item;
        set
        {
            Set(nameof(Item), ref item, value);
        }
    }

    private bool canDelete;
    public bool CanDelete
    {
        get => canDelete;
        private set => Set(nameof(CanDelete), ref canDelete, value);
    }

    public double CHeight { get; set; }
    public double CWidtch { get; set; }
    public ProfileDetailControl(ProfileItem item, double cwidth = 126, double cheight = 188, double maxItem = 2 )
    {
        DeleteCommand = new SimpleCommand(async a =>
        {
            var p = Item;
            if(p != null)
            {
                p.Deleted = true;
                var r = await GlobalApp.Finder.SetValueAsync($"{GlobalApp.Finder.UserProfileKey}_{p.ID}", p.ToJSONString());
                if(r && AppGlobalSettings.ProfileID == p.ID)
                {
                    var otherProfile = UserPage.Instance?.UserProfiles?.FirstOrDefault(c => !c.Deleted && !c.IsEmpty);
                    if (otherProfile != null)
                    {
                        AppGlobalSettings.ProfileID = otherProfile?.ID ?? 0;
                        AppGlobalSettings.ProfileIcon = otherProfile.Poster;
                    }
                }

            }

        });

        if (cwidth != 126)
        {
            var aspectRatio = cwidth / cheight;
            CWidtch = XamarinExtension.GetWindowWidth() * 0.9 / maxItem;
            CHeight = CWidtch / aspectRatio;
        }
        else
        {
            CWidtch = cwidth;
            CHeight = cheight;
        }
        this.item = item;
        this.InitializeComponent();
        
        titleName.TextChanged += TitleName_TextChanged;
      
    }

    private void TitleName_TextChanged(object sender, TextChangedEventArgs e)
    {
        
        this.Item.Name = this.titleName.Text;
        
    }

  
    public event PropertyChangedEventHandler PropertyChanged;
    public  static double Sec = 1;
    SimpleCommand DeleteCommand;

    private void PosterImage_Tapped(object sender, TappedRoutedEventArgs e)
    {
        UserPage.Instance.Frame.Navigate(typeof(ExploreAvatarPage), this.Item);
    }
}
