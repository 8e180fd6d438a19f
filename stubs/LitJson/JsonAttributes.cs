// Stand-in for the LitJson fork's member attributes (JsonInclude, JsonIgnore), made to work on the LitJson 0.19.0 package's JsonMapper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace LitJson
{
    /// <summary>A non-public field or property that JsonMapper writes and reads all the same.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonIncludeAttribute : Attribute
    {
    }

    /// <summary>A public field or property that JsonMapper neither writes nor reads.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonIgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// The package's mapper reads no attributes: it lists each type's public fields and properties once, in
    /// two private caches (type_properties for writing, object_metadata for reading). Register fills both
    /// caches, for every type of the assemblies that use LitJson, before the mapper first meets it: the
    /// mapper's own lists less the ignored members and the static ones (constants are no instance data,
    /// and a constant read back would throw), plus the included non-public ones.
    /// </summary>
    public static class JsonMemberAttributes
    {
        const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;

        /// <summary>Called once, by UnityTypeBindings.Register.</summary>
        public static void Register()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || !Array.Exists(assembly.GetReferencedAssemblies(), a => a.Name == typeof(JsonMapper).Assembly.GetName().Name))
                    continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                foreach (Type type in types)
                {
                    if ((type.IsClass || type.IsValueType) && !type.IsEnum && !type.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(type))
                        Prepare(type);
                }
            }
        }

        // Fields and properties of the type and its bases, private ones included.
        static List<MemberInfo> Members(Type type)
        {
            var members = new List<MemberInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                members.AddRange(t.GetFields(Declared));
                members.AddRange(t.GetProperties(Declared));
            }
            return members;
        }

        // A member the mapper leaves out: [JsonIgnore], or static.
        static bool Left(MemberInfo m)
        {
            bool isStatic = m is FieldInfo f ? f.IsStatic : ((PropertyInfo)m).GetAccessors(true)[0].IsStatic;
            return isStatic || m.IsDefined(typeof(JsonIgnoreAttribute), true);
        }

        static void Prepare(Type type)
        {
            Type mapper = typeof(JsonMapper);
            mapper.GetMethod("AddTypeProperties", Private).Invoke(null, new object[] { type });
            mapper.GetMethod("AddObjectMetadata", Private).Invoke(null, new object[] { type });
            IList written = (IList)((IDictionary)mapper.GetField("type_properties", Private).GetValue(null))[type];
            IDictionary objectMetadata = (IDictionary)mapper.GetField("object_metadata", Private).GetValue(null);
            object meta = objectMetadata[type];
            IDictionary read = (IDictionary)meta.GetType().GetProperty("Properties").GetValue(meta);
            Type metadataType = written.GetType().GetGenericArguments()[0];

            FieldInfo info = metadataType.GetField("Info");
            for (int i = written.Count - 1; i >= 0; i--)
            {
                if (Left((MemberInfo)info.GetValue(written[i])))
                    written.RemoveAt(i);
            }
            foreach (string key in new List<string>((IEnumerable<string>)read.Keys))
            {
                if (Left((MemberInfo)info.GetValue(read[key])))
                    read.Remove(key);
            }
            foreach (MemberInfo member in Members(type))
            {
                if (!member.IsDefined(typeof(JsonIncludeAttribute), false) || read.Contains(member.Name))
                    continue;
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                object data = Activator.CreateInstance(metadataType);
                info.SetValue(data, member);
                metadataType.GetField("IsField").SetValue(data, field != null);
                metadataType.GetField("Type").SetValue(data, field != null ? field.FieldType : property.PropertyType);
                written.Add(data);
                read[member.Name] = data;
            }
        }
    }
}
