using System;
using System.Collections;
using System.Collections.Generic;
using gs.data.jxform;

namespace gs.data
{
	/// <summary>
	/// Reads and writes plain data (dictionaries, lists, numbers, strings) by dotted path: "a.b"
	/// is key "b" of the dictionary under key "a". Numbers convert between numeric types on read.
	/// </summary>
	public static class Data
	{
		public static T Get<T>(object obj, string path)
		{
			return Opt<T>(obj, path);
		}

		public static T Get<T>(this IDictionary<string, object> obj, string path)
		{
			return Opt<T>(obj, path);
		}

		public static bool Has(object obj, string path)
		{
			object value;
			return find(obj, path, out value);
		}

		public static bool Has<T>(object obj, string path)
		{
			object value;
			T result;
			return find(obj, path, out value) && tryAs(value, out result);
		}

		public static bool Has<T>(this IDictionary<string, object> obj, string path)
		{
			return Has<T>((object)obj, path);
		}

		public static T Opt<T>(object obj, string path, T def = default(T))
		{
			object value;
			T result;
			return find(obj, path, out value) && tryAs(value, out result) ? result : def;
		}

		public static T Opt<T>(this IDictionary<string, object> obj, string path, T def = default(T))
		{
			return Opt<T>((object)obj, path, def);
		}

		/// <summary>
		/// Missing or non-dictionary steps of the path are replaced by new dictionaries.
		/// </summary>
		public static void Set<T>(object root, string path, T value)
		{
			IDictionary<string, object> obj = (IDictionary<string, object>)root;
			string[] keys = path.Split('.');
			for (int i = 0; i < keys.Length - 1; i++)
			{
				object next;
				if (!obj.TryGetValue(keys[i], out next) || !(next is IDictionary<string, object>))
				{
					next = new Dictionary<string, object>();
					obj[keys[i]] = next;
				}
				obj = (IDictionary<string, object>)next;
			}
			obj[keys[keys.Length - 1]] = value;
		}

		public static void Del(IDictionary<string, object> obj, string path)
		{
			int dot = path.LastIndexOf('.');
			IDictionary<string, object> parent = dot < 0 ? obj : Opt<IDictionary<string, object>>(obj, path.Substring(0, dot));
			if (parent != null)
			{
				parent.Remove(path.Substring(dot + 1));
			}
		}

		/// <summary>
		/// Builds a dictionary from alternating keys and values: Obj("a", 1, "b", 2).
		/// </summary>
		public static Dictionary<string, object> Obj(params object[] keyValues)
		{
			Dictionary<string, object> obj = new Dictionary<string, object>();
			for (int i = 0; i + 1 < keyValues.Length; i += 2)
			{
				obj[(string)keyValues[i]] = keyValues[i + 1];
			}
			return obj;
		}

		/// <summary>
		/// Copies every entry of other into obj, replacing entries with the same key.
		/// </summary>
		public static void AddAll(this IDictionary<string, object> obj, IDictionary<string, object> other)
		{
			foreach (KeyValuePair<string, object> pair in other)
			{
				obj[pair.Key] = pair.Value;
			}
		}

		public static List<object> Arr(params object[] items)
		{
			return new List<object>(items);
		}

		public static IDictionary<string, object> As(object obj)
		{
			return obj as IDictionary<string, object>;
		}

		/// <summary>
		/// Deep copy: dictionaries become Dictionary&lt;string, object&gt; and lists List&lt;object&gt;.
		/// </summary>
		public static IDictionary<string, object> Clone(IDictionary<string, object> obj)
		{
			return (IDictionary<string, object>)clone(obj);
		}

