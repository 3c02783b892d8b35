using System;
using System.ComponentModel;
using System.Linq;
using dalnefen.ScorpioPlayer.Core;
using dalnefen.ScorpioPlayer.Core.NewPlayback;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using MoviesFinder;


namespace WhisperUI
{
    /// <summary>
    /// 播放列表推荐展示控件
    /// </summary>
    public sealed partial class SpotlightControl : UserControl, INotifyPropertyChanged, ISupportSkeletonMode, IPlaylistSpotlightUpdater
    {
        bool isBusy = false;
        /// <summary>
        /// 获取是否正在进行操作
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            private set { Set(nameof(IsBusy), ref isBusy, value); }
        }

        private void Set<T>(string propertyName, ref T field, T value)
        {
            if (field == null && value != null || field != null && !field.Equals(value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        dalnefen.Toolkit14.PlaylistSpotlight _backitem;
        public dalnefen.Toolkit14.PlaylistSpotlight Spotlight
        {
            get
            {
                return _backitem;
            }

            set
            {
                Set(nameof(Spotlight), ref _backitem, value);
            }
        }

        dalnefen.Toolkit14.PlaylistSpotlight[] _allSpotlights;
        public dalnefen.Toolkit14.PlaylistSpotlight[] AllSpotlights
        {
            get
            {
                return _allSpotlights;
            }

            set
            {
                Set(nameof(AllSpotlights), ref _allSpotlights, value);
            }
        }

        bool _showSeeAll;
        public bool ShowSeeAll
        {
            get
            {
                return _showSeeAll;
            }

            set
            {
                Set(nameof(ShowSeeAll), ref _showSeeAll, value);
            }
        }

        SimpleCommand SeeAllCommand;

        ICustomEvent CustomEvent = IOC.Container.GetInstance<ICustomEvent>();
        IIMDbItem[] _items;
        public IIMDbItem[] Items
        {
            get
            {
                return Spotlight?.Items?.Split(',').Select(c => new IMDbItem { IMDbId = c }).ToArray();
            }
            set
            {
                _items = value;
            }
        }

        public string Source { get; set; }

        bool _IsSkeletonMode;

        public bool IsSkeletonMode
        {
            get
            {
                return _IsSkeletonMode;
            }

            set
            {
                Set(nameof(IsSkeletonMode), ref _IsSkeletonMode, value);
            }
        }



        public int CircleSize { get; set; }

        public SpotlightControl()
        {
            CircleSize = 60;
            if (XamarinExtension.IsDROIDTV) {
                CircleSize = 80;
            }
            SeeAllCommand = new SimpleCommand(_ => {

                try {
                    if (!RateLimitor.CanEnter("SpotlightControl", TimeSpan.FromSeconds(1)) ) {
                        return;
                    }
                    var newSpotlight = AllSpotlights.Select(c => new IdValue { Id = c.Title, Value = c.Items}).ToArray();
                    var item = new IdValue { Id = Spotlight.Title, Value = Spotlight.Items };
                    _ = new Tuple<IdValue[], IdValue>(newSpotlight, item);
                    var vm = IOC.Container.GetInstance<PlaylistPageViewModel>();
                    vm.PlaylistType = "SourceGroup";
                    vm.CurrentPlaylist = new IDGroup { Key = item.Id, Value = item.Value };
                    vm.Playlists = newSpotlight.Select(c => new IDGroup { Key = c.Id, Value = c.Value })?.ToArray();
                    XamarinExtension.GotoPage(this, vm);
                }
                catch (Exception ex) {
                    XamarinExtension.WriteMessage(ex.Message);
                    XamarinExtension.WriteMessage(ex.StackTrace);
                }
            });

            this.InitializeComponent();
        }

        private void PosterImage_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (XamarinExtension.IsDROID || XamarinExtension.IsUWP || XamarinExtension.IsiPad)
            {
                if (SourceImageBorder is Border border)
                {
                    var transform = new CompositeTransform();
                    try
                    {
                        Storyboard.SetTarget(shakeSBX, transform);
                        Storyboard.SetTarget(shakeSBY, transform);
                        border.RenderTransform = transform;
                    }
                    catch (Exception)
                    {
                    }
                    shakeSB.Completed += ShakeSB_Completed;
                    this.shakeSB.Begin();
                }
            }
            else {
                SeeAllCommand?.Execute(null);
            }
            ViewClicked?.Invoke(AllSpotlights, new TypedEventArgs<object>() { Value = Spotlight });
        }

        private void ShakeSB_Completed(object sender, object e)
        {
            shakeSB.Completed -= ShakeSB_Completed;
            SeeAllCommand?.Execute(null);
        }

        public void UpdatePlaylistSpotlight(PlaylistSpotlight item, PlaylistSpotlight[] parent) {
            AllSpotlights = parent;
            Spotlight = item;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<TypedEventArgs<object>> ViewClicked;
    }
}
