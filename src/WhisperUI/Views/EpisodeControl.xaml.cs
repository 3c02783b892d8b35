using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using dalnefen.Toolkit14;

namespace WhisperUI;

public sealed partial class EpisodeControl : UserControl, INotifyPropertyChanged, IIMDbUpdater
{
  public static double Sec = 1;
  SimpleCommand DownloadCommand;
  SimpleCommand PlayCommand;
  void Set<T>(string propertyName, ref T field, T value)
  {
    if (field == null ? value != null : !field.Equals(value))
    {
      field = value; // Set or change the value of the private property
                     // Raise the PropertyChanged event for the given property name

      PropertyChanged?.Invoke(this, new(propertyName));
    }
  }
  EpisodeItem _item;
  public EpisodeItem Item
  {
    get => _item;
    set => Set(nameof(Item), ref _item, value);
  }
  readonly IIMDbIItemStore<IMovieBasic> _source = IOC.Container.GetInstance<IIMDbIItemStore<IMovieBasic>>();
  public EpisodeControl()
  {
    DownloadCommand = new(_ =>
    {
    });
    PlayCommand = new(_=>
    {
      MovieDetailPage.Instance?.Item_PlayRequest(Item, progressBar);
    });
    InitializeComponent();
    if(XamarinExtension. IsDROIDTV)
    {
      SourceImage.Width *= 1.2;
      SourceImage.Height *= 1.2;
      this.Padding = new Thickness(12);
    }

  }

  public void UpdateIMDbID(string imdbId)
  {
    var item = imdbId.FromJSONObject<EpisodeItem>();
    if (item.Description.IsNotEmptyItems())
    {
      item.Description = item.Description.TakeStringEX(200) ;
    }

    Item = item;
  }

  public void UpdateSize(int width, int height)
  {
    Width = width;
    Height = height;
  }

  public void UpdateIContinue(IIMDbProgress item)
  {
  }

  public event PropertyChangedEventHandler PropertyChanged;
  public UIElementCollection TheParent=> MockMainPage.Instance?.TheParent;


  private void PosterImage_Tapped(object sender, TappedRoutedEventArgs e)
  {
    if (!RateLimitor.CanEnter(nameof(EpisodeControl), TimeSpan.FromSeconds(3)))
    {
      return;
    }
    if(!(XamarinExtension.IsDROID|| XamarinExtension.IsUWP || XamarinExtension.IsiPad))
    {
      PlayCommand?.Execute(null);
      return;
    }

    
    if (SourceImageBorder != null)
    {
      CompositeTransform compositeTransform = new CompositeTransform();
      try
      {
        Storyboard.SetTarget(shakeSBX, compositeTransform);
        Storyboard.SetTarget(shakeSBY, compositeTransform);
        SourceImageBorder.RenderTransform = compositeTransform;
      }
      catch (Exception)
      {
      }

      shakeSB.Completed += ShakeSB_Completed;
      shakeSB.Begin();
    }
  }
  private void ShakeSB_Completed(object sender, object e)
  {
    shakeSB.Completed -= ShakeSB_Completed;
    PlayCommand?.Execute(null);
  }

}
