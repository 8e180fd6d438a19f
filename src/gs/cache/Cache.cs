/*
 * Declares a keyed byte-array cache and a cached asset that has a TTL, data and a delete call. The
 * cache reports usage and item count.
 */
using System;

namespace gs.cache
{
    public interface CacheAsset
    {
        void Del();
        long TTL { get; }
        byte[] Data { get; }
    }

    public interface CacheManager
	{
        event EventHandler AssetCacheSuccess;
        event EventHandler AssetCacheFailure;
        event EventHandler AssetDeleteSuccess;
        event EventHandler AssetDeleteFailure;
        event EventHandler AssetFound;
        event EventHandler AssetMissing;

        /// <summary>
        /// HasAsset answers directly. GetAsset, DeleteAsset and Cache return void, so their
        /// outcomes can only reach callers through the paired events above.
        /// </summary>
        bool HasAsset(string key);
        void GetAsset(string key);
        void DeleteAsset(string key);
        void Cache(string key, byte[] asset);

        long CurrentUsage { get; }
        int Count { get; }
    }
}
