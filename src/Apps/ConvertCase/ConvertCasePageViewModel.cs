/*
 * Holds an editable text and commands that rewrite it in place. Convert wraps a string function in
 * a command: the function gets the current text, with null read as empty, and its result is stored
 * back in InputText. ReplaceCharacters applies the custom regular expression and then handles
 * newlines, tabs and spaces, each through a pair of tick boxes and a replacement string. Copy puts
 * the text on the clipboard and turns IsCopyButtonGreen on for two seconds; Download asks for a
 * save path and writes the text there. Any change to InputText also raises CanCopyToClipboard.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using dalnefen.Toolkit14;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI;

/// <summary>Converts the text's case, replaces characters, copies and saves it.</summary>
public class ConvertCasePageViewModel : ViewModelBase
{
    /// <summary>
    /// Compared case-insensitively, so "The" and "THE" both count; only ToTitleCase uses this set.
    /// </summary>
    static readonly HashSet<string> SmallWords = new(StringComparer.OrdinalIgnoreCase)
    {
        "a", "an", "the", "and", "but", "or", "nor", "for", "so", "yet", "as", "at", "by", "in", "of", "off", "on", "per", "to", "up", "via",
    };

    string _inputText = string.Empty;
    bool _isCopyButtonGreen;
    /// <summary>
    /// Each whitespace replacement starts as a single space.
    /// </summary>
    string _customReplaceText, _customReplacementText, _newlineReplacement = " ", _tabReplacement = " ", _spaceReplacement = " ";
    bool _replaceNewlineClusters, _replaceNewlines, _replaceTabClusters, _replaceTabs, _replaceSpaceClusters, _replaceSpaces;

    public ConvertCasePageViewModel()
    {
        SentenceCaseCommand = Convert(ToSentenceCase);
        LowerCaseCommand = Convert(t => t.ToLower(CultureInfo.CurrentCulture));
        UpperCaseCommand = Convert(t => t.ToUpper(CultureInfo.CurrentCulture));
        CapitalizedCaseCommand = Convert(ToCapitalizedCase);
        AlternatingCaseCommand = Convert(ToAlternatingCase);
        TitleCaseCommand = Convert(ToTitleCase);
        InverseCaseCommand = Convert(ToInverseCase);
        ReplaceCharactersCommand = Convert(ReplaceCharacters);
        ClearTextCommand = new SimpleCommand(_ => InputText = string.Empty);
        CopyToClipboardCommand = new SimpleCommand(async _ =>
        {
            var package = new DataPackage();
            package.SetText(InputText);
            Clipboard.SetContent(package);
            // A second click within the two seconds lets the first delay end and turn the colour
            // off early.
            IsCopyButtonGreen = true;
            await Task.Delay(TimeSpan.FromSeconds(2));
            IsCopyButtonGreen = false;
        });
        DownloadTextCommand = new SimpleCommand(async _ =>
        {
            var path = await GlobalApp.PickSavePathAsync("text", "Text", ".txt");
            // A cancelled picker returns null, and nothing is written.
            if (path == null) return;
            using (MakeBusy())
                await File.WriteAllTextAsync(path, InputText);
        });
    }

    /// <summary>
    /// Null text becomes empty before conversion, so each converter can assume a non-null string.
    /// </summary>
    SimpleCommand Convert(Func<string, string> convert) => new(_ => InputText = convert(InputText ?? string.Empty));

    public SimpleCommand SentenceCaseCommand { get; }
    public SimpleCommand LowerCaseCommand { get; }
    public SimpleCommand UpperCaseCommand { get; }
    public SimpleCommand CapitalizedCaseCommand { get; }
    public SimpleCommand AlternatingCaseCommand { get; }
    public SimpleCommand TitleCaseCommand { get; }
    public SimpleCommand InverseCaseCommand { get; }
    public SimpleCommand ReplaceCharactersCommand { get; }
    public SimpleCommand ClearTextCommand { get; }
    public SimpleCommand CopyToClipboardCommand { get; }
    public SimpleCommand DownloadTextCommand { get; }

    public string InputText
    {
        get => _inputText;
        set
        {
            // CanCopyToClipboard is raised only when Set reports that the value changed.
            if (Set(ref _inputText, value)) RaisePropertyChanged(nameof(CanCopyToClipboard));
        }
    }

    public bool CanCopyToClipboard => !string.IsNullOrEmpty(InputText);

    public bool IsCopyButtonGreen { get => _isCopyButtonGreen; set => Set(ref _isCopyButtonGreen, value); }

    /// <summary>A regular expression (multiline) and what its matches become.</summary>
    public string CustomReplaceText { get => _customReplaceText; set => Set(ref _customReplaceText, value); }
    public string CustomReplacementText { get => _customReplacementText; set => Set(ref _customReplacementText, value); }

    public bool ReplaceNewlineClusters { get => _replaceNewlineClusters; set => Set(ref _replaceNewlineClusters, value); }
    public bool ReplaceNewlines { get => _replaceNewlines; set => Set(ref _replaceNewlines, value); }
    public string NewlineReplacement { get => _newlineReplacement; set => Set(ref _newlineReplacement, value); }
    public bool ReplaceTabClusters { get => _replaceTabClusters; set => Set(ref _replaceTabClusters, value); }
    public bool ReplaceTabs { get => _replaceTabs; set => Set(ref _replaceTabs, value); }
    public string TabReplacement { get => _tabReplacement; set => Set(ref _tabReplacement, value); }
    public bool ReplaceSpaceClusters { get => _replaceSpaceClusters; set => Set(ref _replaceSpaceClusters, value); }
    public bool ReplaceSpaces { get => _replaceSpaces; set => Set(ref _replaceSpaces, value); }
    public string SpaceReplacement { get => _spaceReplacement; set => Set(ref _spaceReplacement, value); }

    /// <summary>The custom regex first (an invalid one changes nothing); then each kind of whitespace: a cluster
    /// becomes one, and each one the replacement when its box is ticked.</summary>
    string ReplaceCharacters(string text)
    {
        if (!string.IsNullOrEmpty(CustomReplaceText))
        {
            // Multiline makes ^ and $ match at each line, so "^\s+" strips leading whitespace from
            // every line. A null replacement becomes empty, and an invalid pattern throws
            // ArgumentException, which is ignored.
            try { text = Regex.Replace(text, CustomReplaceText, CustomReplacementText ?? string.Empty, RegexOptions.Multiline); }
            catch (ArgumentException) { }
        }
        // Newlines come first, then tabs, then spaces. The pattern tries \r\n before \r or \n, so
        // a Windows line break counts as one newline.
        text = Replace(text, @"\r\n|\r|\n", "\n", ReplaceNewlineClusters, ReplaceNewlines, NewlineReplacement);
        text = Replace(text, @"\t", "\t", ReplaceTabClusters, ReplaceTabs, TabReplacement);
        return Replace(text, @" ", " ", ReplaceSpaceClusters, ReplaceSpaces, SpaceReplacement);
    }

    /// <summary>
    /// Four cases: neither box ticked returns the text unchanged; clusters only collapses each run
    /// to a single one, e.g. "a\r\n\r\nb" becomes "a\nb"; replace only swaps each occurrence; both
    /// turn each whole run into one replacement, e.g. "a   b" with "_" becomes "a_b".
    /// </summary>
    static string Replace(string text, string one, string single, bool clusters, bool replace, string replacement)
    {
        if (!clusters && !replace) return text;
        // The replacement is a regex replacement pattern, so a "$" in it is read as a
        // substitution, not as literal text.
        return Regex.Replace(text, clusters ? $"(?:{one})+" : one, replace ? replacement ?? string.Empty : single);
    }

    /// <summary>
    /// Lowercases everything, then uppercases the first letter at the start and after '.', '!', '?'
    /// or a newline, e.g. "hello. WORLD" becomes "Hello. World".
    /// </summary>
    static string ToSentenceCase(string text)
    {
        var result = new StringBuilder(text.Length);
        var startOfSentence = true;
        foreach (var c in text.ToLower(CultureInfo.CurrentCulture))
        {
            result.Append(startOfSentence && char.IsLetter(c) ? char.ToUpper(c, CultureInfo.CurrentCulture) : c);
            // Digits, spaces and other marks leave the flag unchanged, so "1st" at the start
            // becomes "1St".
            if (char.IsLetter(c)) startOfSentence = false;
            else if (c is '.' or '!' or '?' or '\n') startOfSentence = true;
        }
        return result.ToString();
    }

    /// <summary>
    /// \b before a letter also matches after an apostrophe, so "don't" becomes "Don'T".
    /// </summary>
    static string ToCapitalizedCase(string text) =>
        Regex.Replace(text.ToLower(CultureInfo.CurrentCulture), @"\b\p{L}", m => m.Value.ToUpper(CultureInfo.CurrentCulture));

    /// <summary>Every word capitalized but the small ones, which stay lower unless first or last.</summary>
    static string ToTitleCase(string text)
    {
        // A word is a letter followed by letters or apostrophes, so "don't" stays one word; Index
        // points into the original text and is applied to the lowercased copy.
        var words = Regex.Matches(text, @"\p{L}[\p{L}'’]*").ToList();
        var result = new StringBuilder(text.ToLower(CultureInfo.CurrentCulture));
        for (int i = 0; i < words.Count; i++)
            if (i == 0 || i == words.Count - 1 || !SmallWords.Contains(words[i].Value))
                result[words[i].Index] = char.ToUpper(result[words[i].Index], CultureInfo.CurrentCulture);
        return result.ToString();
    }

    static string ToAlternatingCase(string text)
    {
        var result = new StringBuilder(text.Length);
        // Starts lower and flips only on letters, across words, so "hello world" becomes "hElLo
        // WoRlD".
        var upper = false;
        foreach (var c in text)
        {
            if (!char.IsLetter(c)) { result.Append(c); continue; }
            result.Append(upper ? char.ToUpper(c, CultureInfo.CurrentCulture) : char.ToLower(c, CultureInfo.CurrentCulture));
            upper = !upper;
        }
        return result.ToString();
    }

    /// <summary>
    /// Characters that are not upper case go through ToUpper, so digits and punctuation pass
    /// through unchanged.
    /// </summary>
    static string ToInverseCase(string text) =>
        string.Concat(text.Select(c => char.IsUpper(c) ? char.ToLower(c, CultureInfo.CurrentCulture) : char.ToUpper(c, CultureInfo.CurrentCulture)));
}
