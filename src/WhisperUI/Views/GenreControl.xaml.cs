#pragma warning disable 1591

using System;
using System.Linq;

namespace WhisperUI
{
    /// <summary>
    /// GenreControl.
    /// </summary>
    [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.IUIElementOverrides")]
    public sealed partial class GenreControl : global::Microsoft.UI.Xaml.Controls.UserControl, global::System.ComponentModel.INotifyPropertyChanged, global::dalnefen.Toolkit14.ISupportSkeletonMode, global::dalnefen.Toolkit14.IPlaylistSpotlightUpdater
    {
        private bool _IsSkeletonMode;

        public bool IsSkeletonMode { get => _IsSkeletonMode; set => Set(nameof(IsSkeletonMode), ref _IsSkeletonMode, value); }

        private bool isBusy = false;

        public bool IsBusy
        {
            get => isBusy;
            private set
            {

                Set(nameof(IsBusy), ref isBusy, value);
            }
        }

        private void Set<T>(string propertyName, ref T field, T value)
        {
            if (field == null && value != null || field != null && !field.Equals(value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event global::System.EventHandler<dalnefen.ScorpioPlayer.Core.NewPlayback.TypedEventArgs<object>> ViewClicked;

        private dalnefen.Toolkit14.IdValue _spotlight;

        public dalnefen.Toolkit14.IdValue Spotlight
        {
            get => _spotlight;
            set
            {
                Set(nameof(Spotlight), ref _spotlight, value);
            }
        }
        private dalnefen.Toolkit14.IdValue[] _AllGenres;

        public dalnefen.Toolkit14.IdValue[] AllGenres { get => _AllGenres; set => Set(nameof(AllGenres), ref _AllGenres, value); }
        private bool _showSeeAll;

        public bool ShowSeeAll { get => _showSeeAll; set => Set(nameof(ShowSeeAll), ref _showSeeAll, value); }
        MoviesFinder.IIMDbItem[] _items;
        public MoviesFinder.IIMDbItem[] Items
        {
            get
            {
                return this.Spotlight?.Value?.Split(',')?.Select(c => new MoviesFinder.IMDbItem() { IMDbId = c })
          .ToArray();
            }
            set
            {
                _items = value;
            }
        }

        public string Source { get; set; }
        private bool _IsExplore;

        public bool IsExplore { get => _IsExplore; set => Set(nameof(IsExplore), ref _IsExplore, value); }
        public int CircleSize { get; set; }
        readonly dalnefen.Toolkit14.ICustomEvent CustomEvent = IOC.Container.GetInstance<dalnefen.Toolkit14.ICustomEvent>();
        /// <summary>
        /// Initializes a new instance of the <see cref="GenreControl"/> class.
        /// </summary>
        public GenreControl()
        {
            CircleSize = 12;
            if (XamarinExtension.IsDROIDTV)
            {
                CircleSize = 18;
            }
            SeeAllCommand = new SimpleCommand(async (_) =>
            {
                try
                {
                    if (this.ViewClicked is not null)
                    {
                        this.ViewClicked?.Invoke(AllSpotlights, new dalnefen.ScorpioPlayer.Core.NewPlayback.TypedEventArgs<object>() { Value = ItemSpotlight });
                        return;
                    }
                    if (IsExplore)
                    {
                        var VM = IOC.Container.GetInstance<PlaylistPageViewModel>();
                        VM.PlaylistType = "Movies";
                        await VM.LoadAsync();
                        XamarinExtension.GotoPage(this, VM);
                    }
                    else
                    {
                        var VM = IOC.Container.GetInstance<PlaylistPageViewModel>();
                        VM.PlaylistType = "SourceGroup";
                        VM.CurrentPlaylist = new dalnefen.Toolkit14.IDGroup() { Key = Spotlight.Id, Value = Spotlight.Value };
                        VM.Playlists = AllGenres.Select(c => new dalnefen.Toolkit14.IDGroup()
                        {
                            Key = c.Id,
                            Value = c.Value
                        })?.ToArray();
                        XamarinExtension.GotoPage(this, VM);
                    }
                }
                catch (Exception ex)
                {
                    XamarinExtension.WriteMessage(ex.Message);
                    XamarinExtension.WriteMessage(ex.StackTrace);
                }
            });
            this.InitializeComponent();
        }

        private void PosterImage_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {

            if (XamarinExtension.IsDROID || XamarinExtension.IsUWP || XamarinExtension.IsiPad)
            {
                if (SourceImageBorder is { } target)
                {
                    var transform = new Microsoft.UI.Xaml.Media.CompositeTransform();

                    try
                    {
                        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(shakeSBX, transform);
                        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(shakeSBY, transform);
                        target.RenderTransform = transform;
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
                SeeAllCommand?.Execute(null);
            }
        }

        void ShakeSB_Completed(object sender, object e)
        {
            shakeSB.Completed -= ShakeSB_Completed;
            SeeAllCommand?.Execute(null);
        }

        SimpleCommand SeeAllCommand;

        /// <summary> 
        /// Update the Spotlight item from VM.
        /// </summary>
        /// <param name="item"></param>
        public void UpdatePlaylistSpotlight(dalnefen.Toolkit14.PlaylistSpotlight item, dalnefen.Toolkit14.PlaylistSpotlight[] parent)
        {
            IsExplore = item.Items.IsEmptyItems();
            Spotlight = new dalnefen.Toolkit14.IdValue { Id = item.Title, Value = item.Items };
            AllGenres = parent.Select(c => new dalnefen.Toolkit14.IdValue() { Id = c.Title, Value = c.Items }).ToArray();
            this.AllSpotlights = parent;
            this.ItemSpotlight = item;
        }
        public dalnefen.Toolkit14.PlaylistSpotlight[] AllSpotlights { get; set; }
        public dalnefen.Toolkit14.PlaylistSpotlight ItemSpotlight { get; set; }
    }
}
