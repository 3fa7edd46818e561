/*
 * Shorthand extensions that read a JSON string into T and write any object as JSON with Json.NET's
 * default settings.
 */
using Newtonsoft.Json;

namespace Dravetix
{
    public static class JsonExtension
    {
        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJson(this object o)
        {
            return JsonConvert.SerializeObject(o);
        }
    }
}