		/// <summary>
		/// The changes that turn from into to, as a list of [op, key, value] entries where op is a
		/// JXformOpType: SET puts a value, DELETE removes a key, RECUR applies a nested delta.
		/// </summary>
		public static IList<object> GetDelta(IDictionary<string, object> from, IDictionary<string, object> to)
		{
			List<object> delta = new List<object>();
			foreach (KeyValuePair<string, object> pair in from)
			{
				if (!to.ContainsKey(pair.Key))
				{
					delta.Add(Arr((int)JXformOpType.DELETE, pair.Key));
				}
			}
			foreach (KeyValuePair<string, object> pair in to)
			{
				object old;
				bool had = from.TryGetValue(pair.Key, out old);
				if (had && old is IDictionary<string, object> && pair.Value is IDictionary<string, object>)
				{
					IList<object> inner = GetDelta((IDictionary<string, object>)old, (IDictionary<string, object>)pair.Value);
					if (inner.Count > 0)
					{
						delta.Add(Arr((int)JXformOpType.RECUR, pair.Key, inner));
					}
				}
				else if (!had || !same(old, pair.Value))
				{
					delta.Add(Arr((int)JXformOpType.SET, pair.Key, clone(pair.Value)));
				}
			}
			return delta;
		}

		/// <summary>
		/// Returns a changed copy; obj itself is left as it is.
		/// </summary>
		public static IDictionary<string, object> ApplyDelta(IDictionary<string, object> obj, IList<object> delta)
		{
			IDictionary<string, object> result = Clone(obj);
			apply(result, delta);
			return result;
		}

		private static void apply(IDictionary<string, object> obj, IList<object> delta)
		{
			foreach (object entry in delta)
			{
				IList<object> op = (IList<object>)entry;
				string key = (string)op[1];
				switch ((JXformOpType)Convert.ToInt32(op[0]))
				{
					case JXformOpType.DELETE:
						obj.Remove(key);
						break;
					case JXformOpType.SET:
						obj[key] = clone(op[2]);
						break;
					case JXformOpType.RECUR:
						IDictionary<string, object> inner = Opt<IDictionary<string, object>>(obj, key) ?? new Dictionary<string, object>();
						apply(inner, (IList<object>)op[2]);
						obj[key] = inner;
						break;
				}
			}
		}

		private static bool same(object a, object b)
		{
			if (a is IDictionary<string, object> && b is IDictionary<string, object>)
			{
				return GetDelta((IDictionary<string, object>)a, (IDictionary<string, object>)b).Count == 0;
			}
			if (a is IList && b is IList && !(a is string))
			{
				IList la = (IList)a, lb = (IList)b;
				bool equal = la.Count == lb.Count;
				for (int i = 0; equal && i < la.Count; i++)
				{
					equal = same(la[i], lb[i]);
				}
				return equal;
			}
			return Equals(a, b);
		}

		private static object clone(object value)
		{
			IDictionary<string, object> dict = value as IDictionary<string, object>;
			if (dict != null)
			{
				Dictionary<string, object> copy = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> pair in dict)
				{
					copy[pair.Key] = clone(pair.Value);
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null)
			{
				List<object> copy = new List<object>();
				foreach (object item in list)
				{
					copy.Add(clone(item));
				}
				return copy;
			}
			return value;
		}

		private static bool find(object obj, string path, out object value)
		{
			value = obj;
			foreach (string key in path.Split('.'))
			{
				IDictionary<string, object> dict = value as IDictionary<string, object>;
				if (dict == null || !dict.TryGetValue(key, out value))
				{
					value = null;
					return false;
				}
			}
			return true;
		}

		private static bool tryAs<T>(object value, out T result)
		{
			result = default(T);
			if (value is T)
			{
				result = (T)value;
				return true;
			}
			// Numbers read as any numeric type, e.g. a stored long as an int.
			bool numeric = value is IConvertible && !(value is string) && !(value is bool) && !(value is char);
			if (numeric && typeof(T).IsPrimitive && typeof(T) != typeof(bool) && typeof(T) != typeof(char))
			{
				result = (T)Convert.ChangeType(value, typeof(T));
				return true;
			}
			return false;
		}
	}
}
