/*
 * Shows message blocks on a horizontal timeline, where the user can drag blocks, rescale the
 * timeline with a slider and select a block to move the position marker onto it. Each assignment
 * of the Messages dependency property is copied into a view model taken from the container, which
 * then reloads. The view model answers through property-change notifications. A rebuild request
 * re-lays out the block repeater. A marker-position change places the marker at the current
 * block's position plus elapsed seconds times the scale. The scale lives in the static
 * HalfTick.TimelineScale, which both Project and the slider write.
 */
#pragma warning disable 1591

using System;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

namespace WhisperUI
{
    public sealed partial class TimelineBlocksControl : global::Microsoft.UI.Xaml.Controls.UserControl, global::System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Set on pointer press and cleared on release, so the manipulation handlers move nothing
        /// unless a press is in progress.
        /// </summary>
        private bool _pressed;

        public TimelineBlocksControlViewModel VM = IOC.Container.GetInstance<TimelineBlocksControlViewModel>();

        public TimelineBlocksControl()
        {
            InitializeComponent();
            // Handed over as a callback so the view model reads XamlRoot when it needs it, rather
            // than at construction when it may still be null.
            VM.GetXamlRootCallback = () => XamlRoot;
            // Runs on every assignment of Messages: the view model gets the new collection first
            // and only then loads.
            RegisterPropertyChangedCallback(MessagesProperty, async (sender, property) =>
            {
                VM.Messages = Messages;
                await VM.LoadAsync();
            });
            VM.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "RaiseMessageChanged" && blocksRepeater != null)
                {
                    foreach (TTSMessageBlock block in Messages)
                    {
                        if (block.TranslateX != 0d)
                        {
                            // Divides and multiplies by the same current scale, so apart from
                            // rounding the offset is kept, e.g. 120 / 40 * 40 = 120; blocks at
                            // offset 0 are left alone.
                            block.TranslateX = block.TranslateX / HalfTick.TimelineScale * HalfTick.TimelineScale;
                        }
                    }
                    // Ticks are rebuilt before arrange and measure are invalidated, so the
                    // repeater lays blocks out against the new ticks.
                    VM.RebuildHalfTicks();
                    blocksRepeater?.InvalidateArrange();
                    blocksRepeater?.InvalidateMeasure();
                }
                if (args.PropertyName == "TimelineMarkerPosition")
                {
                    // Marshalled to the UI thread because the marker transform is a UI object and
                    // the notification may come from elsewhere.
                    IOC.RunAtUI(() =>
                    {
                        if (positionMarker.RenderTransform is CompositeTransform transform && positionMarker.Tag is string tag)
                        {
                            // The marker's Tag holds a pixel offset as text; if it does not parse,
                            // the marker stays where it is.
                            double? offset = tag.AsDouble();
                            if (offset.HasValue)
                            {
                                // For example, a block arranged at 300 with 2.5 seconds elapsed at
                                // scale 40 gives 300 + 100 = 400 before the tag offset is added.
                                double position = VM.TimelineMarkerCurrentBlock.ArrangePosition + VM.TimelineMarkerPosition.TotalSeconds * HalfTick.TimelineScale;
                                transform.TranslateX = position + offset.Value;
                            }
                        }
                    });
                }
            };
            // Marker moves requested by the view model take the same selection path as a tap on a
            // block.
            VM.TimelineMarkerUpdated += (sender, block) => MoveMarker(block);
        }

        public global::System.Collections.ObjectModel.ObservableCollection<global::WhisperUI.TTSMessageBlock> Messages
        {
            get
            {
                return  (global::System.Collections.ObjectModel.ObservableCollection<global::WhisperUI.TTSMessageBlock>)base.GetValue(MessagesProperty);
            }
            set
            {
                this.SetValue(MessagesProperty, value);
            }
        }

        public global::WhisperUI.TTSProject Project
        {
            get
            {
                return  (global::WhisperUI.TTSProject)base.GetValue(ProjectProperty);
            }
            set
            {
                if (value != null)
                {
                    
                    // The static scale is only updated when Project is set through this CLR
                    // setter; a binding that sets the dependency property directly bypasses it.
                    global::WhisperUI.HalfTick.TimelineScale = value.Scale;
                }
                this.SetValue(ProjectProperty, value);
            }
        }

        public static readonly global::Microsoft.UI.Xaml.DependencyProperty MessagesProperty =
            global::Microsoft.UI.Xaml.DependencyProperty.Register(
                "Messages", 
                typeof(global::System.Collections.ObjectModel.ObservableCollection<global::WhisperUI.TTSMessageBlock>),
                typeof(global::WhisperUI.TimelineBlocksControl), 
                new global::Microsoft.UI.Xaml.PropertyMetadata(null)
            );

        public static readonly global::Microsoft.UI.Xaml.DependencyProperty ProjectProperty =
            global::Microsoft.UI.Xaml.DependencyProperty.Register(
                "Project", 
                typeof(global::WhisperUI.TTSProject),
                typeof(global::WhisperUI.TimelineBlocksControl), 
                new global::Microsoft.UI.Xaml.PropertyMetadata(null)
            );

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void Border_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            ProtectedCursor = InputSystemCursor.Create(InputSystemCursorShape.SizeAll);
        }

        private void Border_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            ProtectedCursor = InputSystemCursor.Create(InputSystemCursorShape.Arrow);
        }

        private void Border_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            _pressed = true;
        }

        private void Border_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            _pressed = false;
        }

        /// <summary>
        /// Drags a block horizontally by the manipulation delta and writes the new offset back to
        /// the bound block, so it survives re-layout; nothing moves while auto-arrange is on in the
        /// project or the toggle switch.
        /// </summary>
        private void Border_PointerMoved(object sender, ManipulationDeltaRoutedEventArgs e)
        {
            if (!_pressed)
                return;
            if (sender is UIElement element && element.RenderTransform is CompositeTransform transform)
            {
                if (Project?.AutoArrange ?? false)
                    return;
                if (AutoArrangeToggleSwitch.IsOn)
                    return;

                transform.TranslateX = transform.TranslateX + e.Delta.Translation.X;
                if (element is FrameworkElement frameworkElement && frameworkElement.DataContext is TTSMessageBlock block)
                {
                    block.TranslateX = transform.TranslateX;
                }
            }
        }

        /// <summary>
        /// Moves only the marker's visual transform; no block or view model state is changed.
        /// </summary>
        private void PlaybackPosition_PointerMoved(object sender, ManipulationDeltaRoutedEventArgs e)
        {
            if (!_pressed)
                return;
            if (sender is UIElement element && element.RenderTransform is CompositeTransform transform)
            {
                transform.TranslateX = transform.TranslateX + e.Delta.Translation.X;
            }
        }

        private void Slider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            // The slider can raise ValueChanged while the page is still initializing, before the
            // named repeater exists.
            if (blocksRepeater == null)
                return;

            HalfTick.TimelineScale = e.NewValue;
            foreach (TTSMessageBlock block in Messages)
            {
                if (block.TranslateX != 0d)
                {
                    // Rescales offsets by new over old scale so blocks keep their time position,
                    // e.g. offset 120 at scale 40 going to 80 becomes 240.
                    block.TranslateX = block.TranslateX / e.OldValue * HalfTick.TimelineScale;
                }
            }
            VM.RebuildHalfTicks();
            blocksRepeater?.InvalidateArrange();
            blocksRepeater?.InvalidateMeasure();
        }

        private void Border_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (sender is FrameworkElement element && element.DataContext is TTSMessageBlock block)
            {
                MoveMarker(block);
            }
        }

        /// <summary>
        /// Clears selection on every block, selects the given one, then explicitly raises Selected
        /// on each block so every bound view refreshes, and finally places the marker at the
        /// block's arranged position plus the tag offset.
        /// </summary>
        private void MoveMarker(TTSMessageBlock bt)
        {
            foreach (TTSMessageBlock block in Messages)
            {
                block.Selected = false;
            }
            bt.Selected = true;
            foreach (TTSMessageBlock block in Messages)
            {
                block.RaisePropertyChanged("Selected");
            }

            if (positionMarker.RenderTransform is CompositeTransform transform && positionMarker.Tag is string tag)
            {
                double? offset = tag.AsDouble();
                if (offset.HasValue)
                {
                    transform.TranslateX = bt.ArrangePosition + offset.Value;
                }
            }
        }
    }
}

#pragma warning restore 1591
