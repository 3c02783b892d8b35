using System;

namespace WhisperUI
{
    public sealed partial class CoverCollectionControl : global::Microsoft.UI.Xaml.Controls.UserControl, global::System.ComponentModel.INotifyPropertyChanged
    {
        private bool isBusy;

        public bool IsBusy
        {
            get => isBusy;
            private set => Set(nameof(IsBusy), ref isBusy, value);
        }

        private void Set<T>(string propertyName, ref T field, T value)
        {
            if ((field is null && value is not null) || (field is not null && !field.Equals(value)))
            {
                field = value;
                this.PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private dalnefen.Toolkit14.CollectionItem _item;
        public dalnefen.Toolkit14.CollectionItem Item { get => _item; set => Set(nameof(Item), ref _item, value); }
        public double CHeight { get; set; }
        public double CWidtch { get; set; }

        private dalnefen.Toolkit14.ICustomEvent CustomEvent = IOC.Container.GetInstance<dalnefen.Toolkit14.ICustomEvent>();

        public CoverCollectionControl(dalnefen.Toolkit14.CollectionItem item, double cwidth = 126, double cheight = 161, double maxItem = 2, bool forceSize = false)
        {
            if (forceSize)
            {
                CWidtch = cwidth;
                CHeight = cheight;
            }
            else if (cwidth != 126)
            {
                var ratio = cwidth / cheight;

                CWidtch = XamarinExtension.GetWindowWidth() * 0.9 / maxItem;
                if (CWidtch > 186.3) CWidtch = 186.3;
                CHeight = CWidtch / ratio;
            }
            else
            {
                //Default:126*161
                CWidtch = cwidth;
                CHeight = cheight;
            }

            this.Item = item;
            this.InitializeComponent();

            if (forceSize)
            {
                SourceImage.Width = CWidtch;
                SourceImage.Height = CHeight;
            }
        }

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event global::System.EventHandler<dalnefen.ScorpioPlayer.Core.NewPlayback.TypedEventArgs<object>> ViewClicked;

        private void GotoItem()
        {
            PlaylistPageViewModel vm = IOC.Container.GetInstance<PlaylistPageViewModel>();
            vm.PlaylistType = "Source";
            vm.CurrentPlaylist = new dalnefen.Toolkit14.IDGroup() { Key = this.Item.Name, Value = string.Join(",", this.Item.IMDbs) };
            XamarinExtension.GotoPage(this, vm);
        }

        private void PosterImage_Tapped(object sender, global::Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            if (!dalnefen.Toolkit14.RateLimitor.CanEnter("CoverCollectionControl", TimeSpan.FromSeconds(1)))
            {
                return;
            }

            if (XamarinExtension.IsDROID || XamarinExtension.IsUWP || XamarinExtension.IsiPad)
            {
                if (SourceImageBorder is global::Microsoft.UI.Xaml.UIElement o)
                {
                    var p = new global::Microsoft.UI.Xaml.Media.CompositeTransform();
                    try
                    {
                        global::Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(this.shakeSBX, p);
                        global::Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(this.shakeSBY, p);
                        o.RenderTransform = p;
                    }
                    catch (Exception)
                    {
                    }
                    this.shakeSB.Completed += this.ShakeSB_Completed;
                    this.shakeSB.Begin();
                }

                this.ViewClicked?.Invoke(this, new dalnefen.ScorpioPlayer.Core.NewPlayback.TypedEventArgs<object>() { Value = this.Item });

                return;
            }

            this.GotoItem();
        }
        private void ShakeSB_Completed(object sender, object e)
        {
            this.shakeSB.Completed -= ShakeSB_Completed;
            GotoItem();
        }

        public void UpdateItem(object item)
        {
            if (item is dalnefen.Toolkit14.CollectionItem collectionItem)
            {
                this.Item = collectionItem;
            }
        }

        public void UpdateSize(int width, int height)
        {
            //UWP
            if (height == -1)
            {
                double aspectRatio = 0.625;
                SourceImageBorder.Width = CWidtch = width;
                SourceImageBorder.Height = CHeight = width / aspectRatio;
            }
        }
    }
}
