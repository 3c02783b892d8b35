using System.ComponentModel;
using System.IO;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI;

public sealed partial class PhoneStorageControl : UserControl, INotifyPropertyChanged
{
    private bool isBusy;
    private double usedSize;
    private double totalSize;
    private double appSize;
    private double freeSize;

    public PhoneStorageControl()
    {
        this.InitializeComponent();

        string defaultText = string.Empty;

        if (XamarinExtension.IsM1)
        {
            defaultText = "Mac Flash Storage";
        }
        else if(XamarinExtension.IsDROID)
        {
            defaultText = "PhoneStorageText".Translate();
        }
        else
        {
            defaultText = "iPhoneStorageText".Translate();
        }

        iPhoneStorageText.Text = defaultText;
        (TotalSize, FreeSize, AppSize) = Measure(SettingsStore.DataFolder);
        UsedSize = TotalSize - FreeSize;
    }

    /// <summary>The size and free space of the folder's drive, and the bytes the folder holds.</summary>
    public static (double Total, double Free, double App) Measure(string folder)
    {
        var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder)));
        return (drive.TotalSize, drive.AvailableFreeSpace, Directory.Exists(folder) ? DirSize(new DirectoryInfo(folder)) : 0);
    }

    public static long DirSize(DirectoryInfo d)
    {
        long size = 0;
        // Add file sizes.
        FileInfo[] fis = d.GetFiles();
        foreach (FileInfo fi in fis)
        {
            size += fi.Length;
        }

        // Add subdirectory sizes.
        DirectoryInfo[] dis = d.GetDirectories();
        foreach (DirectoryInfo di in dis)
        {
            size += DirSize(di);
        }

        return size;
    }


    public bool IsBusy
    {
        get => isBusy;
        private set => this.Set("IsBusy", ref isBusy, value);
    }

    private void Set<T>(string propertyName, ref T field, T value)
    {
        if (field is null && value is not null || field is not null && !field.Equals(value))
        {
            field = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public double UsedSize
    {
        get => usedSize;
        private set => this.Set("UsedSize", ref usedSize, value);
    }

    public double TotalSize
    {
        get => totalSize;
        private set => this.Set("TotalSize", ref totalSize, value);
    }

    public double AppSize
    {
        get => appSize;
        private set => this.Set("AppSize", ref appSize, value);
    }

    public double FreeSize
    {
        get => freeSize;
        private set => this.Set("FreeSize", ref freeSize, value);
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
