/*
 * Loads Unity assets by file name from asset bundles or the Resources folder, and keeps each
 * bundle alive with a reference count. Init reads two JSON manifests from Resources: one maps
 * asset file names to bundle names, the other maps bundle names to a hash and an optional remote
 * URL. RequestAsset only queues a RequestedAsset. Each Update then runs ProcessRequests,
 * LoadBundles, LoadAssets and UpdateBackgroundDownloads in that order, moving requests and bundles
 * from WAITING through LOADING to READY and firing callbacks once an asset is in memory. Every
 * load from a bundle adds one reference, which ReleaseAsset must return; at zero the bundle and
 * its cached assets are unloaded.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;

public class GameAssetManager : MonoBehaviour
{
    /// <summary>
    /// Status values shared by bundles, requests and background downloads. Bundles go WAITING,
    /// LOADING, READY. Requests go WAITING to LOADING, either through EDITOR or RESOURCE first, and
    /// ReleaseAsset can mark them CANCELLED.
    /// </summary>
    private enum LoadStatusEnum
    {
        WAITING,
        LOADING,
        READY,
        CANCELLED,
        RESOURCE,
        EDITOR
    }

    /// <summary>
    /// Entry in LoadedGameAssets for an asset that has already loaded. A repeat request for the
    /// same name is answered from here and adds a reference to BundleParent. UpdateBundleRefCount
    /// clears Asset and drops the entry when that bundle unloads.
    /// </summary>
    public class InternalGameAsset
    {
        public string AssetName;
        public UnityEngine.Object Asset;
        public string BundleParent;

        private InternalGameAsset() { }

        public InternalGameAsset(string name, UnityEngine.Object asset, string parentBundle)
        {
            AssetName = name;
            Asset = asset;
            BundleParent = parentBundle;
        }
    }

    /// <summary>
    /// State for one entry in LoadedAssetBundles. Status stays WAITING until LoadBundles starts
    /// Request. It becomes READY when the load ends, whether or not it succeeded, so Bundle can be
    /// null on a READY entry. Requests against such an entry end with a null callback.
    /// </summary>
    private class InternalAssetBundle
    {
        #region InternalAssetBundle Def
        public string BundleName;
        public float DebugDelay;
        /// <summary>
        /// When set, one extra reference is added as the bundle turns READY. Balanced RequestAsset
        /// and ReleaseAsset pairs then never bring the count to zero, and only a large negative
        /// count like the one in UnloadAll removes the bundle.
        /// </summary>
        public bool KeepLoaded;
        public BundleRequest Request;   // WWW Request
        public AssetBundle Bundle;      // Bundle contents
        public LoadStatusEnum Status;
        /// <summary>
        /// Counts asset loads taken from this bundle plus one for KeepLoaded. UpdateBundleRefCount
        /// unloads the bundle once this drops to zero or below.
        /// </summary>
        public volatile int _refCount;
        public bool UseCache = true;
		#endregion

        private InternalAssetBundle() { }

        public InternalAssetBundle(string name, bool useCache)
        {
            BundleName = name;
            UseCache = useCache;
            Status = LoadStatusEnum.WAITING;
            Bundle = null;
        }
    }

    /// <summary>
    /// Wraps either a bundle load or a Resources load so LoadAssets can poll both the same way.
    /// Only one of the two fields is set per request.
    /// </summary>
    private class AssetRequest
    {
        public AssetBundleRequest BundleRequest;
        public ResourceRequest ResourceRequest;

        /// <summary>
        /// True only after the load has finished without producing an asset. A load that is still
        /// running is not an error, so LoadAssets keeps waiting on it.
        /// </summary>
        public bool isError
        {
            get
            {
                bool result = false;
                if(BundleRequest != null)
                {
                    if(BundleRequest.isDone && BundleRequest.asset == null)
                    {
                        result = true;
                    }
                }
                if(ResourceRequest != null)
                {
                    if(ResourceRequest.isDone && ResourceRequest.asset == null)
                    {
                        result = true;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Reports 1 when neither request is set, so GetProgress treats an empty wrapper as
        /// complete.
        /// </summary>
        public float progress
        {
            get
            {
                float result = 0;
                if(BundleRequest != null)
                {
                    result = BundleRequest.progress;
                }
                else if(ResourceRequest != null)
                {
                    result = ResourceRequest.progress;
                }
                else
                {
                    result = 1f;
                }
                return result;
            }
        }

        /// <summary>
        /// Stays null until the underlying request is done. LoadAssets relies on this to tell a
        /// finished load from one still running.
        /// </summary>
        public UnityEngine.Object asset
        {
            get
            {
                UnityEngine.Object result = null;
                if (BundleRequest != null)
                {
                    if (BundleRequest.isDone == true)
                    {
                        result = BundleRequest.asset;
                    }
                }
                else if (ResourceRequest != null)
                {
                    if(ResourceRequest.isDone)
                    {
                        result = ResourceRequest.asset;
                    }
                }
                return result;
            }
        }
    }

    /// <summary>
    /// One pending client request in RequestedAssets. Callback wraps the caller's typed callback,
    /// and AssetType is passed to the async load so the asset is loaded as the requested type.
    /// </summary>
    private class RequestedAsset
    {
        public string BundleName;
        public string AssetName;
        public LoadStatusEnum Status;
        public Action<UnityEngine.Object> Callback;
        public Type AssetType;
        public AssetRequest Request;
        public bool UseCache;

        public RequestedAsset() { }
        public RequestedAsset(string bundle, string asset, bool useCache, Type T, Action<UnityEngine.Object> cb)
        {
            BundleName = bundle;
            AssetName = asset;
            UseCache = useCache;
            Request = null;
            Callback = cb;
            AssetType = T;
            Status = LoadStatusEnum.WAITING;
        }
    }

    /// <summary>
    /// Pairs a finished request with its loaded object, which is null on failure. LoadAssets
    /// collects these so the callbacks run only after the request list has been updated.
    /// </summary>
    private class cbEntry
    {
        public RequestedAsset asset;
        public UnityEngine.Object obj;

        public cbEntry(RequestedAsset asset, UnityEngine.Object obj)
        {
            this.asset = asset;
            this.obj = obj;
        }
    }

    /// <summary>
    /// One queued lazy download. LoadTime is the earliest Time.time at which
    /// UpdateBackgroundDownloads may start it.
    /// </summary>
    private class BackgroundAssetBundle
    {
        public string BundleName;
        public bool KeepLoaded;
        public BundleRequest Request;
        public LoadStatusEnum Status;
        public float LoadTime;

        private BackgroundAssetBundle() { }

        public BackgroundAssetBundle(string name, bool keepLoaded)
        {
            BundleName = name;
            KeepLoaded = keepLoaded;
            Status = LoadStatusEnum.WAITING;
            // Setting LoadTime one second in the past makes a new entry eligible on the very next
            // Update. Retries override it with a later time.
            LoadTime = (UnityEngine.Time.time - 1);
        }
    }

    /// <summary>
    /// Wraps either a UnityWebRequest for a remote bundle or an AssetBundleCreateRequest for a
    /// local file, so callers can poll both alike. With neither set, isValid is false and isError
    /// is true.
    /// </summary>
    private class BundleRequest
    {
        public UnityWebRequest webReq;
        public AssetBundleCreateRequest fileReq;

        public AssetBundle assetBundle
        {
            get
            {
                AssetBundle result = null;
                if(webReq != null)
                {
                    if(webReq.isDone)
                    {
                        // UnityWebRequest.GetAssetBundle installs a DownloadHandlerAssetBundle, so
                        // the finished bundle is read from that handler.
                        result = ((DownloadHandlerAssetBundle)webReq.downloadHandler).assetBundle;
                    }
                }
                else if(fileReq != null)
                {
                    if(fileReq.isDone)
                    {
                        result = fileReq.assetBundle;
                    }
                }

                return result;
            }
        }
        public bool isDone
        {
            get
            {
                bool result = false;
                if(webReq != null)
                {
                    result = webReq.isDone;
                }
                else if(fileReq != null)
                {
                    result = fileReq.isDone;
                }

                return result;
            }
        }
        public bool isValid
        {
            get
            {
                return (webReq != null || fileReq != null);
            }
        }
        public bool isError
        {
            get
            {
                // Starting from !isValid means an empty request reports an error instead of
                // leaving its bundle waiting forever.
                bool result = !isValid;
                if(webReq != null)
                {
                    // Network failures and HTTP error status codes both count as errors.
                    result = webReq.isError || webReq.isHttpError;
                }
                else if(fileReq != null)
                {
                    // A file load has no error flag, so it counts as failed only once it has
                    // finished with no bundle.
                    result = (fileReq.isDone && fileReq.assetBundle == null);
                }

                return result;
            }
        }
        public string error
        {
            get
            {
                string result = string.Empty;
                if(webReq != null)
                {
                    result = webReq.error;
                }
                else if(fileReq != null)
                {
                    // AssetBundleCreateRequest gives no error text, so a fixed message is returned
                    // instead.
                    result = "Load from file failed.";
                }
                return result;
            }
        }
        public float progress
        {
            get
            {
                float result = 0.0f;
                if(webReq != null)
                {
                    result = webReq.downloadProgress;
                }
                else if(fileReq != null)
                {
                    result = fileReq.progress;
                }
                return result;
            }
        }

        /// <summary>
        /// Disposing the web request releases its download resources. The file request has no
        /// Dispose, so its reference is only dropped.
        /// </summary>
        public void Dispose()
        {
            if(webReq != null)
            {
                webReq.Dispose();
                webReq = null;
            }
            if(fileReq != null) // No Dispose Method
            {
                fileReq = null;
            }
        }
    }
    #region Data
    /// <summary>
    /// Lets Init parse the manifests only once, and keeps Update idle until that has happened.
    /// </summary>
    private bool _initialized = false;

    /// <summary>
    /// ASSET_MANIFEST and BUNDLE_MANIFEST are the names of the TextAssets that Init loads from
    /// Resources.
    /// </summary>
    public const string ASSET_MANIFEST = "AssetManifest";
    public const string BUNDLE_MANIFEST = "BundleManifest";
    /// <summary>
    /// A bundle name in the asset manifest meaning the asset is loaded with Resources.LoadAsync
    /// instead of from a bundle.
    /// </summary>
    public const string BUNDLE_RESOURCES = "_resources";

    // Lazy load
    private Queue<BackgroundAssetBundle> BackgroundQueue = new Queue<BackgroundAssetBundle>();

    // Cached AssetBundles.  Cache lifetime is reference counted.
    private Dictionary<string, InternalAssetBundle> LoadedAssetBundles = new Dictionary<string, InternalAssetBundle>();
    // Lightweight cache for reference based asset reuse.  Will dissapear with the underlying bundle (refcounted).
	private Dictionary<string, InternalGameAsset> LoadedGameAssets = new Dictionary<string, InternalGameAsset>();

    // Active list of requests from client
    private LinkedList<RequestedAsset> RequestedAssets = new LinkedList<RequestedAsset>();

    // Local Manifests
    private Dictionary<string, string> AssetToBundle = new Dictionary<string, string>();
    /// <summary>
    /// Bundle hash from the bundle manifest. GetVersion hashes it into the cache version, so a
    /// changed bundle hash misses the old cache entry.
    /// </summary>
    private Dictionary<string, string> BundleToHash = new Dictionary<string, string>();
    /// <summary>
    /// Remote URL per bundle. GetUrl treats any bundle without an entry here as local under
    /// StreamingAssets.
    /// </summary>
    private Dictionary<string, string> BundleToURL = new Dictionary<string, string>();
    /// <summary>
    /// Fallback cache version for bundles that have no hash. Init replaces it with the manifest's
    /// buildVersion.
    /// </summary>
    private uint DevelopVersion = 1;    // Bundles cached from Assets/GameAssets must use the same version for the latest cached ones to be found!

    // Configurable Behaviors
    public bool SimulateOffline = false;
    /// <summary>
    /// When true, requests are marked EDITOR and never load bundles, and CacheBundle does nothing.
    /// Init forces it off outside the editor and when the manifest is forcedLive.
    /// </summary>
    public bool LoadEditorDirect = true;    // Modal/Editor Load behavior

    // Keep track of wwwCount, even if we aren't using it (still a definite performance gain)
    private int WWWCount = 0;
    /// <summary>
    /// LoadBundles starts a new foreground bundle load only while WWWCount is below this, so with 1
    /// the bundles load one at a time. Background downloads are not counted.
    /// </summary>
    private const int MaxWWW = 1;   // Will likely be lower for mobile devices with throttled downloading
    #endregion

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Idempotent setup. The asset manifest is required: without it AssetToBundle stays empty, so
    /// every RequestAsset answers null at once. The bundle manifest is optional; without it all
    /// bundles are local and versioned by DevelopVersion.
    /// </summary>
    private void Init()
    {
        // Multiple parts will want to initialize the AssetManager.
        if(!_initialized)
        {
            _initialized = true;

            // Outside the editor both editor-only modes are forced off, whatever the inspector
            // values are.
            if(!Application.isEditor)
            {
                // Cannot have these modal cases on non-editor platforms
                LoadEditorDirect = false;
                SimulateOffline = false;
            }

            TextAsset assetManifestTxt = Resources.Load(ASSET_MANIFEST, typeof(TextAsset)) as TextAsset;
            TextAsset bundleManifestTxt = Resources.Load(BUNDLE_MANIFEST, typeof(TextAsset)) as TextAsset;
            if(assetManifestTxt != null && !string.IsNullOrEmpty(assetManifestTxt.text))
            {
                InternalAssetManifest assetManifest = JsonUtility.FromJson<InternalAssetManifest>(assetManifestTxt.text);
                InternalBundleManifest bundleManifest = null;
                if(bundleManifestTxt != null && !string.IsNullOrEmpty(bundleManifestTxt.text))
                {
                    bundleManifest = JsonUtility.FromJson<InternalBundleManifest>(bundleManifestTxt.text);
                }

                // The manifest TextAssets are freed as soon as they have been parsed, since only
                // the dictionaries are used afterwards.
                Resources.UnloadAsset(assetManifestTxt);
                if(bundleManifestTxt != null)
                {
                    Resources.UnloadAsset(bundleManifestTxt);
                }

                if(assetManifest != null)
                {
                    DevelopVersion = assetManifest.buildVersion;

                    // forcedLive makes the editor load through bundles as a built player would.
                    if(assetManifest.forcedLive)
                    {
                        LoadEditorDirect = false;
                    }

                    for(int i = 0; i < assetManifest.assetList.Count; i++)
                    {
                        // Keys are the file name only, so "Prefabs/Hero.prefab" is stored as
                        // "Hero.prefab". Callers must pass the name with its extension. The first
                        // entry for a repeated file name wins and later ones are only logged.
                        string fileName = Path.GetFileName(assetManifest.assetList[i].AssetName);
                        if(!AssetToBundle.ContainsKey(fileName))
                        {
                            AssetToBundle.Add(fileName, assetManifest.assetList[i].BundleName);
                        }
                        else
                        {
                            Log.Warning(typeof(GameAssetManager), "Duplicate asset found in manifest: " + assetManifest.assetList[i].AssetName);
                        }
                    }

                    if(bundleManifest != null)
                    {
                        for(int i = 0; i < bundleManifest.bundleList.Count; i++)
                        {
                            // The first hash and first non-empty URL for a bundle win. A bundle
                            // listed with an empty URL stays local.
                            if(!BundleToHash.ContainsKey(bundleManifest.bundleList[i].BundleName))
                            {
                                BundleToHash.Add(bundleManifest.bundleList[i].BundleName, bundleManifest.bundleList[i].BundleHash);
                            }

                            if(!string.IsNullOrEmpty(bundleManifest.bundleList[i].URL) && !BundleToURL.ContainsKey(bundleManifest.bundleList[i].BundleName))
                            {
                                BundleToURL.Add(bundleManifest.bundleList[i].BundleName, bundleManifest.bundleList[i].URL);
                            }
                        }
                    }
                }
            }
            else
            {
                Log.Warning(typeof(GameAssetManager), "Failed to load asset manifest.");
            }
        }
    }

    /// <summary>
    /// Requests an asset.  Main external interface to AssetManager.
    /// </summary>
    /// <param name="assetName">Asset name plus extension (eg. Profile_Holder.prefab)</param>
    /// <param name="useCache">Whether the underlying bundle can/should be cached or not</param>
    /// <param name="_callback">Callback that is issued when the asset is ready.</param>
	public void RequestAsset<T>(string assetName, Action<T> _callback, bool useCache = true) where T : class
	{
        // Validation
        if(_callback != null && !string.IsNullOrEmpty(assetName))
        {
            // A cache hit still adds a bundle reference, so each callback needs exactly one
            // ReleaseAsset. The callback here runs synchronously inside this call, while on a miss
            // it runs from a later Update.
            if(LoadedGameAssets.ContainsKey(assetName) && LoadedGameAssets[assetName].Asset != null)
            {
                // Requesting the same asset again - simply increment bundle refcount and return cached asset
                InternalGameAsset asset = LoadedGameAssets[assetName];
                if(asset != null)
                {
                    UpdateBundleRefCount(asset.BundleParent, 1);
                    Util.SafeInvoke<T>(_callback, asset.Asset as T);
                }
                else
                {
                    Util.SafeInvoke<T>(_callback, null);
                }
            }
            else
            {
                // New asset request - create new bundle if it doesn't exist and request asset
                string bundle = GetBundleNameForAsset(assetName);
                // Names missing from the manifest get an immediate null callback and are never
                // queued.
                if(bundle != null)
                {
                    // Only queues the request; nothing loads until the next Update. The wrapper
                    // casts with "as T", so an asset of another type reaches the caller as null.
                    RequestedAssets.AddLast(new RequestedAsset(bundle, assetName, useCache, typeof(T), (asset) =>
                    {
                        if(_callback != null)
                        {
                            Util.SafeInvoke<T>(_callback, asset as T);
                        }
                    }));
                }
                else
                {
                    Util.SafeInvoke<T>(_callback, null);
                }
            }
        }
        else
        {
            Log.Warning(typeof(GameAssetManager), "RequestAsset must have a valid asset name and callback.");
        }
	}

    /// <summary>
    /// Requests a cacheing of an AssetBundle and all of its dependencies.  
    /// </summary>
    /// <param name="bundleName">String name of the AssetBundle to request</param>
    /// <param name="keepLoaded">Boolean value on if this AssetBundle should be pinned in memory or not</param>
    /// <param name="inBackground">Boolean value on if this AssetBundle will be lazy-loaded (true) or cached (false)</param>
    public void CacheBundle(string bundleName, bool keepLoaded, bool inBackground = false)
    {
        // In editor-direct mode there are no bundles to cache, so the call is ignored.
        if(!LoadEditorDirect)
        {
            // The background path is taken only for bundles that are neither local nor already in
            // Unity's cache. Otherwise the bundle is loaded in the foreground.
            if(inBackground && !IsCached(bundleName))
            {
                // Lazy Load Bundle
                BackgroundAssetBundle backgroundAssetBundle = new BackgroundAssetBundle(bundleName, keepLoaded);
                if(backgroundAssetBundle != null)
                {
                    BackgroundQueue.Enqueue(backgroundAssetBundle);
                }
            }
            else if(!string.IsNullOrEmpty(bundleName))
            {
                // Immediate load bundle
                if(LoadedAssetBundles.ContainsKey(bundleName))
                {
                    // For an existing entry the bundle becomes pinned. If it is already READY the
                    // pin's reference is added here; otherwise LoadBundles adds it when the load
                    // completes, so it is counted once either way.
                    if(keepLoaded)
                    {
                        // Check if already loaded and loading and increment refCount
                        InternalAssetBundle bundleLoadData = LoadedAssetBundles[bundleName];
                        if(bundleLoadData != null && !bundleLoadData.KeepLoaded)
                        {
                            bundleLoadData.KeepLoaded = true;

                            if(bundleLoadData.Status == LoadStatusEnum.READY)
                            {
                                bundleLoadData._refCount++;
                            }
                        }
                    }
                }
                else
                {
                    // Add permanent bundle
                    InternalAssetBundle bundleLoadData = new InternalAssetBundle(bundleName, true);
                    if(bundleLoadData != null)
                    {
                        // A new pinned entry starts WAITING with no requests. LoadBundles picks it
                        // up on a later Update and adds the pin's reference when it turns READY.
                        bundleLoadData.KeepLoaded = true;
                        LoadedAssetBundles.Add(bundleName, bundleLoadData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tells the asset manager that you're no longer using an asset, so it may unload if it is no longer needed.
    ///   Must be called in concert with asset requests or else leaks will happen!
    /// </summary>
    /// <param name="assetName"></param>
    public void ReleaseAsset(string assetName)
    {
        // A still-pending request for the name is marked CANCELLED instead of lowering the count.
        // LoadAssets later drops it, returns any reference it took, and skips its callback. Only
        // one pending request is cancelled per call, matching one RequestAsset.
        bool requestCancelled = false;
        foreach(var bundleReq in RequestedAssets)
        {
            if(bundleReq != null && bundleReq.AssetName == assetName && bundleReq.Status != LoadStatusEnum.CANCELLED)
            {
                // Request in limbo - cancel it
                bundleReq.Status = LoadStatusEnum.CANCELLED;
                requestCancelled = true;
                break;
            }
        }

        if(!requestCancelled)
        {
            // No pending request was found, so this releases the reference of an asset that was
            // already delivered.
            UpdateBundleRefCount(GetBundleNameForAsset(assetName), -1);
        }
    }

    /// <summary>
    /// Returns null for empty or unknown names. "AssetBundleManifest" maps to the platform name,
    /// for example "Android", matching the folder GetUrl uses for local bundles.
    /// </summary>
    public string GetBundleNameForAsset(string assetName)
    {
        string result = null;
        if(!string.IsNullOrEmpty(assetName))
        {
            // Special case for AssetBundleManifest - use platform to Load
            if(assetName.Equals("AssetBundleManifest"))
            {
                result = GetPlatformName();
            }
            else if(AssetToBundle.ContainsKey(assetName))
            {
                result = AssetToBundle[assetName];
            }
        }

        return result;
    }

    /// <summary>
    /// Adds count to the bundle's references and unloads it at zero or below. Names with no entry
    /// in LoadedAssetBundles, such as BUNDLE_RESOURCES for Resources loads, are ignored.
    /// </summary>
    private void UpdateBundleRefCount(string bundleName, int count)
    {
        if(!string.IsNullOrEmpty(bundleName) && LoadedAssetBundles.ContainsKey(bundleName))
        {
            InternalAssetBundle bundle = LoadedAssetBundles[bundleName];
            if(bundle != null)
            {
                bundle._refCount += count;

                Log.Debug(typeof(GameAssetManager), "Bundle (" + bundleName + ") ref count is now " + bundle._refCount);

                // If Ref Count reaches 0, destroy object and remove
                if(bundle._refCount <= 0)
                {
                    // Make sure bundle wasn't just reloaded
                    foreach(var assetReq in RequestedAssets)
                    {
                        // A request that is LOADING from this bundle still needs it, so the count
                        // is reset to 1 and the bundle is kept.
                        if(assetReq.BundleName == bundleName && assetReq.Status == LoadStatusEnum.LOADING)
                        {
                            bundle._refCount = 1;
                            Log.Error(typeof(GameAssetManager), "Bundle (" + bundleName + ") attempted to unload while being loaded from.");
                            break;
                        }
                    }
                    if(bundle._refCount <= 0)
                    {
                        // Names are collected first because LoadedGameAssets cannot be changed
                        // while it is being enumerated.
                        List<string> removeList = null;

                        // Remove linked game assets from memory---later instanced assets still tied to bundles will not be collected!
                        foreach(var gameAsset in LoadedGameAssets)
                        {
                            if(gameAsset.Value.BundleParent == bundleName)
                            {
                                if(removeList == null)
                                {
                                    removeList = new List<string>();
                                }
                                removeList.Add(gameAsset.Value.AssetName);

                                if(gameAsset.Value.Asset != null)
                                {
                                    gameAsset.Value.Asset = null;
                                }
                            }
                        }

                        if(removeList != null)
                        {
                            for(int i = 0; i < removeList.Count; i++)
                            {
                                LoadedGameAssets.Remove(removeList[i]);
                            }
                        }

                        // Free Bundle
                        if(bundle.Request != null)
                        {
                            // A Request still attached means the load never finished, so its
                            // WWWCount slot is given back here.
                            if(bundle.Request.isValid)
                            {
                                WWWCount--;
                            }
                            bundle.Request.Dispose();
                            bundle.Request = null;
                        }
                        if(bundle.Bundle != null)
                        {
                            // Unload(true) also destroys every object loaded from the bundle, not
                            // only the bundle data.
                            bundle.Bundle.Unload(true);
                            bundle.Bundle = null;
                        }

                        LoadedAssetBundles.Remove(bundleName);

                        Log.Debug(typeof(GameAssetManager), "Bundle (" + bundleName + ") has been unloaded.");
                    }
                }
            }
        }
    }

    /// <summary>
    /// The order lets a request move far in one frame: ProcessRequests creates a bundle entry,
    /// LoadBundles starts it, and LoadAssets starts asset loads from any bundle that turned READY
    /// this frame.
    /// </summary>
    private void Update()
    {
        if(_initialized)
        {
            ProcessRequests();
            LoadBundles();
            LoadAssets();
            UpdateBackgroundDownloads();
        }
    }

    /// <summary>
    /// Handles only WAITING requests. In live mode it creates one bundle entry per bundle name,
    /// using the UseCache of the first request that needed it. The request itself stays WAITING
    /// until LoadAssets finds its bundle READY.
    /// </summary>
    private void ProcessRequests()
    {
        // Normalize Requested Assets
        foreach (var request in RequestedAssets)
        {
            if (request.Status == LoadStatusEnum.WAITING)
            {
                if (LoadEditorDirect)
                {
                    // Editor Mode: NoOp---When exited out of Update(), LoadAssets() will instance the local version of the assets
                    request.Status = LoadStatusEnum.EDITOR; 
                }
                else if (request.BundleName == BUNDLE_RESOURCES)
                {
                    // Editor Load from Resources folder
                    request.Status = LoadStatusEnum.RESOURCE;
                }
                else if (!LoadedAssetBundles.ContainsKey(request.BundleName))
                {
                    // Live mode
                    LoadedAssetBundles.Add(request.BundleName, 
                        new InternalAssetBundle(request.BundleName, request.UseCache));
                }
            }
        }
    }

    /// <summary>
    /// Starts a WAITING bundle only when a slot is free, its DebugDelay time has passed (the
    /// default 0 always has), and no background download of the same bundle is queued. That last
    /// check keeps the bundle from being fetched twice at once.
    /// </summary>
    private void LoadBundles()
    {
        foreach(KeyValuePair<string, InternalAssetBundle> pair in LoadedAssetBundles)
        {
            if(pair.Value.Status != LoadStatusEnum.READY)
            {
                if(pair.Value.Status == LoadStatusEnum.WAITING &&
                   WWWCount < MaxWWW &&
                   pair.Value.DebugDelay < Time.time &&
                   !IsBackgroundDownloading(pair.Value.BundleName))
                {
                    // Only continue to make requests if we're under the limited WWW request count
                    pair.Value.Status = LoadStatusEnum.LOADING;
                    pair.Value.Request = LoadBundle(pair.Value.BundleName, pair.Value.UseCache);
                    if(pair.Value.Request != null && pair.Value.Request.isValid)
                    {
                        WWWCount++;
                    }
                }

                // With no request object, the bundle is marked READY with no Bundle, so requests
                // waiting on it end with a null callback.
                if(pair.Value.Status == LoadStatusEnum.LOADING && pair.Value.Request == null)
                {
                    // Failed to create WWW request, mark as ready and continue
                    pair.Value.Status = LoadStatusEnum.READY;
                    pair.Value.Bundle = null;
                }
                else if(pair.Value.Status == LoadStatusEnum.LOADING && (pair.Value.Request.isDone || pair.Value.Request.isError))
                {
                    // WWW request completed - assume success if there was no error
                    pair.Value.Status = LoadStatusEnum.READY;

                    // Access Www bundle immediately
                    if(!pair.Value.Request.isError)
                    {
                        // The bundle has to be read before Dispose below releases the request.
                        pair.Value.Bundle = pair.Value.Request.assetBundle;

                        if(pair.Value.KeepLoaded)
                        {
                            // The pin's reference is added once the bundle actually exists.
                            pair.Value._refCount++;    // One reference to save for free
                        }

                        _bundleCB(pair.Value);
                    }
                    else
                    {
                        Log.Warning(typeof(GameAssetManager), pair.Value.Request.error);
                        // A failed load still ends READY with a null Bundle, so waiting requests
                        // fail instead of waiting forever.
                        pair.Value.Bundle = null;
                    }
                    
                    // Free WWW Download resources
                    pair.Value.Request.Dispose();
                    pair.Value.Request = null;
                    // Frees the slot so the next WAITING bundle can start on a later frame.
                    WWWCount--;

                    Assert.That(WWWCount >= 0, "Negative WWW Count");
                }
            }
        }
    }

    /// <summary>
    /// Advances each request. RESOURCE starts a Resources.LoadAsync, and WAITING starts
    /// LoadAssetAsync once its bundle is READY. LOADING and CANCELLED requests are then checked. A
    /// finished load is cached and queued for its callback, or, when cancelled, returns its
    /// reference. A missing or failed load returns any reference and queues a null callback unless
    /// the request was cancelled. Loads still running stay in the list.
    /// </summary>
    private void LoadAssets()
    {
        List<RequestedAsset> removeAssets = null;
        List<cbEntry> cbList = null;
        foreach(var request in RequestedAssets)
        {
            if(request.Status == LoadStatusEnum.EDITOR)
            {
                request.Status = LoadStatusEnum.LOADING;
            }

            // Editor Resources Folder Load
            if(request.Status == LoadStatusEnum.RESOURCE)
            {
                request.Status = LoadStatusEnum.LOADING;
                request.Request = new AssetRequest();
                request.Request.ResourceRequest = Resources.LoadAsync(request.AssetName, request.AssetType);
            }

            // A READY bundle with no Bundle leaves Request null, which the failure branch below
            // reports as a null asset.
            if(request.Status == LoadStatusEnum.WAITING && LoadedAssetBundles.ContainsKey(request.BundleName))
            {
                InternalAssetBundle bundle = LoadedAssetBundles[request.BundleName];
                if (bundle.Status == LoadStatusEnum.READY)
				{
                    request.Status = LoadStatusEnum.LOADING;
                    if (bundle.Bundle != null)
                    {
                        request.Request = new AssetRequest();
                        request.Request.BundleRequest = bundle.Bundle.LoadAssetAsync(request.AssetName, request.AssetType);
                        if (request.Request.BundleRequest != null)
                        {
                            // The reference is taken when the load starts, so the bundle cannot
                            // unload while LoadAssetAsync runs. It is returned later by
                            // ReleaseAsset, by cancellation or by the failure branch.
                            UpdateBundleRefCount(bundle.BundleName, 1);
                        }
                    }
                    else
                    {
                        request.Request = null;
                    }
                }
            }

            if(request.Status == LoadStatusEnum.LOADING || request.Status == LoadStatusEnum.CANCELLED)
            {
                // No error and a null asset means the load is still running, so the request is
                // left for the next frame.
                if(request.Request != null && !request.Request.isError)
                {
                    UnityEngine.Object asset = request.Request.asset;
                    if(asset != null)
                    {
                        if(removeAssets == null)
                        {
                            removeAssets = new List<RequestedAsset>();
                        }
                        removeAssets.Add(request);

                        // A cancelled request gives back the reference it took and is neither
                        // cached nor called back.
                        if(request.Status == LoadStatusEnum.CANCELLED)
                        {
                            UpdateBundleRefCount(request.BundleName, -1);
                        }
                        else
                        {
                            // Lightweight cache asset so it doesn't have to be reloaded
                            if (LoadedGameAssets.ContainsKey(request.AssetName))
                            {
                                if (LoadedGameAssets[request.AssetName].Asset == null)
                                {
                                    LoadedGameAssets[request.AssetName].Asset = asset;
                                }
                            }
                            else
                            {
                                LoadedGameAssets.Add(request.AssetName, new InternalGameAsset(request.AssetName, asset, request.BundleName));
                            }

                            // Enqueue Callback
                            if(cbList == null)
                            {
                                cbList = new List<cbEntry>();
                            }
                            cbList.Add(new cbEntry(request, asset));
                        }
                    }
                }
                else
                {
                    // Failed to load asset (probably doesn't exist in bundle)
                    if(request.Request != null)
                    {
                        UpdateBundleRefCount(request.BundleName, -1);
                        request.Request = null;
                    }

                    if(removeAssets == null)
                    {
                        removeAssets = new List<RequestedAsset>();
                    }
                    removeAssets.Add(request);

                    if(request.Status != LoadStatusEnum.CANCELLED)
                    {
                        if(cbList == null)
                        {
                            cbList = new List<cbEntry>();
                        }
                        cbList.Add(new cbEntry(request, null));
                    }
                }
            }
        }

        // Removal waits until after the loop because a LinkedList cannot change while foreach
        // enumerates it.
        if(removeAssets != null)
        {
            for(int i = 0; i < removeAssets.Count; i++)
            {
                RequestedAssets.Remove(removeAssets[i]);
            }
        }

        // Defer callback invokation until all internal tracking is up to date
        if(cbList != null)
        {
            // A callback may call RequestAsset or ReleaseAsset, which change RequestedAssets.
            // Running callbacks inside the foreach above would break its enumeration.
            for(int i = 0; i < cbList.Count; i++)
            {
                if(cbList[i].asset != null && cbList[i].asset.Callback != null)
                {
                    Util.SafeInvoke<UnityEngine.Object>(cbList[i].asset.Callback, cbList[i].obj);
                }
            }
        }

        removeAssets = null;
        cbList = null;
    }

    /// <summary>
    /// Works only on the head of the queue, so background bundles download one at a time. Later
    /// entries wait until the head is dequeued.
    /// </summary>
    private void UpdateBackgroundDownloads()
    {
        if(BackgroundQueue.Count > 0)
        {
            // Peek top request
            BackgroundAssetBundle top = BackgroundQueue.Peek();
            // The LoadTime gate is what delays a retry by three seconds.
            if(UnityEngine.Time.time > top.LoadTime)
            {
                if(top.Status == LoadStatusEnum.WAITING)
                {
                    // Ignore request if bundle is already on disk
                    if(!IsCached(top.BundleName))
                    {
                        // Submit top request to WWW
                        top.Status = LoadStatusEnum.LOADING;
                        // Background downloads always ask for the cached version.
                        top.Request = LoadBundle(top.BundleName, true);
                        if(top.Request == null || top.Request.isValid == false)
                        {
                            // WWW request failed - drop it
                            BackgroundQueue.Dequeue();
                        }
                    }
                    else
                    {
                        // Bundle is already on disk - don't download again
                        BackgroundQueue.Dequeue();
                    }
                }

                if(top.Status == LoadStatusEnum.LOADING && top.Request != null)
                {
                    if(top.Request.isDone || top.Request.isError)
                    {
                        if(!top.Request.isError)
                        {
                            // Without KeepLoaded nothing is registered, and the download only
                            // fills Unity's web cache for a later foreground load.
                            if(top.KeepLoaded && top.Request.assetBundle != null)
                            {
                                // A new entry becomes a pinned READY bundle holding one reference
                                // for the pin.
                                if(!LoadedAssetBundles.ContainsKey(top.BundleName))
                                {
                                    InternalAssetBundle assetBundle = new InternalAssetBundle(top.BundleName, true);
                                    if(assetBundle != null)
                                    {
                                        assetBundle.KeepLoaded = true;
                                        assetBundle.Status = LoadStatusEnum.READY;
                                        assetBundle.Bundle = top.Request.assetBundle;
                                        assetBundle._refCount++;    // One for the keep loaded flag
                                        LoadedAssetBundles.Add(assetBundle.BundleName, assetBundle);
                                    }
                                }
                                else
                                {
                                    InternalAssetBundle existing = LoadedAssetBundles[top.BundleName];
                                    // A WAITING entry, held back by IsBackgroundDownloading, takes
                                    // over the downloaded bundle. Any other entry already has or
                                    // is loading its own copy, so this one is unloaded;
                                    // Unload(false) keeps objects already loaded from it.
                                    if(existing != null && existing.Status == LoadStatusEnum.WAITING)
                                    {
                                        existing.KeepLoaded = true;
                                        existing.Status = LoadStatusEnum.READY;
                                        existing.Bundle = top.Request.assetBundle;
                                        existing._refCount++;    // One for the keep loaded flag
                                    }
                                    else
                                    {
                                        top.Request.assetBundle.Unload(false);
                                    }
                                    Log.Warning(typeof(GameAssetManager), top.BundleName + " finished background download. Already exists!");
                                }
                            }
                        }
                        else
                        {
                            Log.Warning(typeof(GameAssetManager), "Background download failed for {0}, will requeue." + top.BundleName);
                            // A failed download is requeued at the tail with LoadTime three
                            // seconds ahead. The shown code sets no retry limit.
                            BackgroundAssetBundle retry = new BackgroundAssetBundle(top.BundleName, top.KeepLoaded);
                            if(retry != null)
                            {
                                retry.LoadTime = UnityEngine.Time.time + 3f;
                                BackgroundQueue.Enqueue(retry);
                            }
                        }

                        // Free WWW Download resources
                        top.Request.Dispose();
                        BackgroundQueue.Dequeue();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Local bundles load from the StreamingAssets path with LoadFromFileAsync. Remote ones use
    /// GetAssetBundle with GetVersion's value and a CRC of 0, which skips the CRC check. With
    /// SimulateOffline set, a remote bundle gets neither request, so the result is invalid and
    /// reports an error.
    /// </summary>
    private BundleRequest LoadBundle(string bundleName, bool useCache = true)
    {
        BundleRequest result = new BundleRequest();
        bool isLocal;
        string bundleURL = GetUrl(bundleName, out isLocal);

        // Local - since unity5.3 used LoadFromFile instead of WWW
        if (isLocal)
        {
            result.fileReq = AssetBundle.LoadFromFileAsync(bundleURL);
        }
        else if(!SimulateOffline)
        {
            // Web
            uint version = GetVersion(bundleName);
            result.webReq = UnityWebRequest.GetAssetBundle(bundleURL, version, 0);
            if (result.webReq != null)
            {
                // Send starts the download; progress and completion are polled each frame
                // afterwards.
                result.webReq.Send();
            }
        }
        return result;
    }

    /// <summary>
    /// For example, a bundle with a manifest hash uses FNV32 of that hash string, while one without
    /// a hash falls back to the manifest buildVersion.
    /// </summary>
    private uint GetVersion(string bundleName)
    {
        uint version = DevelopVersion;
        if(BundleToHash.ContainsKey(bundleName))
        {
            version = FNV32(BundleToHash[bundleName]);
        }
        return version;
    }

    /// <summary>
    /// Local bundles count as available because they ship with the app. Remote ones are checked in
    /// Unity's cache with the same URL and version that LoadBundle would use.
    /// </summary>
    public bool IsCached(string bundleName)
    {
        bool isResident = false;
        bool isCached = false;
        if(!string.IsNullOrEmpty(bundleName))
        {
            string bundleURL = GetUrl(bundleName, out isResident);

            if(!string.IsNullOrEmpty(bundleURL))
            {
                uint bundleVersion = GetVersion(bundleName);
                isCached = Caching.IsVersionCached(bundleURL, (int)bundleVersion);
            }
        }

        return (isResident || isCached);
    }

    /// <summary>
    /// Includes entries that are waiting on a retry delay as well as the one in progress.
    /// </summary>
    public bool IsBackgroundDownloading(string bundleName)
    {
        bool result = false;
        foreach(var hot in BackgroundQueue)
        {
            if(hot.BundleName == bundleName)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Counts pending requests and active foreground bundle loads; the background queue is ignored.
    /// </summary>
    public bool IsBusy()
    {
        bool result = false;
        if(RequestedAssets.Count > 0 || WWWCount > 0)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Also true for entries that are still WAITING or LOADING.
    /// </summary>
    public bool HasLoadedBundle(string bundleName)
    {
        return LoadedAssetBundles.ContainsKey(bundleName);
    }

    /// <summary>
    /// With no name, averages all running foreground bundle loads and asset requests; for example,
    /// one bundle at 0.5 and one asset at 1 gives 0.75. With a name, an asset name is resolved to
    /// its bundle, and only that bundle's download counts. Finished bundles have no Request, so
    /// they are left out.
    /// </summary>
    public float GetProgress(string name = null)
    {
        float fileCount = 0;
        float totalProgress = 0.0f;
        bool hasRequests = false;
        if (string.IsNullOrEmpty(name))
        {
            foreach(var bundlePair in LoadedAssetBundles)
            {
                if (bundlePair.Value.Request != null)
                {
                    fileCount += 1;
                    totalProgress += bundlePair.Value.Request.progress;
                    hasRequests = true;
                }
            }

            foreach(var request in RequestedAssets)
            {
                if(request.Request != null)
                {
                    fileCount += 1;
                    totalProgress += request.Request.progress;
                    hasRequests = true;
                }
            }
        }
        else
        {
            string asset = GetBundleNameForAsset(name);
            if(!string.IsNullOrEmpty(asset))
            {
                name = asset;
            }

            if(LoadedAssetBundles.ContainsKey(name))
            {
                InternalAssetBundle bundle = LoadedAssetBundles[name];
                if (bundle.Request != null)
                {
                    totalProgress = bundle.Request.progress;
                    hasRequests = true;
                }
            }
        }

        float result = totalProgress / Mathf.Max(1f, fileCount);
        // A load that has started but not progressed reports 0.01, so callers can tell it apart
        // from idle, which returns 0.
        if (hasRequests && result == 0f)
        {
            // logistically, the system has started loading
            result = 0.01f;
        }
        return result;
    }

    private void OnDestroy()
    {
        UnloadAll();
    }

    /// <summary>
    /// Cancels or releases every pending request, then forces each bundle's count far below zero so
    /// even pinned bundles unload. Cancelled requests no longer count as LOADING, so the guard in
    /// UpdateBundleRefCount keeps none.
    /// </summary>
    public void UnloadAll()
    {
        // Unload bundles in any status that weren't released
        foreach(var request in RequestedAssets)
        {
            ReleaseAsset(request.AssetName);
        }

        // Release all bundles (force++)
        List<string> bundleKeys = new List<string>();
        foreach(var bundle in LoadedAssetBundles)
        {
            bundleKeys.Add(bundle.Key);
        }

        for(int i = 0; i < bundleKeys.Count; i++)
        {
            UpdateBundleRefCount(bundleKeys[i], -int.MaxValue);
        }
    }

    private static void _bundleCB(InternalAssetBundle internalBundle)
    {
        
    }

    #region Helper Methods
    /// <summary>
    /// Bundles missing from BundleToURL are resident, with a path like StreamingAssets/Android/ui.
    /// isResident is set on every call, which IsCached relies on.
    /// </summary>
    private string GetUrl(string bundleName, out bool isResident)
    {
        string result = string.Empty;
        isResident = !BundleToURL.ContainsKey(bundleName);
        if (isResident)
        {
            result = Path.Combine(Application.streamingAssetsPath, GetPlatformName() + "/" + bundleName);
        }
        else
        {
            result = BundleToURL[bundleName];
        }
        return result;
    }

    /// <summary>
    /// Editor and player of one OS share a name so they use the same bundle folder. Unsupported
    /// platforms get an empty name and a warning.
    /// </summary>
    public static string GetPlatformName()
    {
        string result = string.Empty;
        switch(Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                result = "OSX";
                break;
            case RuntimePlatform.Android:
                result = "Android";
                break;
            case RuntimePlatform.IPhonePlayer:
                result = "iOS";
                break;
            case RuntimePlatform.WebGLPlayer:
                result = "WebGL";
                break;
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
                result = "Windows";
                break;
            default:
                Log.Warning(typeof(GameAssetManager),"Unsupported platform for asset bundles.");
                break;
        }

        return result;
    }

    // Used for version hash of cached web bundles
    // Not used for streaming assets file redirection
    private static uint FNV32(string inStr)
    {
        // FNV-1a: starting from the offset basis, each UTF-8 byte is XORed in and then multiplied
        // by the FNV prime, wrapping modulo 2^32. Null or empty input returns the basis.
        uint hash = 2166136261;
        if(!string.IsNullOrEmpty(inStr))
        {
            byte[] utf8 = Encoding.UTF8.GetBytes(inStr);
            for(int i = 0; i < utf8.Length; i++)
            {
                hash ^= utf8[i];
                hash *= 16777619;
            }
        }
        return hash;
    }
	#endregion
}
