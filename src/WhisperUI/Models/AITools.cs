/*
 * Holds the item view models of a cocktail catalogue and a currency converter, plus two plain chat
 * message records. The view models keep their UI state (flip, selection, visibility, typed amount)
 * in backing fields and report changes through Set. Display texts such as the ingredient list, the
 * count and the opacity are computed on each read.
 */
using dalnefen.Toolkit14;

namespace WhisperUI.Models;

/// <summary>A cocktail of the catalogue shipped with the app (Pages/cocktails.json).</summary>
public class CocktailItem : ViewModelBase
{
    /// <summary>
    /// _isVisible starts true so every cocktail shows until a search hides it.
    /// </summary>
    bool _isFlipped, _isSelected, _isVisible = true;

    public string Title { get; set; }
    public string FrontHorizontalImage { get; set; }
    public string BackHorizontalImage { get; set; }
    public List<string> Ingredients { get; set; } = new();
    public string TastingNote { get; set; }
    public string History { get; set; }
    public string Instructions { get; set; }

    /// <summary>
    /// One bulleted line per ingredient; an empty list gives an empty text.
    /// </summary>
    public string IngredientsDisplayText => string.Join("\n", Ingredients.Select(i => "• " + i));
    /// <summary>
    /// The translated resource is a format string whose first placeholder receives the ingredient
    /// count.
    /// </summary>
    public string IngredientCountText => string.Format(WhisperUI.Extension.Translate("Cocktails_IngredientCount"), Ingredients.Count);

    public bool IsFlipped { get => _isFlipped; set => Set(ref _isFlipped, value); }

    public bool IsSelected
    {
        get => _isSelected;
        // Opacity is derived from IsSelected, so it is re-announced only when the selection
        // actually changes: 1 when selected, 0.7 otherwise.
        set { if (Set(ref _isSelected, value)) RaisePropertyChanged(nameof(Opacity)); }
    }

    /// <summary>Whether the search shows it.</summary>
    public bool IsVisible { get => _isVisible; set => Set(ref _isVisible, value); }

    public double Opacity => IsSelected ? 1 : 0.7;
}

public class CocktailChatMessage
{
    public bool IsFromUser { get; set; }
    public string Content { get; set; }
}

/// <summary>A currency of the converter: its code, name, country and symbol, and the amount typed or converted.</summary>
public class CurrencyRowItem : ViewModelBase
{
    bool _isSelected;
    /// <summary>
    /// Starts empty and the setter maps null to empty, so Amount never holds null.
    /// </summary>
    string _amount = "";

    public string Code { get; set; }
    public string Name { get; set; }
    public string Country { get; set; }
    public string Symbol { get; set; }
    public string FlagPath { get; set; }
    public bool IsCrypto { get; set; }

    public bool HasFlag => FlagPath.IsNotEmptyItems();
    /// <summary>
    /// The symbol stands in for the flag exactly when HasFlag is false.
    /// </summary>
    public bool ShowSymbolFallback => !HasFlag;

    public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }

    /// <summary>A number or an expression such as "12+3*2".</summary>
    public string Amount { get => _amount; set => Set(ref _amount, value ?? ""); }
}

public class CurrencyChatMessage
{
    public bool IsFromUser { get; set; }
    public string SenderName { get; set; }
    public string Content { get; set; }
}
