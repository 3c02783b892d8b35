using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using MoviesFinder;
using System;
using System.Linq;
using Windows.Foundation;

namespace WhisperUI;

public sealed partial class SkeletonHomeControl : UserControl
{
    public SkeletonHomeControl()
    {
        this.InitializeComponent();

        var width = XamarinExtension.GetWindowWidth() / 60;
        if (width == 0)
            width = 30;
        if (XamarinExtension.IsDROID)
            width = 6;
        else if (XamarinExtension.IsiPad)
            width = 12;
        else width = 6;
        for (int i = 0; i < width; i++)
        {
            spotlights.Children.Add(new SpotlightControl()
            {
                IsSkeletonMode = true
            });
        }
        var genres = new[] { "Comedy", "Crime", "Animation", "Adventure", "Action", "Drama", "Family", "Fantasy", "Horror", "Music", "Sci-Fi", "Thriller", "War", "Romance" }.ToList();
        for (int i = 0; i < genres.Count; i++)
        {
            var g = new GenreControl()
            {
                IsSkeletonMode = true,
                Spotlight = new dalnefen.Toolkit14.IdValue()
                {
                    Id = genres[i]
                }
            };
            if (i == 0)
            {
                g.IsExplore = true;
            }
            this.genres.Children.Add(g);
        }
        var height = 230d;
        if (!XamarinExtension.IsiPad && !XamarinExtension.IsiPhoneX)
            height = 180;

        home.Children.Add(new FlipPictureControl()
        {
            IsSkeletonMode = true,
            Height = height,
            Margin = new Thickness(3, 6, 3, 6)
        });
        for (int i = 0; i < 3; i++)
        {
            if (!XamarinExtension.IsDROID)
            {
                var a = new HeaderdHListControl()
                {
                    IsSkeletonMode = true,
                };
                for (int j = 0; j < width * 3; j++)
                {
                    a.Items.Add(new IMDbItem());
                }
                home.Children.Add(a);
            }
        }
        this.Loaded += SkeletonHomeControl_Loaded;
    }

    private void SkeletonHomeControl_Loaded(object sender, RoutedEventArgs e)
    {
        this.myStoryboard.Begin();
    }
}
