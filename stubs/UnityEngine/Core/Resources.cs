// Stand-in for the Unity engine (UnityEngine.Resources, ResourceRequest): loads files under EngineHost.ResourcesPath; what isn't there is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) { this.asset = asset; }
        public Object asset { get; }
    }

    public static class Resources
    {
        // Loaded assets by file, so each loads once (a prefab is one template GameObject, an .asset one ScriptableObject).
        internal static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>path is relative to Resources/, without extension: a .prefab gives a GameObject (or its component of the asked type), an .asset a ScriptableObject, any other file a TextAsset.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(EngineHost.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(path);
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                if (Path.GetFileNameWithoutExtension(file) == stem
                    && As(LoadFile(file), systemTypeInstance) is Object found)
                    return found;
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(EngineHost.ResourcesPath, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => As(LoadFile(f), typeof(T)) as T).Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(Load(path, type));

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var pair in _cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).ToList()) _cache.Remove(pair.Key);
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        static Object As(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset)) return asset;
            return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        internal static Object LoadFile(string file)
        {
            if (_cache.TryGetValue(file, out Object asset)) return asset;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".prefab" || ext == ".asset") return PrefabLoader.Load(file, File.ReadAllText(file));
            asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            _cache[file] = asset;
            return asset;
        }
    }
}
