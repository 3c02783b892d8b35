using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage;

namespace WhisperUI;

public sealed partial class SoftDeckIconPickerControl : UserControl, INotifyPropertyChanged
{
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(SoftDeckIconPickerControl), new PropertyMetadata(null));

    public static readonly DependencyProperty SourceProperty =
        DependencyProperty.Register("Source", typeof(object), typeof(SoftDeckIconPickerControl), new PropertyMetadata(null));

    public SimpleCommand PickImageFileButtonCommand;

    public SoftDeckIconPickerControl()
    {
        this.InitializeComponent();
        PickImageFileButtonCommand = new SimpleCommand(async storageFile =>
        {
            try
            {
                var file = storageFile as StorageFile;
                if (file == null)
                {
                    var filePicker = new Windows.Storage.Pickers.FileOpenPicker();
                    filePicker.ViewMode = Windows.Storage.Pickers.PickerViewMode.Thumbnail;
                    filePicker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.PicturesLibrary;
                    filePicker.FileTypeFilter.Add("*"); GlobalApp.Initialize(filePicker);
                    file = await filePicker.PickSingleFileAsync();
                }

                if (file != null && GlobalApp.IsAvailable(file))
                {
                    var image = new Image();
                    var imageSource = new BitmapImage();
                    await imageSource.SetSourceAsync( await file.OpenReadAsync());
                    image.Source = imageSource;

                    Source = image;
                    PropertyChanged?.Invoke(new SoftDeckIconPickerPackage() { Path=file.Path, Image=imageSource }, new System.ComponentModel.PropertyChangedEventArgs("Title"));
                }
            }
            catch (Exception ex)
            {
            }
        });
        RegisterPropertyChangedCallback(TitleProperty, (a, b) =>
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Title"));
        });
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public object Source
    {
        get => GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public async Task SetupImageAsync(string path)
    {
        try {
            if (path.IsNotEmptyItems() && File.Exists(path))
            {
                var file = await StorageFile.GetFileFromPathAsync(path);
                var image = new Image();
                var imageSource = new BitmapImage();
                await imageSource.SetSourceAsync(await file.OpenReadAsync());
                image.Source = imageSource;

                Source = image;
            }
            else { Source = null; }
        }
        catch(Exception ex)
        {
            this.Source = null;
        }
      
    }
}
