using System.ComponentModel;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI;

public sealed partial class IWMainPage : Page, INotifyPropertyChanged
{
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string value)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(value));

    }
    bool isDownloading;
    public bool IsDownloading
    {
        get { return isDownloading; }
        set
        {
            isDownloading = value;
            OnPropertyChanged(nameof(IsDownloading));
        }
    }

    SimpleCommand _settingsCommand;
    public SimpleCommand SettingsCommand
    {
        get { return _settingsCommand; }
        set
        {
            _settingsCommand = value;
            OnPropertyChanged(nameof(SettingsCommand));
        }
    }

    #region 设置地址


    string _Email;
    public string Email
    {
        get { return _Email; }
        set
        {
            _Email = value;
            OnPropertyChanged(nameof(Email));
        }
    }

    #endregion
}
