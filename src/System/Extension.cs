using System.Linq;
using System.Text.Json;
using Microsoft.UI.Xaml.Media;
using Windows.UI;

namespace System
{
    public static class systemextension
    {
        public static T FromJSONObjectEX<T>(this string jsonStr)
        {
            var jsonPropertyOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = false };
            return JsonSerializer.Deserialize<T>(jsonStr, jsonPropertyOptions);
        }

        public static string ToJSONStringEX<T>(this T obj)
        {
            return JsonSerializer.Serialize(obj);
        }

        public static Brush ToBrush(this string p)
        {
            string text = p.Trim('#');
            byte r = byte.Parse(new string(text.Take(2).ToArray()), Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(new string(text.Skip(2).Take(2).ToArray()), Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(new string(text.Skip(4).Take(2).ToArray()), Globalization.NumberStyles.HexNumber);
            return new SolidColorBrush(new global::Windows.UI.Color() { R = r, B = b, G = g, A = 200 });
        }
    }
}
