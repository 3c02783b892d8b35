using System;

namespace WhisperUI
{
    public sealed partial class FlipPictureControl : Microsoft.UI.Xaml.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, dalnefen.Toolkit14.ISupportSkeletonMode, dalnefen.Toolkit14.IIMDbUpdater, Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        public bool IsSkeletonMode { get => _IsSkeletonMode; set => Set(nameof(IsSkeletonMode), ref _IsSkeletonMode, value); }
        private bool _IsSkeletonMode;
        public bool IsBusy { get => isBusy; private set => Set(nameof(IsBusy), ref isBusy, value); }
        private bool isBusy;
        private MoviesFinder.IIMDbItem _item;
        /// <summary>
        /// 设置，属性已改变，触发事件，控制动态
        /// </summary>
        private void Set<T>(string propertyName, ref T field, T value)
        {
            if (((field == null) && (value != null)) || ((field != null) && (!field.Equals(value))))
            {
                field = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public MoviesFinder.IIMDbItem Item
        {
            get => _item;
            set
            {
                Set(nameof(Item), ref _item, value);
                var x = Item?.IMDbId;
                if (x != null) _source.RequestItem(x);
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ShowTitle)));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(TheTitle)));
            }
        }
        /// <summary>
        /// 图标水平对齐方式
        /// </summary>
        public Microsoft.UI.Xaml.HorizontalAlignment IconHorizontalAlignment
        {
            get { return _IconHorizontalAlignment; }
            set { Set(nameof(IconHorizontalAlignment), ref _IconHorizontalAlignment, value); }
        }
        private Microsoft.UI.Xaml.HorizontalAlignment _IconHorizontalAlignment;
        /// <summary>
        /// 图标垂直对齐方式
        /// </summary>
        public Microsoft.UI.Xaml.VerticalAlignment IconVerticalAlignment
        {
            get { return _IconVerticalAlignment; }
            set { Set(nameof(IconVerticalAlignment), ref _IconVerticalAlignment, value); }
        }
        private Microsoft.UI.Xaml.VerticalAlignment _IconVerticalAlignment = Microsoft.UI.Xaml.VerticalAlignment.Bottom;
        /// <summary>
        /// 图标透明度
        /// </summary>
        public double IconOpacity
        {
            get { return _IconOpacity; }
            set { Set(nameof(IconOpacity), ref _IconOpacity, value); }
        }
        private double _IconOpacity = 0.9;
        /// <summary>
        /// 图标大小
        /// </summary>
        public double IconSize
        {
            get { return _IconSize; }
            set { Set(nameof(IconSize), ref _IconSize, value); }
        }
        private double _IconSize = 32;
        private string _poster;
        private double _cHeight;
        private double _cWidtch;
        public string TheTitle { get; set; }
        private dalnefen.Toolkit14.ICustomEvent CustomEvent = IOC.Container.GetInstance<dalnefen.Toolkit14.ICustomEvent>();
        private dalnefen.Toolkit14.IIMDbIItemStore<dalnefen.Toolkit14.IMovieBasic> _source = IOC.Container.GetInstance<dalnefen.Toolkit14.IIMDbIItemStore<dalnefen.Toolkit14.IMovieBasic>>();
        public FlipPictureControl()
        {
            InitializeComponent();
            _source.ItemUpdated += Service_ItemUpdated;
            this.Loaded += FlipPictureControl_Loaded;
        }
        private async void FlipPictureControl_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            if (Item?.IMDbId != null)
            {
                var x = await _source.RequestItemAsync(Item.IMDbId);
                LoadContext(new dalnefen.ScorpioPlayer.Core.NewPlayback.TypedEventArgs<dalnefen.Toolkit14.IMovieBasic>()
                {
                    Value = x,
                }); ;
            }
        }

        public dalnefen.Toolkit14.IMovieBasic Basic { get; set; }
        private void LoadContext(dalnefen.ScorpioPlayer.Core.NewPlayback.TypedEventArgs<dalnefen.Toolkit14.IMovieBasic> e)
        {
            var mb = e?.Value;
            if (mb != null)
            {
                if (mb.IMDbId == Item?.IMDbId)
                {
                    Basic = mb;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Basic)));
                    if (_poster.IsEmptyItems())
                    {
                        var pictureUrl = mb?.PictureUrl;
                        if ((pictureUrl != null) && System.Uri.TryCreate(pictureUrl, UriKind.RelativeOrAbsolute, out Uri link))
                        {
                            _poster = link.ToString();
                            TheTitle = mb.TagLine;
                            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(TheTitle)));
                            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Poster)));
                        }
                    }
                }
            }
        }
        public string Poster => _poster ?? string.Empty;
        private void Service_ItemUpdated(object sender, dalnefen.ScorpioPlayer.Core.NewPlayback.TypedEventArgs<dalnefen.Toolkit14.IMovieBasic> e)
        {
            try
            {
                var mb = e?.Value;
                if (mb != null)
                {
                    if (mb.IMDbId == Item?.IMDbId)
                    {
                        var pictureUrl = mb?.PictureUrl;
                        if ((pictureUrl != null) && System.Uri.TryCreate(pictureUrl, UriKind.RelativeOrAbsolute, out Uri link))
                        {
                            IOC.RunAtUI(() =>
                            {
                                _poster = link.ToString();
                                TheTitle = mb.TagLine;
                                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(TheTitle)));
                                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Poster)));
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        public double CHeight
        {
            get { return _cHeight; }
            set { Set(nameof(CHeight), ref _cHeight, value); }
        }
        public double CWidtch
        {
            get { return _cWidtch; }
            set { Set(nameof(CWidtch), ref _cWidtch, value); }
        }

        public bool ShowTitle=>TheTitle.IsNotEmptyItems();

        public FlipPictureControl(MoviesFinder.IIMDbItem item, double cwidth = 384, double cheight = 216) : this()
        {
            CWidtch = cwidth;
            CHeight = cheight;
            _item = item;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void PosterImage_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            if (XamarinExtension.IsDROID || XamarinExtension.IsUWP || XamarinExtension.IsiPad)
            {
                if (SourceImageBorder != null)
                {
                    var tt = new Microsoft.UI.Xaml.Media.CompositeTransform();
                    try
                    {
                        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(shakeSBX, tt);
                        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(shakeSBY, tt);
                        SourceImageBorder.RenderTransform = tt;
                    }
                    catch (Exception)
                    {
                    }
                    shakeSB.Completed += ShakeSB_Completed;
                    shakeSB.Begin();
                    return;
                }
            }
            else
            {
                XamarinExtension.IIMDbItemTappedStatic(Item.IMDbId, this, null, null, null,false,true);
            }
        }

        private void ShakeSB_Completed(object sender, object e)
        {
            shakeSB.Completed -= ShakeSB_Completed;
            if (Item == null) return;
            XamarinExtension.IIMDbItemTappedStatic(Item.IMDbId, this, null, null, null, false, true);
        }

        public void UpdateIMDbID(string imdbId)
        {
            this.Item = new MoviesFinder.IMDbItem() { IMDbId = imdbId };
        }

        public void UpdateIContinue(dalnefen.Toolkit14.IIMDbProgress item)
        {
        }

        public void UpdateSize(int width, int height)
        {
            if (XamarinExtension.IsDROIDTV)
            {
                CWidtch = 384;
                CHeight = 198;
                this.Width = CWidtch * 1.2;
                this.Height = CHeight * 1.2;
            }
        }
    }
}
