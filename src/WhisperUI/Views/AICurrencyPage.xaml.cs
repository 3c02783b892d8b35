using System.Collections.Specialized;
using System.Linq;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Windows.System;
using Windows.UI.Core;
using WhisperUI.Models;
using DispatcherQueuePriority = Microsoft.UI.Dispatching.DispatcherQueuePriority;

namespace WhisperUI
{
    public sealed partial class AICurrencyPage : Page
    {
        private const int OemPlusKey = 187;
        private const int OemMinusKey = 189;
        private const int OemPeriodKey = 190;
        private const int OemSlashKey = 191;

        private CurrencyRowItem _selectedCurrency;
        private Border _selectedIndicator;

        public AICurrencyPageViewModel VM = IOC.Container.GetInstance<AICurrencyPageViewModel>();

        public AICurrencyPage()
        {
            InitializeComponent();
            VM.ChatMessages.CollectionChanged += ChatMessages_CollectionChanged;
        }

        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            await VM.LoadAsync();
            if (VM.DisplayedCurrencies.Count > 0)
            {
                int selectedIndex = 0;
                if (!string.IsNullOrEmpty(VM.LastSelectedCurrencyCode))
                {
                    CurrencyRowItem lastSelected = VM.DisplayedCurrencies.FirstOrDefault(c => c.Code == VM.LastSelectedCurrencyCode);
                    if (lastSelected != null)
                    {
                        selectedIndex = VM.DisplayedCurrencies.IndexOf(lastSelected);
                    }
                }
                int finalIndex = selectedIndex;
                DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Normal, () =>
                {
                    CurrencyListView.SelectedIndex = finalIndex;
                });
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.DataContext is CurrencyRowItem item)
            {
                VM.RemoveCurrencyCommand.Execute(item);
            }
        }

        private void CurrencyListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_selectedIndicator != null)
            {
                _selectedIndicator.Visibility = Visibility.Collapsed;
            }
            if (_selectedCurrency != null)
            {
                _selectedCurrency.IsSelected = false;
            }

            if (CurrencyListView.SelectedItem is CurrencyRowItem item)
            {
                _selectedCurrency = item;
                _selectedCurrency.IsSelected = true;
                VM.LastSelectedCurrencyCode = item.Code;
                VM.SaveDisplayedCurrenciesAsync();

                if (CurrencyListView.ContainerFromItem(item) is ListViewItem container)
                {
                    _selectedIndicator = FindSelectionIndicator(container);
                    if (_selectedIndicator != null)
                    {
                        _selectedIndicator.Visibility = Visibility.Visible;
                        (_selectedIndicator.Resources["BlinkAnimation"] as Storyboard)?.Begin();
                    }
                }
            }
            else
            {
                _selectedCurrency = null;
            }
        }

        private Border FindSelectionIndicator(ListViewItem container)
        {
            ContentPresenter presenter = FindVisualChild<ContentPresenter>(container);
            if (presenter != null)
            {
                Border rootBorder = FindVisualChild<Border>(presenter);
                if (rootBorder != null && rootBorder.Child is Grid rootGrid)
                {
                    foreach (UIElement child in rootGrid.Children)
                    {
                        if (child is Grid innerGrid)
                        {
                            foreach (UIElement innerChild in innerGrid.Children)
                            {
                                if (innerChild is Border border && border.Name == "SelectionIndicator")
                                {
                                    return border;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                {
                    return match;
                }
                T descendant = FindVisualChild<T>(child);
                if (descendant != null)
                {
                    return descendant;
                }
            }
            return default;
        }

        private void KeypadButton_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedCurrency == null)
            {
                return;
            }
            if (sender is Button button)
            {
                string key = button.Tag as string ?? button.Content?.ToString();
                if (key == "Delete")
                {
                    if (!string.IsNullOrEmpty(_selectedCurrency.Amount))
                    {
                        _selectedCurrency.Amount = _selectedCurrency.Amount.Substring(0, _selectedCurrency.Amount.Length - 1);
                    }
                }
                else if (!string.IsNullOrEmpty(key))
                {
                    _selectedCurrency.Amount += key;
                }
            }
        }

        private void Page_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (_selectedCurrency == null || e.OriginalSource is TextBox)
            {
                return;
            }

            VirtualKey key = e.Key;
            bool shiftDown = InputKeyboardSource.GetKeyStateForCurrentThread(VirtualKey.Shift).HasFlag(CoreVirtualKeyStates.Down);

            if ((int)key == OemPlusKey & shiftDown)
            {
                _selectedCurrency.Amount += "+";
                e.Handled = true;
                return;
            }
            if (key == VirtualKey.Add)
            {
                _selectedCurrency.Amount += "+";
                e.Handled = true;
                return;
            }
            if (key == VirtualKey.Number8 & shiftDown)
            {
                _selectedCurrency.Amount += "*";
                e.Handled = true;
                return;
            }
            if (key == VirtualKey.Multiply)
            {
                _selectedCurrency.Amount += "*";
                e.Handled = true;
                return;
            }
            if (key == VirtualKey.X)
            {
                _selectedCurrency.Amount += "*";
                e.Handled = true;
                return;
            }
            if ((int)key == OemSlashKey)
            {
                _selectedCurrency.Amount += "/";
                e.Handled = true;
                return;
            }
            if (key == VirtualKey.Divide)
            {
                _selectedCurrency.Amount += "/";
                e.Handled = true;
                return;
            }
            if ((int)key == OemMinusKey)
            {
                _selectedCurrency.Amount += "-";
                e.Handled = true;
                return;
            }
            if (key == VirtualKey.Subtract)
            {
                _selectedCurrency.Amount += "-";
                e.Handled = true;
                return;
            }
            if (key >= VirtualKey.Number0 && key <= VirtualKey.Number9 || key >= VirtualKey.NumberPad0 && key <= VirtualKey.NumberPad9)
            {
                string digit = key >= VirtualKey.NumberPad0 ? (key - VirtualKey.NumberPad0).ToString() : (key - VirtualKey.Number0).ToString();
                _selectedCurrency.Amount += digit;
                e.Handled = true;
                return;
            }
            if (key == VirtualKey.Decimal || (int)key == OemPeriodKey)
            {
                _selectedCurrency.Amount += ".";
                e.Handled = true;
                return;
            }
            if (key == VirtualKey.Back)
            {
                if (!string.IsNullOrEmpty(_selectedCurrency.Amount))
                {
                    _selectedCurrency.Amount = _selectedCurrency.Amount.Substring(0, _selectedCurrency.Amount.Length - 1);
                }
                e.Handled = true;
                return;
            }
            if (key == VirtualKey.Delete)
            {
                _selectedCurrency.Amount = "";
                e.Handled = true;
                return;
            }
            if (key == VirtualKey.Enter)
            {
                int index = VM.DisplayedCurrencies.IndexOf(_selectedCurrency);
                if (index >= 0 && index < VM.DisplayedCurrencies.Count - 1)
                {
                    CurrencyListView.SelectedIndex = index + 1;
                }
                e.Handled = true;
            }
        }

        private void ChatTextBox_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter && !string.IsNullOrWhiteSpace(VM.UserMessage))
            {
                VM.SendMessageCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void ChatMessages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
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
    }
}
