using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using dalnefen.ScorpioPlayer.Core.NewPlayback;
using dalnefen.Toolkit14;
using MoviesFinder;
using System.Runtime.CompilerServices;
using Windows.ApplicationModel.Core;
using Windows.Devices.PointOfService;

// The User Control item template is documented at https://go.microsoft.com/fwlink/?LinkId=234236

namespace WhisperUI
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member 'CoverControl.'

	public sealed partial class CoverControl : UserControl , INotifyPropertyChanged , ISupportSkeletonMode,
            IIMDbUpdater
	{
        bool _IsSkeletonMode;
        public bool IsSkeletonMode
        {
            get { return _IsSkeletonMode; }
            set { Set(nameof(IsSkeletonMode), ref _IsSkeletonMode, value); }
        }
        bool isBusy;
        public bool IsBusy
		{
			get { return isBusy; }
			private set { Set(nameof(IsBusy), ref isBusy, value); }
		}

        void Set<T>(string propertyName, ref T field, T value)
        {
            var changed = false;

            if (field == null)
            {
                if (value != null)
                {
                    field = value;
                    changed = true;
                }
            }
            else
            {
                if (!field.Equals(value))
                {
                    field = value;

                    changed = true;
                }
            }

            if (changed)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        IIMDbItem _item = null;
        public IIMDbItem Item { get => _item; set => Set(nameof(Item), ref _item , value); }

        public double CHeight => CWidtch * 1.6;
        public double CWidtch { get; set; }

        string _poster = null;
        public string Poster => _poster ?? string.Empty;

		public CoverControl(): this(null)
        {
			
		}

        CoverControlViewModel VM = IOC.Container.GetInstance<CoverControlViewModel>();
        IIMDbIItemStore<IMovieBasic> _source = IOC.Container.GetInstance<IIMDbIItemStore<IMovieBasic>>();
		public CoverControl(IIMDbItem item , double cwidth = 126 , double cheight = 188 , double maxItem = 2 , bool fixedWid = false, bool _tryLoadFull = true)
		{
            _item = item;
            this.InitializeComponent();
            if (cwidth != 126)
            {
                CWidtch = (XamarinExtension.GetWindowWidth() * 0.9) / maxItem;
                if( CWidtch > 186.3 && (!XamarinExtension.IsiPad) )
                {
                    CWidtch = 186.3;
                }
            }
            else
            {
                CWidtch = cwidth;
            }
            SourceImage.ImageOpened += (a, b) =>
            {
                statusIndicators.Visibility = Visibility.Visible;
                purpleBar.Opacity = 0.7;
            };
            if (XamarinExtension.IsDROIDTV)
            {
                CWidtch = 160;
                titleText.Width = CWidtch;
                SourceImageBorder.Width = CWidtch; SourceImageBorder.Margin = new Thickness(0);
            }
            Loaded += CoverControl_Loaded;
        }

        public void UpdateIMDbID(string imdbId)
        {
            Item = new IMDbItem() { IMDbId = imdbId };
            CoverControl_Loaded(null, null);
        }
        public void UpdateSize(int width, int height)
        {
            if(height == -1)
            {
                CWidtch = width;
                titleText.Width = CWidtch;
                SourceImageBorder.Width = CWidtch; SourceImageBorder.Margin = new Thickness(0);
                rattings.Width = CWidtch;
            }
        }

        private async void CoverControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Item?.IMDbId != null)
            {
                if (DebugConstant.NewImpl)
                {
					_ = Task.Run(new Func<Task>(async () =>
                    {
                        IMovieBasic mb = await _source.RequestItemAsync(Item.IMDbId);
                        LoadContext(new TypedEventArgs<IMovieBasic>() { Value = mb });
                    }));
				}
                else
                {
                    IMovieBasic mb = await _source.RequestItemAsync(Item.IMDbId);
                    LoadContext(new TypedEventArgs<IMovieBasic>() { Value = mb });
                }
               
            }
        }

        void LoadContext(TypedEventArgs<IMovieBasic> e)
        {
            var mb = e?.Value;
            if (mb != null)
            {
                if(mb.IMDbId == Item?.IMDbId)
				{

					IOC.Container.GetInstance<IMovieLocalizer>().Localize(mb);
					Basic = mb;
					IOC.RunAtUI(() => {
                        if (XamarinExtension.IsiPad)
                        {
                            purpleText.FontSize = XamarinExtension.IsM1 ? 12 : 10;
                            titleText.FontSize = XamarinExtension.IsM1 ? 16 : 12;
                        }
						this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Basic)));
						var posterUrl = mb?.PosterUrl;
						if (posterUrl != null && Uri.TryCreate(posterUrl, UriKind.RelativeOrAbsolute, out var uri) && _poster != posterUrl)
						{
							if (uri.ToString() != _poster)
							{
								_poster = uri.ToString();
								this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Poster)));
							}
							this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsInHighSpeed)));
							this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsInChromecast)));
							this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsInScorpioPlus)));
						}
					});
				}
            }
        }

        public bool IsInScorpioPlus
        {
            get
            {
                var imdbId = Item?.IMDbId;
                return imdbId != null && imdbId.IsNotEmptyItems() && IOC.Container.GetInstance<ITheFileItemService>().IsInScorpioPlus(imdbId);
            }
        }
        public bool IsInChromecast
        {
            get
            {
                var imdbId = Item?.IMDbId;
                return imdbId != null && imdbId.IsNotEmptyItems() && IOC.Container.GetInstance<ITheFileItemService>().IsInChromecast(imdbId);
            }
        }

        public bool IsInHighSpeed
        {
            get
            {
                var imdbId = Item?.IMDbId;
                return imdbId != null && imdbId.IsNotEmptyItems() && IOC.Container.GetInstance<ITheFileItemService>().IsInHighSpeed(imdbId);
            }
        }

        public bool IsInWatchlist
        {
            get
            {
                var imdbId = Item?.IMDbId;
                if (imdbId != null && imdbId.IsNotEmptyItems())
                {
                    return IOC.Container.GetInstance<IMemCacheIDGroup>().MyWatchlist?.Value?.Contains(imdbId) ?? false;
                }
                else
                {
                    return false;
                }
            }
        }

        public IMovieBasic Basic { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void PosterImage_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (XamarinExtension.IsDROID || XamarinExtension.IsUWP || XamarinExtension.IsiPad)
            {
               if (SourceImageBorder is UIElement imageBorder)
                {
                    var translateTransform = new CompositeTransform();
                    try
                    {
                        Storyboard.SetTarget(shakeSBX, translateTransform);
                        Storyboard.SetTarget(shakeSBY, translateTransform);
                        imageBorder.RenderTransform = translateTransform;
                    }catch(Exception ex)
                    {
                        
                    }
                    shakeSB.Completed += ShakeSB_Completed;
                    shakeSB.Begin();
                }
				this.ViewClicked?.Invoke(this, new TypedEventArgs<object>() { Value = this.Item.IMDbId });
			}
            else
            {
				XamarinExtension.IIMDbItemTappedStatic(Item.IMDbId, this);
			}
        }

		public event System.EventHandler<TypedEventArgs<object>> ViewClicked;

		private void ShakeSB_Completed(object sender, object e)
        {
            shakeSB.Completed -= ShakeSB_Completed;
            XamarinExtension.IIMDbItemTappedStatic(Item.IMDbId, this);
		}

        public void UpdateIContinue(IIMDbProgress item)
        {
		}
	}
}
