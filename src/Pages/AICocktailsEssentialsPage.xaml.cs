using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using ParallaxGalleryControl;
using System;
using System.Threading.Tasks;
using WhisperUI.Models;

namespace WhisperUI
{
    public sealed partial class AICocktailsEssentialsPage : Page
    {
        public AICocktailsEssentialsPageViewModel VM = IOC.Container.GetInstance<AICocktailsEssentialsPageViewModel>();
        
        private Storyboard? _cardFlipToBackStoryboard;
        private Storyboard? _cardFlipToFrontStoryboard;
        private Storyboard? _imageRevealStoryboard;
        private Storyboard? _chatOpenStoryboard;
        private Storyboard? _chatCloseStoryboard;
        private Storyboard? _exploreExpandStoryboard;
        private Storyboard? _exploreCollapseStoryboard;
        private Storyboard? _explorePulseStoryboard;
        private Storyboard? _cardHoverInStoryboard;
        private Storyboard? _cardHoverOutStoryboard;
        private Storyboard? _searchFocusConnectorStoryboard;
        
        private bool _isCardFlipped = false;
        private bool _isChatAnimating = false;
        private bool _isExploreExpanded = false;
        private bool _isSearchFocused = false;
        private System.Threading.Timer? _searchDebounceTimer;

        public AICocktailsEssentialsPage()
        {
            this.InitializeComponent();
            
            this.Loaded += AICocktailsEssentialsPage_Loaded;
            this.Unloaded += AICocktailsEssentialsPage_Unloaded;
            
            _cardFlipToBackStoryboard = this.Resources["CardFlipToBackStoryboard"] as Storyboard;
            _cardFlipToFrontStoryboard = this.Resources["CardFlipToFrontStoryboard"] as Storyboard;
            _imageRevealStoryboard = this.Resources["ImageRevealStoryboard"] as Storyboard;
            _chatOpenStoryboard = this.Resources["ChatOpenStoryboard"] as Storyboard;
            _chatCloseStoryboard = this.Resources["ChatCloseStoryboard"] as Storyboard;
            _exploreExpandStoryboard = this.Resources["ExploreExpandStoryboard"] as Storyboard;
            _exploreCollapseStoryboard = this.Resources["ExploreCollapseStoryboard"] as Storyboard;
            _explorePulseStoryboard = this.Resources["ExplorePulseStoryboard"] as Storyboard;
            _cardHoverInStoryboard = this.Resources["CardHoverInStoryboard"] as Storyboard;
            _cardHoverOutStoryboard = this.Resources["CardHoverOutStoryboard"] as Storyboard;
            _searchFocusConnectorStoryboard = this.Resources["SearchFocusConnectorStoryboard"] as Storyboard;
            
            VM.ChatMessages.CollectionChanged += ChatMessages_CollectionChanged;
            VM.PropertyChanged += VM_PropertyChanged;
            VM.RelativeProgress = rbar;
            VM.FlipCardCallback = FlipCard;
        }
        
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            
            await VM.LoadAsync();
            
