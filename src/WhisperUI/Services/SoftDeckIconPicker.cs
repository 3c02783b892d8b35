using System.IO;
using CliWrap;
using Microsoft.UI.Xaml.Media.Imaging;
using Newtonsoft.Json.Linq;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace WhisperUI;

public class SoftDeckIconPickerPackage
{
    public string Path { get; set; }
    public BitmapImage Image { get; set; }

}
