using System;
using System.Collections.Generic;
using System.Linq;
using dalnefen.ScorpioPlayer.Core.IMDb;
using Microsoft.UI.Xaml.Controls;

namespace TPlayer.Views;

public sealed partial class DLNewPage : Page
{
    public DLNewPageViewModel VM = WhisperUI.IOC.Container.GetInstance<DLNewPageViewModel>();

    public DLNewPage()
    {
        InitializeComponent();
    }

    private async void AutoSuggestBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
        {
            object result = null;
            if (!string.IsNullOrEmpty(AutoSuggestBox.Text))
            {
                if (!(result is IEnumerable<object> { } objects && objects.Any()))
                {
                    string[] results = await IMDbService.TryGetSuggestAsync(AutoSuggestBox.Text);
                    if (!results.IsEmptyItems())
                    {
                        sender.DisplayMemberPath = string.Empty;
                        result = results;
                    }
                }
            }
            sender.ItemsSource = result;
        }
    }
    private void AutoSuggestBox_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
    {
        if (args.SelectedItem is string result)
        {
            sender.Text = result;
        }
    }
    private async void AutoSuggestBox_QuerySubmitted(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
    {
        if (args.ChosenSuggestion is null)
        {
            await VM.SearchOnUI(sender.Text);
        }
        else if (args.ChosenSuggestion is string result)
        {
            await VM.SearchOnUI(result);
        }
    }
}
