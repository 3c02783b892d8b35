using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System;

public static partial class CommonExtensions
{
    public static string ToJSONString(this object value, bool indented, bool ignoreNull) =>
        JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None,
            new JsonSerializerSettings { NullValueHandling = ignoreNull ? NullValueHandling.Ignore : NullValueHandling.Include });

    public static JObject FromJObject(this string json) => JObject.Parse(json);

    /// <summary>The JSON object, or null when the text is not one.</summary>
    public static JObject TryFromJObject(this string json)
    {
        try { return JObject.Parse(json); }
        catch (JsonException) { return null; }
    }

    /// <summary>The property's value as text (its name in any case), or null.</summary>
    public static string GetStringValue(this JObject json, string name) =>
        json?.GetValue(name, StringComparison.OrdinalIgnoreCase)?.ToString();

    /// <summary>Sets the property, adding it when missing.</summary>
    public static void AddPropertyValue(this JObject json, string name, object value) =>
        json[name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
}
