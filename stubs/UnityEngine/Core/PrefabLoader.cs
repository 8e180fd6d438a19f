// Stand-in for the Unity engine's prefab and ScriptableObject assets: builds them from plain text files under Resources/.
//
// Format of a .prefab (a GameObject tree, kept as an inactive template: Instantiate makes live copies) and of an .asset
// (one ScriptableObject). One statement a line; nesting by indentation; a line starting with # is a comment.
//   object NAME           a GameObject; the first is the root, those indented under an object are its children
//     active = false      the object's own settings: active, layer, tag, position, rotation (Euler angles), scale (local)
//     component TYPE      a component on it, by type name: a game type's full or short name, an engine type's short name
//                         (the full name when a short one is ambiguous); "component RectTransform" makes its Transform one
//       FIELD = VALUE     a field or property (any visibility) of the component, set once the whole tree is built
//   asset TYPE            in an .asset: the ScriptableObject's type; its fields follow, indented, as for a component
// FIELD may reach into nested serializable objects and list or array items: Items[0].Name = "Hat".
// VALUE is read by the field's type:
//   3   2.5   true   Portrait          number, bool, enum value by name ("A, B" for flags)
//   "Some text"  or  Some text         string ("..." takes \" \\ \n escapes)
//   1, 0.5, 0   or   (1, 0.5, 0)       struct (Vector2/3/4, Vector2Int, Color, Quaternion, Rect...): its constructor's arguments
//   [a, b, c]                          array or List; struct items in parentheses, string items quoted
//   @Panel/Play   @                    an object of this prefab by path from the root (@ alone is the root); the field's
//                                      type picks the GameObject, its Transform or its component of that type
//   res:Prefabs/Coin                   another resource (prefab, .asset, data file), loaded as the field's type
//   blank                              a blank placeholder of the field's type (Sprite, Texture2D, AudioClip, Material...;
//                                      a Sprite where the field takes any Object, as a sprite atlas slot does)
//   null
//   @Panel Menu.OnPlay   @ Menu.OnClose(@)   a UnityEvent's call set in the prefab: the component of that type on the object
//                                      by path, its method, and an argument or none ([a, b] for several calls)
// Example, Resources/Menus/Hello.prefab:
//   object Hello
//     component RectTransform
//       sizeDelta = 400, 200
//     component HelloMenu
//       Title = @Panel/Title
//       Speed = 1.5
//       Icons = [blank, res:Textures/Star]
//     object Panel
//       position = 0, -20, 0
//       object Title
//         component UnityEngine.UI.Text
//           text = "Hello"
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static Object Load(string file, string text)
        {
            Object result = null;
            GameObject root = null;
            var stack = new List<(int indent, object node)>();
            var fields = new List<(object target, string path, string value, string where)>();
            string[] lines = text.Split('\n');
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].TrimEnd('\r', ' ', '\t'), body = line.TrimStart();
                string where = file + ":" + (n + 1);
                if (body.Length == 0 || body.StartsWith("#")) continue;
                int indent = line.Length - body.Length;
                while (stack.Count > 0 && stack[^1].indent >= indent) stack.RemoveAt(stack.Count - 1);
                object owner = stack.Count > 0 ? stack[^1].node : null;
                string word = body.Split(' ')[0], rest = body.Substring(word.Length).Trim();
                if (word == "object" && (owner is GameObject || result == null))
                {
                    var go = new GameObject(rest, true);
                    if (owner is GameObject parent) go.transform.SetParent(parent.transform, false);
                    else Resources._cache[file] = result = root = go;
                    stack.Add((indent, go));
                }
                else if (word == "component" && owner is GameObject go)
                    stack.Add((indent, go.AddComponent(FindType(rest, where))));
                else if (word == "asset" && result == null)
                {
                    result = (Object)Cloner.New(FindType(rest, where));
                    result.name = Path.GetFileNameWithoutExtension(file);
                    Resources._cache[file] = result;
                    stack.Add((indent, result));
                }
                else if (body.Contains('=') && owner != null)
                {
                    int eq = body.IndexOf('=');
                    string key = body.Substring(0, eq).Trim(), value = body.Substring(eq + 1).Trim();
                    if (owner is GameObject g) SetObject(g, key, value, where);
                    else fields.Add((owner, key, value, where));
                }
                else throw new FormatException(where + ": cannot read \"" + body + "\"");
            }
            foreach (var f in fields)
            {
                try { Assign(f.target, f.path, f.value, root); }
                catch (Exception e) when (!(e is FormatException)) { throw new FormatException(f.where + ": " + e.Message, e); }
            }
            if (result is ScriptableObject)
            {
                EngineHost.Send(result, "Awake");
                EngineHost.Send(result, "OnEnable");
            }
            return result;
        }

        static void SetObject(GameObject go, string key, string value, string where)
        {
            switch (key)
            {
                case "active": go._activeSelf = bool.Parse(value); break;
                case "layer": go.layer = int.Parse(value); break;
                case "tag": go.tag = value; break;
                case "position": go.transform.localPosition = (Vector3)Parse(value, typeof(Vector3), null); break;
                case "rotation": go.transform.localEulerAngles = (Vector3)Parse(value, typeof(Vector3), null); break;
                case "scale": go.transform.localScale = (Vector3)Parse(value, typeof(Vector3), null); break;
                default: throw new FormatException(where + ": no object setting \"" + key + "\"");
            }
        }

        // Sets target.path (a member, maybe through nested members and [index]es) to the value read by the member's type.
        static void Assign(object target, string path, string value, GameObject root)
        {
            int dot = path.IndexOf('.');
            string head = dot < 0 ? path : path.Substring(0, dot), rest = dot < 0 ? null : path.Substring(dot + 1);
            int index = -1, bracket = head.IndexOf('[');
            if (bracket >= 0)
            {
                index = int.Parse(head.Substring(bracket + 1, head.Length - bracket - 2));
                head = head.Substring(0, bracket);
            }
            MemberInfo member = null;
            for (Type t = target.GetType(); member == null && t != null; t = t.BaseType)
                member = (MemberInfo)t.GetField(head, Members) ?? t.GetProperty(head, Members);
            if (member == null) throw new FormatException(target.GetType().Name + " has no member \"" + head + "\"");
            Type type = member is FieldInfo fi ? fi.FieldType : ((PropertyInfo)member).PropertyType;
            object current = member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)member).GetValue(target);
            object result;
            if (index < 0) result = Value(current, type, rest, value, root);
            else
            {
                Type item = Cloner.ElementType(type);
                IList list = (IList)current ?? (type.IsArray ? Array.CreateInstance(item, 0) : (IList)Activator.CreateInstance(type));
                if (type.IsArray && index >= list.Count)
                {
                    Array grown = Array.CreateInstance(item, index + 1);
                    list.CopyTo(grown, 0);
                    list = grown;
                }
                while (list.Count <= index) list.Add(item.IsValueType ? Activator.CreateInstance(item) : null);
                list[index] = Value(list[index], item, rest, value, root);
                result = list;
            }
            if (member is FieldInfo field) field.SetValue(target, result);
            else ((PropertyInfo)member).SetValue(target, result);
        }

        static object Value(object current, Type type, string rest, string value, GameObject root)
        {
            if (rest == null) return Parse(value, type, root);
            object inner = current ?? Cloner.New(type);
            Assign(inner, rest, value, root);
            return inner;
        }

        static object Parse(string s, Type t, GameObject root)
        {
            if (s == "null") return null;
            if (s.StartsWith("res:")) return Resources.Load(s.Substring(4).Trim(), t);
            if (typeof(Object).IsAssignableFrom(t) && s == "blank")
            {
                var blank = (Object)Cloner.New(t == typeof(Object) ? typeof(Sprite) : t);
                blank.name = "blank";
                return blank;
            }
            if (typeof(Object).IsAssignableFrom(t) && s.StartsWith("@"))
            {
                Transform tr = s.Length == 1 ? root.transform : root.transform.Find(s.Substring(1));
                if (tr == null) throw new FormatException("no object at " + s);
                return t == typeof(GameObject) ? tr.gameObject : (object)tr.gameObject.GetComponent(t) ?? throw new FormatException("no " + t.Name + " at " + s);
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t))
            {
                var ev = (Events.UnityEventBase)Cloner.New(t);
                foreach (string item in Split(s.StartsWith("[") ? s.Substring(1, s.Length - 2) : s))
                {
                    Match m = Regex.Match(item, @"^(@\S*)\s+(\S+)\.(\w+)(?:\((.*)\))?$");
                    if (!m.Success) throw new FormatException("a call is written @path Type.Method(argument): " + item);
                    string arg = m.Groups[4].Success ? m.Groups[4].Value.Trim() : null;
                    ev.persistentCalls.Add(new Events.PersistentCall
                    {
                        target = (Object)Parse(m.Groups[1].Value, FindType(m.Groups[2].Value, item), root),
                        methodName = m.Groups[3].Value,
                        objectArgument = arg != null && arg.StartsWith("@") ? (Object)Parse(arg, typeof(GameObject), root) : null,
                        argument = arg != null && !arg.StartsWith("@") ? (string)Parse(arg, typeof(string), root) : null,
                    });
                }
                return ev;
            }
            if (t == typeof(string)) return s.StartsWith("\"") ? Regex.Unescape(s.Substring(1, s.Length - 2)) : s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t.IsPrimitive) return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            if (Cloner.ElementType(t) is Type element)
            {
                if (!s.StartsWith("[") || !s.EndsWith("]")) throw new FormatException("a list is written [a, b]: " + s);
                object[] items = Split(s.Substring(1, s.Length - 2)).Select(e => Parse(e, element, root)).ToArray();
                IList list = t.IsArray ? Array.CreateInstance(element, items.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Length; i++)
                    if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            if (t.IsValueType)
            {
                string[] parts = Split(s.StartsWith("(") ? s.Substring(1, s.Length - 2) : s);
                ConstructorInfo ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == parts.Length && c.GetParameters().All(p => p.ParameterType.IsPrimitive));
                if (ctor == null) throw new FormatException(t.Name + " has no constructor of " + parts.Length + " numbers");
                return ctor.Invoke(ctor.GetParameters().Select((p, i) => Convert.ChangeType(parts[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
            }
            throw new FormatException("cannot read a " + t.Name + " from \"" + s + "\"");
        }

        // Splits at the commas outside quotes, parentheses and brackets.
        static string[] Split(string s)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"' && (i == 0 || s[i - 1] != '\\')) quoted = !quoted;
                else if (!quoted && (c == '(' || c == '[')) depth++;
                else if (!quoted && (c == ')' || c == ']')) depth--;
                else if (!quoted && depth == 0 && c == ',')
                {
                    parts.Add(s.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            if (s.Trim().Length > 0) parts.Add(s.Substring(start).Trim());
            return parts.ToArray();
        }

        // A component or ScriptableObject type by full name, or by short name among the engine's and the game's Object types.
        static Type FindType(string name, string where)
        {
            if (_types.TryGetValue(name, out Type found)) return found;
            // The types of the load context the engine runs in, so that a game loaded twice (a test's separate run) finds its own.
            var context = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(PrefabLoader).Assembly);
            for (int pass = 0; pass < 2 && found == null; pass++)
            {
                if (pass == 1)
                    foreach (Assembly a in context.Assemblies.ToArray())
                        foreach (AssemblyName r in a.GetReferencedAssemblies())
                            try { context.LoadFromAssemblyName(r); } catch (Exception) { }
                var matches = new List<Type>();
                foreach (Assembly a in context.Assemblies)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    matches.AddRange(types.Where(t => (t.FullName == name || t.Name == name) && typeof(Object).IsAssignableFrom(t)));
                }
                found = matches.FirstOrDefault(t => t.FullName == name) ?? (matches.Count == 1 ? matches[0] : null);
                if (found == null && matches.Count > 1) throw new FormatException(where + ": \"" + name + "\" is ambiguous; write the full name");
            }
            return _types[name] = found ?? throw new FormatException(where + ": no type \"" + name + "\"");
        }
    }
}
