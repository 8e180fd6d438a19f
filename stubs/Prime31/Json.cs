// Stand-in for the Prime31 plugins' helpers (Prime31.Json, Prime31.Utils): JSON handed on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace Prime31
{
    public static class Json
    {
        public static string encode(object obj)
        {
            return JsonSerializer.Serialize(obj);
        }

        /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, numbers long or double; bad JSON gives null.</summary>
        public static object decode(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return toObject(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object toObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        dict[p.Name] = toObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(toObject(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }

    public static class Utils
    {
        /// <summary>Logs the object as JSON.</summary>
        public static void logObject(object obj)
        {
            UnityEngine.Debug.Log(Json.encode(obj));
        }
    }
}
