using System;
using System.ComponentModel;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;

using MoviesFinder;

namespace WhisperUI;

public sealed partial class ContinueControl : UserControl, INotifyPropertyChanged, dalnefen.Toolkit14.IIMDbUpdater
{
    private bool isBusy;
    private IContinueItem _item;
    private double _cHeight;
    private double _cWidtch;

    public bool IsBusy { get => isBusy; private set => Set(nameof(IsBusy), ref isBusy, value); }

    public IContinueItem Item { get => _item; set => Set(nameof(Item), ref _item, value); }

    public Microsoft.UI.Xaml.HorizontalAlignment IconHorizontalAlignment
    {
        get
        {
            return _IconHorizontalAlignment;
        }
        set
        {
            Set(nameof(IconHorizontalAlignment), ref _IconHorizontalAlignment, value);
        }
    }
    public Microsoft.UI.Xaml.VerticalAlignment IconVerticalAlignment
    {
        get
        {
            return _IconVerticalAlignment;
        }
        set
        {
            Set(nameof(IconVerticalAlignment), ref _IconVerticalAlignment, value);
        }
    }
    public double IconOpacity
    {
        get
        {
            return _IconOpacity;
        }
        set
        {
            Set(nameof(IconOpacity), ref _IconOpacity, value);
        }
    }
    public double IconSize
    {
        get
        {
            return _IconSize;
        }
        set
        {
            Set(nameof(IconSize), ref _IconSize, value);
        }
    }
    public string TheTitle { get; set; }

    private Microsoft.UI.Xaml.VerticalAlignment _IconVerticalAlignment = Microsoft.UI.Xaml.VerticalAlignment.Bottom;
    private double _IconOpacity = 0.9;
    private double _IconSize = 32;

    private dalnefen.Toolkit14.IIMDbProgress _progressItem;
    private Microsoft.UI.Xaml.HorizontalAlignment _IconHorizontalAlignment;
    private dalnefen.Toolkit14.ICustomEvent CustomEvent = IOC.Container.GetInstance<dalnefen.Toolkit14.ICustomEvent>();
    private dalnefen.Toolkit14.IIMDbIItemStore<dalnefen.Toolkit14.IMovieBasic> _source = IOC.Container.GetInstance<dalnefen.Toolkit14.IIMDbIItemStore<dalnefen.Toolkit14.IMovieBasic>>();

    public ContinueControl()
    {
        InitializeComponent();
        if (XamarinExtension.IsDROIDTV)
        {
            CWidtch = 384;
            CHeight = 216;
            SourceImageBorder.Width = CWidtch;
            SourceImageBorder.Margin = new Microsoft.UI.Xaml.Thickness(0);
        }
    }
    void LoadContext(dalnefen.ScorpioPlayer.Core.NewPlayback.TypedEventArgs<dalnefen.Toolkit14.IMovieBasic> e)
    {
        var item = e?.Value;
        if (item != null)
        {
            if (item.IMDbId == Item?.IMDbId)
            {
                Basic = item;
                IOC.Container.GetInstance<dalnefen.Toolkit14.IMovieLocalizer>().Localize(e.Value);
                if (item?.PictureUrl is string picUrl && Uri.TryCreate(picUrl, UriKind.RelativeOrAbsolute, out var imageUri))
                {
                    _poster = imageUri.ToString();
                    TheTitle = item.Title;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TheTitle)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Poster)));
                }

            }
        }
    }
    public double CHeight { get => _cHeight; set => Set(nameof(CHeight), ref _cHeight, value); }

    public double CWidtch { get => _cWidtch; set => Set(nameof(CWidtch), ref _cWidtch, value); }
    dalnefen.Toolkit14.IMovieBasic Basic;

    void Set<T>(string propertyName, ref T field, T value)
    {
        if ((field is null && value is not null) || (field is not null && field.Equals(value) == false))
        {
            field = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    bool _showTitle = true;
    public bool ShowTitle { get => _showTitle; set => Set(nameof(ShowTitle), ref _showTitle, value); }
    string _poster;
    public string Poster { get => _poster ?? string.Empty; }

    public ContinueControl(IContinueItem item, double cwidth = 384, double cheight = 216) : this()
    {
        CWidtch = cwidth;
        CHeight = cheight;
        _item = item;
        Loaded += ContinueControl_Loaded;
    }
    private async void ContinueControl_Loaded(object sender, RoutedEventArgs e)
    {
        if (Item?.IMDbId != null)
        {
            var result = await _source.RequestItemAsync(Item.IMDbId);
            LoadContext(new dalnefen.ScorpioPlayer.Core.NewPlayback.TypedEventArgs<dalnefen.Toolkit14.IMovieBasic>() { Value = result });

        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    private void PosterImage_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        if (XamarinExtension.IsDROID || XamarinExtension.IsUWP || XamarinExtension.IsiPad)
        {
            var elementX = this.SourceImageBorder as Microsoft.UI.Xaml.UIElement;
            if (elementX is not null)
            {
                var transform = new Microsoft.UI.Xaml.Media.CompositeTransform();
                try
                {
                    Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(this.shakeSBX, transform);
                    Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(this.shakeSBY, transform);
                    elementX.RenderTransform = transform;
                }
                catch (Exception)
                {

                }
                this.shakeSB.Completed += ShakeSB_Completed;
                this.shakeSB.Begin();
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

    public void UpdateIMDbID(string imdbId)
    {
    }

    public void UpdateSize(int width, int height)
    {
        if (height == -1)
        {
            CWidtch = 384;
            CHeight = 198;
            SourceImage2.Width = IconSize * 1.65;
            SourceImage2.Height = IconSize * 1.65;
            SourceImageBorder.Width = CWidtch;
            SourceImageBorder.Margin = new Microsoft.UI.Xaml.Thickness(0);
        }
        if (XamarinExtension.IsDROIDTV)
        {
            SourceImage2.Width = IconSize * 1.65;
            SourceImage2.Height = IconSize * 1.65;
        }

    }

    public void UpdateIContinue(dalnefen.Toolkit14.IIMDbProgress item)
    {
        _progressItem = item;
        Item = new ContinueIMDbItem()
        {
            Duration = item.Duration,
            IMDbId = item.IMDbId,
            Progress = item.Value,
            RecordUpdated = item.UpdatedAt
        };
        ContinueControl_Loaded(null, null);
    }

}
