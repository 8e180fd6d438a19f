/*
 * Registers LitJson converters for Unity value types once per process. Register is guarded by a
 * flag and also runs from the static constructor, so the first touch of this class installs
 * everything and later calls return at once. It writes Type as its full name and reads it back
 * from a string, and writes vectors, quaternions, colours, bounds and rectangles as JSON objects
 * with one property per component.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using LitJson.Extensions;

namespace LitJson
{
	public static class UnityTypeBindings
	{
		/// <summary>
		/// Guards against registering converters twice.
		/// </summary>
		private static bool registered = false;

		/// <summary>
		/// Runs the first time the class is accessed, so an explicit Register call afterwards does
		/// nothing.
		/// </summary>
		static UnityTypeBindings()
		{
			Register();
		}

		public static void Register()
		{
			if (registered)
				return;

			registered = true;
			JsonMemberAttributes.Register();

			JsonMapper.RegisterExporter<Type>((v, w) => w.Write(v.FullName));

			// Type.GetType with a bare full name resolves only types in the calling assembly or
			// the core library. Otherwise it returns null.
			JsonMapper.RegisterImporter<string, Type>((s) => Type.GetType(s));

			// The vector writers are kept as local delegates so that the Bounds exporter can reuse
			// writeVector3 in the middle of its own object.
			Action<Vector2, JsonWriter> writeVector2 = (v,w) =>
			{
				w.WriteObjectStart();
				w.WriteProperty("x", v.x);
				w.WriteProperty("y", v.y);
				w.WriteObjectEnd();
			};
			JsonMapper.RegisterExporter<Vector2>((v, w) => writeVector2(v, w));

			Action<Vector2Int, JsonWriter> writeVector2Int = (v, w) =>
			{
				w.WriteObjectStart();
				w.WriteProperty("x", v.x);
				w.WriteProperty("y", v.y);
				w.WriteObjectEnd();
			};
			JsonMapper.RegisterExporter<Vector2Int>((v, w) => writeVector2Int(v, w));

			Action<Vector3, JsonWriter> writeVector3 = (v, w) =>
			{
				w.WriteObjectStart();
				w.WriteProperty("x", v.x);
				w.WriteProperty("y", v.y);
				w.WriteProperty("z", v.z);
				w.WriteObjectEnd();
			};
			JsonMapper.RegisterExporter<Vector3>((v, w) => writeVector3(v, w));

			JsonMapper.RegisterExporter<Vector4>((v, w) =>
			{
				w.WriteObjectStart();
				w.WriteProperty("x", v.x);
				w.WriteProperty("y", v.y);
				w.WriteProperty("z", v.z);
				w.WriteProperty("w", v.w);
				w.WriteObjectEnd();
			});

			JsonMapper.RegisterExporter<Quaternion>((v, w) =>
			{
				w.WriteObjectStart();
				w.WriteProperty("x", v.x);
				w.WriteProperty("y", v.y);
				w.WriteProperty("z", v.z);
				w.WriteProperty("w", v.w);
				w.WriteObjectEnd();
			});

			JsonMapper.RegisterExporter<Color>((v, w) =>
			{
				w.WriteObjectStart();
				w.WriteProperty("r", v.r);
				w.WriteProperty("g", v.g);
				w.WriteProperty("b", v.b);
				w.WriteProperty("a", v.a);
				w.WriteObjectEnd();
			});

			JsonMapper.RegisterExporter<Color32>((v, w) =>
			{
				w.WriteObjectStart();
				// The casts write each byte channel as an integer from 0 to 255, while Color
				// writes floats.
				w.WriteProperty("r", (long)v.r);
				w.WriteProperty("g", (long)v.g);
				w.WriteProperty("b", (long)v.b);
				w.WriteProperty("a", (long)v.a);
				w.WriteObjectEnd();
			});

			// Produces nested objects, such as {"center":{"x":..,"y":..,"z":..},"size":{..}}.
			JsonMapper.RegisterExporter<Bounds>((v, w) =>
			{
				w.WriteObjectStart();
				w.WritePropertyName("center");
				writeVector3(v.center, w);
				w.WritePropertyName("size");
				writeVector3(v.size, w);
				w.WriteObjectEnd();
			});

			JsonMapper.RegisterExporter<Rect>((v, w) =>
			{
				w.WriteObjectStart();
				w.WriteProperty("x", v.x);
				w.WriteProperty("y", v.y);
				w.WriteProperty("width", v.width);
				w.WriteProperty("height", v.height);
				w.WriteObjectEnd();
			});

			JsonMapper.RegisterExporter<RectOffset>((v, w) =>
			{
				w.WriteObjectStart();
				w.WriteProperty("top", v.top);
				w.WriteProperty("left", v.left);
				w.WriteProperty("bottom", v.bottom);
				w.WriteProperty("right", v.right);
				w.WriteObjectEnd();
			});

		}
	}
}
