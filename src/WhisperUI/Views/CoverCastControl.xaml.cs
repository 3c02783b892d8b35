using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using MoviesFinder;
using dalnefen.Toolkit14;
using dalnefen.ScorpioPlayer.Core.IMDb;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.UI.Popups;
using Application = Microsoft.UI.Xaml.Application;

namespace WhisperUI;

public sealed partial class CoverCastControl : UserControl, INotifyPropertyChanged
{
    bool isBusy;

    public bool IsBusy
    {
        get => isBusy;
        private set => Set(nameof(IsBusy), ref isBusy, value);
    }

    public IIndicator Indicator { get; set; }


    private void Set<T>(string propertyName, ref T field, T value)
    {
        if ((field == null && value != null) || (field != null && !field.Equals(value)))
        {
            field = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    private ICastItem _item;

    public ICastItem Item
    {
        get => _item;
        set => Set(nameof(Item), ref _item, value);
    }

    private ICustomEvent CustomEvent = IOC.Container.GetInstance<ICustomEvent>();

    public CoverCastControl(ICastItem item, double cwidth = 126d, double cheight = 161d, double maxItem = 2d)
    {
        Item = item;
        InitializeComponent();
    }

    public bool SuppressSelection { get; set; }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    public event EventHandler<UIViewLazyerEventArgs> Selected;

    public UIElementCollection TheParent => RootPage.Instance.TheParent;

    public string Id => Item?.IdOrName;

    public UIElement CreateView => this;

    public static double Sec = 1.0;
    private async void PosterImage_Tapped(object sender, TappedRoutedEventArgs e)
    {
        if (XamarinExtension.IsDROID || XamarinExtension.IsUWP || XamarinExtension.IsiPad)
        {
            UIElement? source = SourceImageBorder;
            if (source != null)
            {
                CompositeTransform transform = new CompositeTransform();
                try
                {
                    Storyboard.SetTarget(shakeSBX, transform);
                    Storyboard.SetTarget(shakeSBY, transform);
                    source.RenderTransform = transform;
                }
                catch (Exception)
                {
                }

                shakeSB.Completed += ShakeSB_Completed;
                shakeSB.Begin();
            }
        }
        else
        {
            await GotoItemAsync();
        }
    }

    private async void ShakeSB_Completed(object? sender, object e)
    {
        shakeSB.Completed -= ShakeSB_Completed;
        await GotoItemAsync();
    }
    private async Task GotoItemAsync()
    {
        if (RateLimitor.CanEnter(nameof(CoverCastControl), TimeSpan.FromSeconds(1)))
        {
            var control = this;
            if (control.Item is ICastItem item)
            {
                if (SuppressSelection)
                {
                    Selected?.Invoke(item, new UIViewLazyerEventArgs());
                    return;
                }
                if (control.Item.IdOrName.StartsWith("nm") || int.TryParse(control.Item.IdOrName, out int _))
                {
                    ConstantValues.CurrentCast = (control.Item.IdOrName, control.Item.Name);
                    if (Debugger.IsAttached || extensionfeatureflag.HasFeatureFlag("UsePlaylistForPerson"))
                    {
                        var viewModel = IOC.Container.GetInstance<PersonPageViewModel>()!;
                        viewModel.IMDbId = control.Item.IdOrName;
                        viewModel.ForIOS = true;
                        await viewModel.LoadAsync();

                        if (viewModel.Items.IsNotEmptyItems())
                        {
                            var playlist = IOC.Container.GetInstance<PlaylistPageViewModel>()!;
                            playlist.PlaylistType = "Source";
                            playlist.CurrentPlaylist = new IDGroup()
                            {
                                Key = control.Item.Name,
                                Value = string.Join(",", viewModel.Items)
                            };
                            _ = XamarinExtension.GotoPage(control, playlist, null, null);
                        }
                    }
                    else
                    {
                        _ = XamarinExtension.IIMDbItemTappedStatic(null, control, null, typeof(PersonPage), control.Item.IdOrName, true, true);
                    }
                }
                else
                {
                    try
                    {
                        try
                        {
                            string query = control.Item.IdOrName;
                            CustomEvent.TrackEvent(CustomEventNames.CoverCastControl_Tapped, new Dictionary<string, string>() { ["Query"] = query });
                            var results = await IMDbService.TryScorpioSearchMultipleIdAsync(query);
                            if (results.IsEmptyItems())
                            {
                                await new MessageDialog($"No Results").ForWindow().ShowAsync();
                            }
                            else
                            {
                                CustomEvent.TrackEvent(CustomEventNames.CoverCastControl_Tapped_Ex, new Dictionary<string, string>() { ["Query"] = query,
                                    ["ItemsCount"] = results.Length.ToString()
                                });

                                var playlist = IOC.Container.GetInstance<PlaylistPageViewModel>()!;
                                playlist.PlaylistType = "Source";
                                playlist.CurrentPlaylist = new IDGroup()
                                {
                                    Key = query,
                                    Value = string.Join(",", results)
                                };
                                _ = XamarinExtension.GotoPage(control, playlist, null, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            await new MessageDialog(ex.Message).ForWindow().ShowAsync();
                        }
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
            }
        }
    }
}
