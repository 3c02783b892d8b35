#pragma warning disable 1591

namespace WhisperUI
{
    public sealed partial class SmallHeaderTile : global::Microsoft.UI.Xaml.Controls.UserControl
    {
        /// <summary>
        /// SmallHeaderTile
        /// </summary>
        public SmallHeaderTile()
        {
            this.InitializeComponent();
        }

        public global::SimpleCommand ClickCommand
        {
            get
            {
                return (global::SimpleCommand)this.GetValue(ClickCommandProperty);
            }

            set
            {
                 this.SetValue(ClickCommandProperty, value);
            }
        }

        public bool CanDragDrop
        {
            get
            {
                return (bool)this.GetValue(CanDragDropProperty);
            }

            set
            {
                 this.SetValue(CanDragDropProperty, value);
            }
        }

        public string Title
        {
            get
            {
                return (string)this.GetValue(TitleProperty);
            }

            set
            {
                 this.SetValue(TitleProperty, value);
            }
        }

        public string BadgeString
        {
            get
            {
                return (string)this.GetValue(BadgeStringProperty);
            }

            set
            {
                 this.SetValue(BadgeStringProperty, value);
            }
        }

        public string Subtitle
        {
            get
            {
                return (string)this.GetValue(SubtitleProperty);
            }

            set
            {
                 this.SetValue(SubtitleProperty, value);
            }
        }

        public string ImagePath
        {
            get
            {
                return (string)this.GetValue(ImagePathProperty);
            }

            set
            {
                 this.SetValue(ImagePathProperty, value);
            }
        }

        public string Description
        {
            get
            {
                return (string)this.GetValue(DescriptionProperty);
            }

            set
            {
                 this.SetValue(DescriptionProperty, value);
            }
        }

        public object Source
        {
            get
            {
                return this.GetValue(SourceProperty);
            }

            set
            {
                 this.SetValue(SourceProperty, value);
            }
        }

        public string Link
        {
            get
            {
                return (string)this.GetValue(LinkProperty);
            }

            set
            {
                 this.SetValue(LinkProperty, value);
            }
        }

        public static readonly global::Microsoft.UI.Xaml.DependencyProperty ClickCommandProperty = global::Microsoft.UI.Xaml.DependencyProperty.Register(
                    "ClickCommand",
                    typeof(global::SimpleCommand),
                    typeof(global::WhisperUI.SmallHeaderTile),
                    new global::Microsoft.UI.Xaml.PropertyMetadata(null));
        public static readonly global::Microsoft.UI.Xaml.DependencyProperty CanDragDropProperty = global::Microsoft.UI.Xaml.DependencyProperty.Register(
                    "CanDragDrop",
                    typeof(bool),
                    typeof(global::WhisperUI.SmallHeaderTile),
                    new global::Microsoft.UI.Xaml.PropertyMetadata(false));
        public static readonly global::Microsoft.UI.Xaml.DependencyProperty TitleProperty = global::Microsoft.UI.Xaml.DependencyProperty.Register(
                    "Title",
                    typeof(string),
                    typeof(global::WhisperUI.SmallHeaderTile),
                    new global::Microsoft.UI.Xaml.PropertyMetadata(null));
        public static readonly global::Microsoft.UI.Xaml.DependencyProperty BadgeStringProperty = global::Microsoft.UI.Xaml.DependencyProperty.Register(
                    "BadgeString",
                    typeof(string),
                    typeof(global::WhisperUI.SmallHeaderTile),
                    new global::Microsoft.UI.Xaml.PropertyMetadata(null));
        public static readonly global::Microsoft.UI.Xaml.DependencyProperty SubtitleProperty = global::Microsoft.UI.Xaml.DependencyProperty.Register(
                    "Subtitle",
                    typeof(string),
                    typeof(global::WhisperUI.SmallHeaderTile),
                    new global::Microsoft.UI.Xaml.PropertyMetadata(null));
        public static readonly global::Microsoft.UI.Xaml.DependencyProperty ImagePathProperty = global::Microsoft.UI.Xaml.DependencyProperty.Register(
                    "ImagePath",
                    typeof(string),
                    typeof(global::WhisperUI.SmallHeaderTile),
                    new global::Microsoft.UI.Xaml.PropertyMetadata(null));
        public static readonly global::Microsoft.UI.Xaml.DependencyProperty DescriptionProperty = global::Microsoft.UI.Xaml.DependencyProperty.Register(
                    "Description",
                    typeof(string),
                    typeof(global::WhisperUI.SmallHeaderTile),
                    new global::Microsoft.UI.Xaml.PropertyMetadata(null));
        public static readonly global::Microsoft.UI.Xaml.DependencyProperty SourceProperty = global::Microsoft.UI.Xaml.DependencyProperty.Register(
                    "Source",
                    typeof(object),
                    typeof(global::WhisperUI.SmallHeaderTile),
                    new global::Microsoft.UI.Xaml.PropertyMetadata(null));
        public static readonly global::Microsoft.UI.Xaml.DependencyProperty LinkProperty = global::Microsoft.UI.Xaml.DependencyProperty.Register(
                    "Link",
                    typeof(string),
                    typeof(global::WhisperUI.SmallHeaderTile),
                    new global::Microsoft.UI.Xaml.PropertyMetadata(null));
    }
}

#pragma warning restore 1591
