// Stand-in for the Unity engine (UnityEngine: AssetBundle and its requests, Caching): no bundle ships, so a bundle opens empty at once and holds no asset.
using System;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) { return new AssetBundle { name = Path.GetFileName(path) }; }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }

        public Object LoadAsset(string name) { return null; }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(); }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundleCreateRequest(AssetBundle assetBundle) { this.assetBundle = assetBundle; }

        public AssetBundle assetBundle { get; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get { return null; } }
    }

    // Nothing is ever downloaded, so nothing is cached.
    public static class Caching
    {
        public static bool ClearCache() { return true; }
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
    }
}
