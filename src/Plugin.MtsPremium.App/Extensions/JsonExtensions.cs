/*
 * Thin Newtonsoft.Json wrappers with default settings, used to write and read order external data.
 */
using Newtonsoft.Json;

namespace Plugin.MtsPremium.App.Extensions
{
    public static class JsonExtensions
    {
        public static string ToJson(this object value, Formatting formatting = Formatting.None) =>
            JsonConvert.SerializeObject(value, formatting);

        public static T FromJson<T>(this string value) => JsonConvert.DeserializeObject<T>(value);
    }
}