            _imageRevealStoryboard?.Begin();
            _explorePulseStoryboard?.Begin();
        }
        
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }
        
        private void AICocktailsEssentialsPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= AICocktailsEssentialsPage_Loaded;
        }
        
        private void AICocktailsEssentialsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= AICocktailsEssentialsPage_Unloaded;
            
            VM.ChatMessages.CollectionChanged -= ChatMessages_CollectionChanged;
            VM.PropertyChanged -= VM_PropertyChanged;
            
            _searchDebounceTimer?.Dispose();
            _searchDebounceTimer = null;
            
            StopAllAnimations();
        }
        
        private void StopAllAnimations()
        {
            try
            {
                _cardFlipToBackStoryboard?.Stop();
                _cardFlipToFrontStoryboard?.Stop();
                _imageRevealStoryboard?.Stop();
                _chatOpenStoryboard?.Stop();
                _chatCloseStoryboard?.Stop();
                _exploreExpandStoryboard?.Stop();
                _exploreCollapseStoryboard?.Stop();
                _explorePulseStoryboard?.Stop();
                _cardHoverInStoryboard?.Stop();
                _cardHoverOutStoryboard?.Stop();
                _searchFocusConnectorStoryboard?.Stop();
            }
            catch
            {
            }
        }
        
        private void VM_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(AICocktailsEssentialsPageViewModel.SelectedCocktail):
                    OnSelectedCocktailChanged();
                    break;
                    
                case nameof(AICocktailsEssentialsPageViewModel.IsChatOpen):
                    OnChatOpenChanged();
                    break;
            }
        }
        
        void OnSelectedCocktailChanged()
        {
            _isCardFlipped = false;
            if (VM.SelectedCocktail != null)
            {
                VM.SelectedCocktail.IsFlipped = false;
            }
            if (HeroCardProjection != null)
            {
                HeroCardProjection.RotationY = 0;
            }
            
            _imageRevealStoryboard?.Begin();
        }
        
        void OnChatOpenChanged()
        {
            if (_isChatAnimating)
            {
                return;
            }
            
            try
            {
                _isChatAnimating = true;
                
                if (VM.IsChatOpen)
                {
                    _chatOpenStoryboard?.Begin();
                }
                else
                {
                    _chatCloseStoryboard?.Begin();
                }
            }
            finally
            {
                this.DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, async () =>
                {
                    await Task.Delay(350);
                    _isChatAnimating = false;
                });
            }
        }
        
        public void FlipCard()
        {
            if (VM.SelectedCocktail == null)
            {
                return;
            }

            try
            {
                if (_isCardFlipped)
                {
                    _cardFlipToFrontStoryboard?.Begin();
                    _isCardFlipped = false;
                    VM.SelectedCocktail.IsFlipped = false;
                }
                else
                {
                    _cardFlipToBackStoryboard?.Begin();
                    _isCardFlipped = true;
                    VM.SelectedCocktail.IsFlipped = true;
                }
            }
            catch
            {
            }
        }
        
        private void ExploreCard_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            if (sender is Border border && border.Tag is CocktailItem cocktail)
            {
                VM.SelectedCocktail = cocktail;
                _isCardFlipped = false;
                cocktail.IsFlipped = false;
                if (HeroCardProjection != null)
                {
                    HeroCardProjection.RotationY = 0;
                }
            }
        }
        
        private void ChatTextBox_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Enter && !string.IsNullOrWhiteSpace(VM.UserMessage))
            {
                VM.SendMessageCommand.Execute(null);
                e.Handled = true;
            }
        }
        
        private void ChatMessages_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                this.DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, () =>
                {
                    ScrollChatToBottom();
                });
            }
        }
        
        private void ScrollChatToBottom()
        {
            if (ChatListView != null && VM.ChatMessages.Count > 0)
            {
                ChatListView.ScrollIntoView(VM.ChatMessages[VM.ChatMessages.Count - 1]);
            }
        }
        
        private void ExplorePanel_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            if (!_isExploreExpanded && !_isSearchFocused)
            {
                ExpandExploreSection();
            }
        }

        private void ExplorePanel_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            if (_isExploreExpanded && !_isSearchFocused)
            {
                CollapseExploreSection();
            }
        }

        private void SearchTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            _isSearchFocused = true;
            if (!_isExploreExpanded)
            {
                ExpandExploreSection();
            }
            _searchFocusConnectorStoryboard?.Begin();
        }

        private void SearchTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            _isSearchFocused = false;
            if (string.IsNullOrWhiteSpace(VM.SearchText))
            {
                CollapseExploreSection();
            }
        }

        private void ExpandExploreSection()
        {
            if (_isExploreExpanded) return;
            
            _isExploreExpanded = true;
            VM.IsExploreExpanded = true;
            
            _explorePulseStoryboard?.Stop();
            _exploreExpandStoryboard?.Begin();
        }

        private void CollapseExploreSection()
        {
            if (!_isExploreExpanded) return;
            
            _isExploreExpanded = false;
            VM.IsExploreExpanded = false;
            
            _exploreCollapseStoryboard?.Begin();
            
            this.DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, async () =>
            {
                await Task.Delay(400);
                if (!_isExploreExpanded)
                {
                    _explorePulseStoryboard?.Begin();
                }
            });
        }
        
        private void ExploreCard_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            if (sender is Border border)
            {
                try
                {
                    Storyboard.SetTarget(_cardHoverInStoryboard!, border);
                    _cardHoverInStoryboard?.Begin();
                }
                catch
                {
                }
            }
        }

        private void ExploreCard_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            if (sender is Border border)
            {
                try
                {
                    Storyboard.SetTarget(_cardHoverOutStoryboard!, border);
                    _cardHoverOutStoryboard?.Begin();
                }
                catch
                {
                }
            }
        }
    }
}
