/*
 * Builds a fixed table of subtitle languages, each from a three-letter code, a two-letter code and
 * an English name, once when the class is first used, and exposes it as a list of Language
 * objects.
 */
namespace Subtle.Model
{
    /// <summary>The subtitle languages the subtitle page offers (ISO 639-2 code, ISO 639-1 code, name).</summary>
    public static partial class OSDbConfig
    {
        /// <summary>
        /// Item1 goes to Iso6392, Item2 to Iso6391 and Item3 to LanguageName. Each get returns the
        /// same mutable List, so an entry added or removed by one caller is seen by all.
        /// </summary>
        public static List<Responses.Language> Languages { get; } = new (string, string, string)[]
        {
            ("ara", "ar", "Arabic"), ("chi", "zh", "Chinese"), ("cze", "cs", "Czech"), ("dan", "da", "Danish"),
            ("dut", "nl", "Dutch"), ("eng", "en", "English"), ("fin", "fi", "Finnish"), ("fre", "fr", "French"),
            ("ger", "de", "German"), ("gre", "el", "Greek"), ("heb", "he", "Hebrew"), ("hin", "hi", "Hindi"),
            ("hun", "hu", "Hungarian"), ("ind", "id", "Indonesian"), ("ita", "it", "Italian"), ("jpn", "ja", "Japanese"),
            ("kor", "ko", "Korean"), ("nor", "no", "Norwegian"), ("per", "fa", "Persian"), ("pol", "pl", "Polish"),
            ("por", "pt", "Portuguese"), ("rum", "ro", "Romanian"), ("rus", "ru", "Russian"), ("spa", "es", "Spanish"),
            ("swe", "sv", "Swedish"), ("tha", "th", "Thai"), ("tur", "tr", "Turkish"), ("ukr", "uk", "Ukrainian"),
            ("vie", "vi", "Vietnamese"),
        }.Select(l => new Responses.Language { Iso6392 = l.Item1, Iso6391 = l.Item2, LanguageName = l.Item3 }).ToList();
    }
}

namespace Subtle.Model.Responses
{
    public partial class Language
    {
        /// <summary>
        /// The three-letter codes are the ISO 639-2 bibliographic forms, such as "fre" and "ger",
        /// not "fra" and "deu".
        /// </summary>
        public string Iso6392 { get; set; }
        public string Iso6391 { get; set; }
        public string LanguageName { get; set; }
    }
}
