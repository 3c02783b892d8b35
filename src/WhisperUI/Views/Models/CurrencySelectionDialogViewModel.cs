using dalnefen.Toolkit14;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using WhisperUI.Models;

namespace WhisperUI
{
    /// <summary>
    /// Currency selection dialog view model
    /// </summary>
    public class CurrencySelectionDialogViewModel : ViewModelBase
	{
        #region Functions
        public CurrencySelectionDialogViewModel() : base()
        {
            //执行任务在UI线程（因为需要用到）
            UseLocalDispather = true;
        }
        #endregion

        #region Properties
        public ObservableCollection<CurrencyRowItem> AllCurrencies { get; set; }
        public string SearchText
        {
            get => _searchText;
            set
            {
                Set(ref _searchText, value);
                FilterCurrencies();
            }
        }
        public ObservableCollection<CurrencyRowItem> FrequentlyUsedCurrencies
        {
            get => _frequentlyUsedCurrencies;
            set => Set(ref _frequentlyUsedCurrencies, value);
        }
        public ObservableCollection<CurrencyRowItem> FiatCurrencies
        {
            get => _fiatCurrencies;
            set => Set(ref _fiatCurrencies, value);
        }
        public ObservableCollection<CurrencyRowItem> CryptoCurrencies
        {
            get => _cryptoCurrencies;
            set => Set(ref _cryptoCurrencies, value);
        }
        public List<string> DisplayedCurrencyCodes { get; set; } = new List<string>();
        public List<string> FrequentlyUsedCodes { get; set; } = new List<string>();
        #endregion

        #region Private Fields
        private string _searchText = "";
        private ObservableCollection<CurrencyRowItem> _frequentlyUsedCurrencies = new ObservableCollection<CurrencyRowItem>();
        private ObservableCollection<CurrencyRowItem> _fiatCurrencies = new ObservableCollection<CurrencyRowItem>();
        private ObservableCollection<CurrencyRowItem> _cryptoCurrencies = new ObservableCollection<CurrencyRowItem>();
        private HashSet<string> _selectedCodes = new HashSet<string>();
        #endregion

        #region Methods
        public void Initialize()
        {
            _selectedCodes.Clear();
            foreach (var code in DisplayedCurrencyCodes)
            {
                _selectedCodes.Add(code);
            }
            FilterCurrencies();
        }
        private void FilterCurrencies()
        {
            if (AllCurrencies == null)
            {
                return;
            }

            var searchLower = SearchText?.ToLower() ?? "";

            // 先筛选出符合搜索条件的货币
            var filteredCurrencies = AllCurrencies
                .Where(c => string.IsNullOrEmpty(searchLower) ||
                           c.Code.ToLower().Contains(searchLower) ||
                           c.Name.ToLower().Contains(searchLower) ||
                           c.Country.ToLower().Contains(searchLower))
                .ToList();

            var freqItems = filteredCurrencies
                .Where(c => FrequentlyUsedCodes.Contains(c.Code))
                .ToList();

            FrequentlyUsedCurrencies.Clear();
            foreach (var item in freqItems)
            {
                item.IsSelected = _selectedCodes.Contains(item.Code);
                FrequentlyUsedCurrencies.Add(item);
            }

            var fiatItems = filteredCurrencies
                .Where(c => !c.IsCrypto && c.Code != "XAU" && c.Code != "XAG")
                .OrderBy(c => c.Code)
                .ToList();

            FiatCurrencies.Clear();
            foreach (var item in fiatItems)
            {
                item.IsSelected = _selectedCodes.Contains(item.Code);
                FiatCurrencies.Add(item);
            }

            var cryptoItems = filteredCurrencies
                .Where(c => c.IsCrypto)
                .OrderBy(c => c.Code)
                .ToList();

            CryptoCurrencies.Clear();
            foreach (var item in cryptoItems)
            {
                item.IsSelected = _selectedCodes.Contains(item.Code);
                CryptoCurrencies.Add(item);
            }
        }

        public bool IsCurrencySelected(CurrencyRowItem currency)
        {
            return _selectedCodes.Contains(currency.Code);
        }

        public void ToggleCurrency(CurrencyRowItem currency)
        {
            if (_selectedCodes.Contains(currency.Code))
            {
                _selectedCodes.Remove(currency.Code);
                currency.IsSelected = false;
            }
            else
            {
                _selectedCodes.Add(currency.Code);
                currency.IsSelected = true;
            }
        }

        public List<string> GetSelectedCurrencyCodes()
        {
            // Return currencies in a specific order: first selected frequently used, then the other selected ones
            var result = new List<string>();

            // Add frequently used first
            foreach (var code in FrequentlyUsedCodes)
            {
                if (_selectedCodes.Contains(code))
                    result.Add(code);
            }

            // Add other selected
            foreach (var code in _selectedCodes)
            {
                if (!result.Contains(code))
                    result.Add(code);
            }

            return result;
        }
        #endregion
	}
}
