/*
 * Converts JSON text to plain data objects and back using System.Text.Json. Parse and LaxParse
 * both go through parse, which builds a JsonDocument and walks it recursively in toObject.
 * LaxParse first rewrites single-quoted strings as double-quoted ones, then passes options that
 * skip comments and allow trailing commas. A result that is not a T gives default(T) instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace gs.data
{
	/// <summary>
	/// JSON text to and from plain data: Dictionary&lt;string, object&gt;, List&lt;object&gt;, long,
	/// double, bool, string and null. Text that is not JSON throws ArgumentException.
	/// </summary>
	public static class JSON
	{
		private static readonly JsonSerializerOptions _writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static T Parse<T>(string json)
		{
			object value = parse(json, new JsonDocumentOptions());
			// A type mismatch, e.g. Parse<string> of "[1]", gives null rather than an
			// InvalidCastException.
			return value is T ? (T)value : default(T);
		}

		/// <summary>
		/// Also takes single-quoted strings, comments and trailing commas.
		/// </summary>
		public static T LaxParse<T>(string json)
		{
			StringBuilder sb = new StringBuilder(json.Length);
			// Holds the character that opened the current string, or '\0' when outside any string.
			char quote = '\0';
			for (int i = 0; i < json.Length; i++)
			{
				char c = json[i];
				if (quote != '\0' && c == '\\' && i + 1 < json.Length)
				{
					// \' is no JSON escape: it becomes a plain quote.
					i++;
					// Other escapes keep their backslash, so in 'a\nb' the \n passes through
					// unchanged.
					sb.Append(json[i] == '\'' ? "'" : "\\" + json[i]);
				}
				else if (quote == '\0' && (c == '\'' || c == '"'))
				{
					quote = c;
					sb.Append('"');
				}
				else if (c == quote)
				{
					quote = '\0';
					sb.Append('"');
				}
				else
				{
					// A double quote inside a single-quoted string is escaped to stay in the
					// string: 'say "hi"' becomes "say \"hi\"".
					sb.Append(quote == '\'' && c == '"' ? "\\\"" : c.ToString());
				}
			}
			object value = parse(sb.ToString(), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			return value is T ? (T)value : default(T);
		}

		public static string Stringify(object value)
		{
			return JsonSerializer.Serialize<object>(value, _writeOptions);
		}

		private static object parse(string json, JsonDocumentOptions options)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json, options))
				{
					// toObject copies every value into new objects, so nothing still refers to the
					// document once using disposes it.
					return toObject(doc.RootElement);
				}
			}
			catch (JsonException e)
			{
				// The JsonException is kept as the inner exception.
				throw new ArgumentException("Invalid JSON: " + e.Message, e);
			}
		}

		private static object toObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> obj = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						// A repeated property name keeps its last value, since the indexer
						// overwrites.
						obj[p.Name] = toObject(p.Value);
					}
					return obj;
				case JsonValueKind.Array:
					List<object> arr = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
					{
						arr.Add(toObject(item));
					}
					return arr;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long n;
					// Whole numbers within long range become long, e.g. 42 gives 42L; a number
					// such as 1.5 becomes double.
					return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					// Of a parsed document, only JSON null reaches here.
					return null;
			}
		}
	}
}
