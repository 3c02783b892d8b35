using dalnefen.ScorpioPlayer.Core;
using dalnefen.Toolkit14;
using Humanizer;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using MonoTorrent;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using WinRT.Interop;
using WinUIEx;
using static dalnefen.Toolkit14.SetttingsGroup;
using static System.Net.WebRequestMethods;
using File = System.IO.File;
using Page = Microsoft.UI.Xaml.Controls.Page;

namespace WhisperUI;

public sealed partial class ExploreByTypeControl : UserControl,IUIViewLazyer
{
    public static ExploreByTypeControl Instance;

    public IIndicator Indicator { get; set; }
    public ExploreByTypeControl()
    {
        Instance = this;

        ExploreCommand = new SimpleCommand(async (where) =>
        {
            CustomEvent.TrackEvent(CustomEventNames.OpenPage2, new()
            {
                {"Where",@where?.ToString() }
            });
            var parameter = @where?.ToString();
            if (!extensionfeatureflag.HasFeatureFlag("UseNativeGrid"))
            {
                var VM = IOC.Container.GetInstance<PlaylistPageViewModel>();
                VM.PlaylistType = parameter;
                Indicator?.Start();
                await VM.LoadAsync();
                XamarinExtension.GotoPage(this, VM);
                Indicator?.Stop();
            }
        });

        this.InitializeComponent();
        SeriesText.Text = "PlaylistPage_Series".Translate();
        MoviesText.Text = "PlaylistPage_AllMovies".Translate();
        OriginalText.Text = "PlaylistPage_Original".Translate();
    }
    public SimpleCommand ExploreCommand { get; set; }


    public async Task GotoAsync(string[] ids, string target)
    {
        {
            var group = ConstantValues.GetGroup("playlists.json", true);
            group.Key = target;
            group.DisplayName = target;
            group.Settings = ids?.ToExtractRuntimeConfig();
            if (group.Extension?.iOS?.CenterBarSettings != null)
            {
                group.Extension.iOS.CenterBarSettings = null;
            }
            Selected?.Invoke(this, new UIViewLazyerEventArgs
            {
                Group = group
            });
            this.Indicator?.Stop();
            return;
        }
    }
    ICustomEvent CustomEvent=IOC.Container.GetInstance<ICustomEvent>();

    public string Id => "";

    public UIElement CreateView => this;

    public event EventHandler<UIViewLazyerEventArgs> Selected;
}
