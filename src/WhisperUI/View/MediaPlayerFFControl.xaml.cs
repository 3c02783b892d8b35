using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using WinRT;
using static System.SystemExtension;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.
namespace WhisperUI;

#nullable enable

public sealed partial class MediaPlayerFFControl : UserControl, INotifyPropertyChanged, IDisposable
{
    public MediaPlayerFFControlViewModel VM = IOC.Container.GetInstance<MediaPlayerFFControlViewModel>();

    public MediaPlayerFFControl()
    {
        InitializeComponent();  

        VM.GetXamlRootCallback = () => XamlRoot;

        VM.PropertyChanged += VM_PropertyChanged!;
    }
    public string? VideoPath
    {
        get => VM.VideoPath;
        set
        {
            VM.VideoPath = value;
            VM.RaisePropertyChanged(nameof(VideoPath));

        }
    }


    private void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(VM.ImagePath))
        {
            if (VM.ImagePath.IsNotEmptyItems() && File.Exists(VM.ImagePath))
            {
                byte[] textureFile = File.ReadAllBytes(VM.ImagePath);

                BitmapImage bi = new BitmapImage();

                bi.SetSource(new MemoryStream(textureFile).AsRandomAccessStream());

                imgControl.Source = bi;
            }
            else
            {
                imgControl.Source = null;
            }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;


    public void Dispose()
    {
        IOC.RunAtUI(() =>
        {
            imgControl.Source = null;
            VM.Dispose();
        });
    }

    public TimeSpan VideoPosition
    {
        get
        {
            return VM.VideoPosition.TryPeek(out var positionMs) ? TimeSpan.FromMilliseconds(positionMs) : TimeSpan.Zero;

        }
    }

    private void Slider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
    {
        VM.VideoPosition.Push(e.NewValue);
        VM.RaisePropertyChanged(nameof(VideoPosition));
    }
}


public class MediaPlayerFFControlViewModel : ViewModelBase, IDisposable
{
    public Func<XamlRoot?>? GetXamlRootCallback;

    public void Dispose()
    {
        VideoPosition.Clear();
        VideoPath = null;
        VideoDuration = 0;


        RaisePropertyChanged(nameof(VideoPath));
        RaisePropertyChanged(nameof(VideoDuration));
        RaisePropertyChanged(nameof(HasImage));
    }

    public bool HasImage => VideoPath.IsNotEmptyItems();

    public string? VideoPath { get; set; }
    public double VideoDuration { get; set; }

    public string? ImagePath { get; set; }

    public ConcurrentStack<double> VideoPosition { get; } = new();


    public XamlCommand<string>? CopyCommand;
    public SimpleCommand? DownloadCommand;

    public SimpleCommand? SaveCommand;


    public SimpleCommand? OpenCommand;

    public ICustomEvent CustomEvent { get; }
    void InitCommands()
    {



        OpenCommand = new(async c =>
        {
            using var _ = CustomEvent.StartOp($"{nameof(ChatImageBubbleControlViewModel)}_{nameof(OpenCommand)}");

            if (ImagePath.IsNotEmptyItems())
            {
                await GlobalApp.OpenFileAsync(ImagePath);
            }
        });



        DownloadCommand = new(async c =>
        {
            using var _ = CustomEvent.StartOp($"{nameof(ChatImageBubbleControlViewModel)}_{nameof(DownloadCommand)}");
        });

        SaveCommand = new(async c =>
        {
            using var _ = CustomEvent.StartOp($"{nameof(ChatImageBubbleControlViewModel)}_{nameof(SaveCommand)}");
        });
    }

    public MediaPlayerFFControlViewModel(ICustomEvent customEvent)
    {
        CustomEvent = customEvent;
        InitCommands();

        PropertyChanged += async (a, b) =>
        {
            if (b.PropertyName == nameof(VideoPath))
            {
                if (VideoPath.IsNotEmptyItems())
                {
                    var mediaInfo = await CLIToolBox.OpenMediaInfoFileAsync(VideoPath);

                    VideoDuration = mediaInfo.GetDuration().TotalMilliseconds;

                    VideoPosition.Clear();

                    VideoPosition.Push(0);


                    RaisePropertyChanged(nameof(VideoDuration));
                    RaisePropertyChanged(nameof(HasImage));

                    await UpdateVideoFrameAsync();
                }
            }
            if (b.PropertyName == nameof(VideoPosition))
            {
                await UpdateVideoFrameAsync();
            }
        };
    }


    async Task UpdateVideoFrameAsync()
    {
        if (VideoPath.IsNotEmptyItems())
        {
            var framePath = "png".GetTmpFileWithExtension();

            if (VideoPosition.TryPeek(out var positionMs))
            {
                // Extract video frame example
                var frameResult = await CLIToolBox.ExtractVideoFrameAsync(
                    VideoPath,
                    framePath,
                    TimeSpan.FromMilliseconds(positionMs)
                );
                if (frameResult is not null)
                {
                    Console.WriteLine($"Frame extracted to: {frameResult}");


                    if (ImagePath.IsNotEmptyItems() && File.Exists(ImagePath))
                    {
                        try
                        {
                            File.Delete(ImagePath);
                        }
                        catch (Exception)
                        {

                        }
                    }

                    ImagePath = frameResult;


                }
                else
                {
                    ImagePath = null;
                    Console.WriteLine("Failed to extract frame.");
                }
            }


        }

        RaisePropertyChanged(nameof(ImagePath));
    }
}
