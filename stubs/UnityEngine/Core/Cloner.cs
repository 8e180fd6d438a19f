// Stand-in for the Unity engine's Instantiate: copies an object tree and its components' serialized fields, pointing references inside the tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Assembly Engine = typeof(Object).Assembly;
        static readonly HashSet<Type> Bases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)New(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var objects = new List<GameObject>();
            GameObject root = CopyTree(src, null, map, objects);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            root.name = src.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            if (position != null) root.transform.SetPositionAndRotation(position.Value, rotation.Value);
            foreach (GameObject go in objects)
            {
                go._isAsset = false;
                EngineHost._objects.Add(go);
                foreach (Component c in go._components)
                    if (c is Behaviour b) EngineHost._behaviours.Add(b);
            }
            EngineHost.Refresh(root);
            return (Object)map[original];
        }

        // The objects, transforms and (blank) components of the tree, built as not-yet-live copies.
        static GameObject CopyTree(GameObject src, GameObject parent, Dictionary<object, object> map, List<GameObject> objects)
        {
            var go = new GameObject(src.name, true) { layer = src.layer, tag = src.tag, _activeSelf = src._activeSelf };
            objects.Add(go);
            map[src] = go;
            if (src.transform is RectTransform rt)
            {
                go.AddComponent(typeof(RectTransform));
                ((RectTransform)go.transform).CopyRect(rt);
            }
            go.transform.CopyLocal(src.transform);
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent.transform, false);
            foreach (Component c in src._components)
            {
                if (c is Transform) continue;
                Component copy = go.AddComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
            }
            foreach (Transform child in src.transform._children) CopyTree(child.gameObject, go, map, objects);
            return go;
        }

        // Copies the fields the engine would serialize: public or [SerializeField] ones of the game's types, all but delegates of the engine's own.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && !Bases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serializable(f.FieldType) || (t.Assembly == Engine ? f.IsNotSerialized : !Kept(f))) continue;
                    object v = CopyValue(f.GetValue(src), map, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null field of a [Serializable] class stays null in the copy, while Unity's
            // serializer has no null for such classes and gives the clone a new instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object copy) ? copy : o;
            Type t = v.GetType();
            // A struct is copied whole, non-serialized fields included. Unity copies only the
            // serialized fields of a [Serializable] struct and does not copy other structs at all.
            if (t.IsValueType || v is string) return v;
            if (depth > 10) return Skip;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Unskip(CopyValue(a.GetValue(i), map, depth + 1)), i);
                return na;
            }
            if (v is IList list)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in list) nl.Add(Unskip(CopyValue(e, map, depth + 1)));
                return nl;
            }
            // The copy takes the value's runtime type, so a subclass held in a base-typed field
            // stays a subclass. Without [SerializeReference], Unity rebuilds it as the field's
            // declared type.
            object c = New(t);
            CopyFields(v, c, map, depth + 1);
            return c;
        }

        static object Unskip(object v) => v == Skip ? null : v;

        // Whether the engine keeps a field of a game type: public or [SerializeField], neither readonly nor [NonSerialized].
        internal static bool Kept(FieldInfo f) => (f.IsPublic || f.IsDefined(typeof(SerializeFieldAttribute), false)) && !f.IsInitOnly && !f.IsNotSerialized;

        // The item type of an array or a List, else null.
        internal static Type ElementType(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        // Whether the engine would keep a field of this type: values, strings, Objects, arrays and Lists of those, and [Serializable] classes.
        internal static bool Serializable(Type t)
        {
            // By this recursion, nested collections such as List<int[]> or List<List<int>> count
            // as serializable, though Unity does not serialize them.
            if (ElementType(t) is Type item) return Serializable(item);
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly || t.IsInterface || t.IsAbstract) return false;
            return t.IsSerializable || t.Assembly == Engine;
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }
}
