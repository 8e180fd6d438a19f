// Stand-in for the LitJson fork's extra writer and mapper calls (WriteProperty, WriteFloatDict, ToJson with pretty print), over the LitJson 0.19.0 package.
using System.Collections.Generic;

namespace LitJson.Extensions
{
    public static class JsonWriterExtensions
    {
        public static void WriteProperty(this JsonWriter writer, string name, float value)
        {
            writer.WritePropertyName(name);
            writer.Write(value);
        }

        public static void WriteProperty(this JsonWriter writer, string name, int value)
        {
            writer.WritePropertyName(name);
            writer.Write(value);
        }

        public static void WriteProperty(this JsonWriter writer, string name, long value)
        {
            writer.WritePropertyName(name);
            writer.Write(value);
        }

        /// <summary>Writes the dictionary as one object, a property per key.</summary>
        public static void WriteFloatDict(this JsonWriter writer, Dictionary<string, float> dict)
        {
            writer.WriteObjectStart();
            foreach (KeyValuePair<string, float> pair in dict)
                writer.WriteProperty(pair.Key, pair.Value);
            writer.WriteObjectEnd();
        }

        extension(JsonMapper)
        {
            /// <summary>JsonMapper.ToJson(obj), indented when prettyPrint is set.</summary>
            public static string ToJson(object obj, bool prettyPrint)
            {
                var writer = new JsonWriter();
                writer.PrettyPrint = prettyPrint;
                JsonMapper.ToJson(obj, writer);
                return writer.ToString();
            }
        }
    }
}
