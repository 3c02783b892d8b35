using System;
using System.ComponentModel;
using dalnefen.ScorpioPlayer.Core.Email;
using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;

namespace WhisperUI
{
    public sealed partial class CoverPicControl : UserControl, INotifyPropertyChanged
    {
        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            private set { Set(nameof(IsBusy), ref isBusy, value); }
        }
        void Set<T>(string propertyName, ref T field, T value)
        {
            if (field == null && value != null || field != null && !field.Equals(value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        MoviesFinder.IContinueItem _item;
        public MoviesFinder.IContinueItem Item
        {
            get
            {
                return _item;
            }
            set
            {
                this.Set(nameof(this.Item), ref _item, value);
            }
        }
        public string TheTitle { get; set; }
        ICustomEvent CustomEvent = IOC.Container.GetInstance<ICustomEvent>();
        IIMDbIItemStore<IMovieBasic> _source = IOC.Container.GetInstance<IIMDbIItemStore<IMovieBasic>>();
        private IMovieBasic Basic;
        public CoverPicControl()
        {
            InitializeComponent();
            if (XamarinExtension.IsiPad)
            {
                var MuL = 1.5;
                if (XamarinExtension.IsM1)
                {
                    MuL = 2;
                }
                if (SourceImageBorder.Width != double.NaN)
                {
                    SourceImageBorder.Width = MuL * SourceImageBorder.Width;
                }
                if (SourceImageBorder.Height != double.NaN)
                {
                    SourceImageBorder.Height = MuL * SourceImageBorder.Height;
                }
            }
        }
        private void Service_ItemUpdated(object sender, dalnefen.ScorpioPlayer.Core.NewPlayback.TypedEventArgs<IMovieBasic> e)
        {
            if (e?.Value is IMovieBasic mb)
            {
                if (mb.IMDbId == Item?.IMDbId)
                {
                    Basic = mb;
                    if (mb?.PictureUrl is string poster && Uri.TryCreate(poster, UriKind.RelativeOrAbsolute, out var postUri))
                    {
                        IOC.RunAtUI(() =>
                        {
                            _poster = postUri.ToString();

                            TheTitle = mb.Title;
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TheTitle)));
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Poster)));
                        });
                    }
                }
            }
        }

        string _poster;
        public string Poster
        {
            get
            {
                return _poster ?? Basic?.PosterUrl ?? string.Empty;
            }
        }
        public CoverPicControl(MoviesFinder.IContinueItem item) : this()
        {
            _item = item;

            _source.ItemUpdated += Service_ItemUpdated;
            if (Item?.IMDbId is string imdbId)
            {
                var basic = _source.TryRequestItem(Item?.IMDbId);

                if (basic != null)
                {
                    if (basic?.IMDbId == Item?.IMDbId)
                    {
                        try
                        {
                            Basic = basic;

                            if (basic?.PictureUrl is string poster && Uri.TryCreate(poster, UriKind.RelativeOrAbsolute, out var postUri))
                            {
                                _poster = postUri.ToString();

                                TheTitle = basic.Title;
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TheTitle)));
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Poster)));
                            }

                        }
                        catch (Exception ex)
                        {
                            var task = MailingService.SendMailTextAsync(ex.Message);
                        }
                    }
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        private void PosterImage_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (XamarinExtension.IsDROID || XamarinExtension.IsUWP || XamarinExtension.IsiPad)
            {
                if (SourceImageBorder is FrameworkElement fe)
                {
                    var Ct = new CompositeTransform();
                    try
                    {
                        Storyboard.SetTarget(shakeSBX, Ct);
                        Storyboard.SetTarget(shakeSBY, Ct);
                        fe.RenderTransform = Ct;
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
                XamarinExtension.IIMDbItemTappedStatic(Item.IMDbId, this);
            } 
        }

        private void ShakeSB_Completed(object sender, object e)
        {
            shakeSB.Completed -= ShakeSB_Completed;
            XamarinExtension.IIMDbItemTappedStatic(Item.IMDbId, this);
        }
    }
}
