// Stand-in for the Unity engine (UnityEngine: AssetBundle and its requests, Caching): a bundle is a folder of asset files (prefabs in the
// text format of Resources), opened at once; a bundle that isn't there is null.
using System;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        string _folder;

        public static AssetBundle LoadFromFile(string path) { return Directory.Exists(path) ? new AssetBundle { name = Path.GetFileName(path), _folder = path } : null; }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }

        /// <summary>name is the asset's file name (with its extension) in the bundle; null when it isn't there.</summary>
        public Object LoadAsset(string name) { return File.Exists(Path.Combine(_folder, name)) ? Resources.LoadFile(Path.Combine(_folder, name)) : null; }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { asset = LoadAsset(name) }; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundleCreateRequest(AssetBundle assetBundle) { this.assetBundle = assetBundle; }

        public AssetBundle assetBundle { get; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    // Nothing is ever downloaded, so nothing is cached.
    public static class Caching
    {
        public static bool ClearCache() { return true; }
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
    }
}
