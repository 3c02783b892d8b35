using System.Collections;
using Newtonsoft.Json;

namespace System;

/// <summary>Helpers the whole suite calls as extension methods.</summary>
public static partial class CommonExtensions
{
    public static bool IsNotEmptyItems(this string value) => !string.IsNullOrEmpty(value);

    public static bool IsEmptyItems(this string value) => string.IsNullOrEmpty(value);

    public static bool IsNotEmptyItems(this IEnumerable items) => items != null && items.GetEnumerator().MoveNext();

    public static bool IsEmptyItems(this IEnumerable items) => !items.IsNotEmptyItems();

    /// <summary>The value, or the fallback when the value is empty.</summary>
    public static string IfEmptyUse(this string value, string fallback) => string.IsNullOrEmpty(value) ? fallback : value;

    public static T FromJSONObject<T>(this string json) => JsonConvert.DeserializeObject<T>(json);

    public static string ToJSONString(this object value) => JsonConvert.SerializeObject(value);

    public static byte[] FromBase64ToBytes(this string base64) => Convert.FromBase64String(base64);

    /// <summary>A hexadecimal code point such as "E8FB" as its character.</summary>
    public static string ToUnicode(this string hex) => char.ConvertFromUtf32(Convert.ToInt32(hex, 16));

    public static string Translate(this string key) => WhisperUI.Extension.Translate(key);

    public static string Translate(this object key) => WhisperUI.Extension.Translate(key?.ToString());
}
