namespace System;

public static partial class MoviesExtensions
{
    /// <summary>The object the JSON holds, or the fallback when the JSON is empty or not of that shape.</summary>
    public static T FromJSONObject<T>(this string json, T fallback)
    {
        try
        {
            return string.IsNullOrEmpty(json) ? fallback : Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json) ?? fallback;
        }
        catch (Newtonsoft.Json.JsonException)
        {
            return fallback;
        }
    }

    /// <summary>At most the first length characters, "..." marking a cut.</summary>
    public static string TakeStringEX(this string text, int length) =>
        text == null || text.Length <= length ? text : text[..length] + "...";

    /// <summary>The text's UTF-8 bytes as base64.</summary>
    public static string ToBase64(this string text) => Convert.ToBase64String(Text.Encoding.UTF8.GetBytes(text ?? ""));
}
