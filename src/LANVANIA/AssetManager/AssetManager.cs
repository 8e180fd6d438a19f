/*
 * Loads Unity GameObjects from asset bundles, keeping one shared copy of each loaded bundle and
 * asset and freeing bundles nobody holds. Init fills lookup tables from JSON manifests in
 * Resources. Load and CacheBundle queue a RequestTask under a fresh UID. Each Update polls
 * in-flight requests, moving finished bundles and assets into LoadedBundles and LoadedAssets, then
 * steps each task from bundle load to asset load to callback. Delivering an asset takes a
 * reference on its bundle, Unload releases it, and UnloadBundles drops bundles with no references
 * and no tasks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;

namespace LANVANIA.AssetManager
{
	public class AssetManager : MonoBehaviour
	{
		/// <summary>
		/// Set by the first Init to run; a later component finds it already set and skips all
		/// setup.
		/// </summary>
		public static AssetManager Instance        = null;

		public const string ASSET_MANIFEST         = "AssetManifest";
		public const string BUNDLE_MANIFEST        = "BundleManifest";
		/// <summary>
		/// Bundle name that makes LoadAsset read the asset with a Resources request instead of from
		/// a loaded bundle.
		/// </summary>
		public const string BUNDLE_RESOURCES       = "_resources";
		/// <summary>
		/// Request errors whose lowercased text contains this are treated as expected: they are
		/// neither logged nor allowed to trigger the error lock.
		/// </summary>
		public const string WWW_ABORTED            = "user aborted";

		public PrecacheManager PCManager           = new PrecacheManager();

		public bool ShouldUnloadBundles            = true;

		private Dictionary<string, InternalBundle> LoadedBundles = new Dictionary<string, InternalBundle>();
		/// <summary>
		/// Keyed by the names callers pass to Load; one shared GameObject per name.
		/// </summary>
		private Dictionary<string, GameObject> LoadedAssets      = new Dictionary<string, GameObject>();
		private List<RequestTask> RequestTasks                   = new List<RequestTask>();
		/// <summary>
		/// Keyed by bundle name for bundle requests and by asset name for asset requests, so each
		/// name has at most one request in flight, and Dictionary.Add throws if a second is added.
		/// </summary>
		private Dictionary<string, BaseRequest> Requests         = new Dictionary<string, BaseRequest>();

		private Dictionary<string, string> AssetToBundle  = new Dictionary<string, string>();
		/// <summary>
		/// Each UID that has been handed its asset, mapped to that asset's name; adding or removing
		/// an entry moves the bundle's count by one.
		/// </summary>
		private Dictionary<uint, string> UIDToAsset       = new Dictionary<uint, string>();

		private Dictionary<string, string> BundleToHash   = new Dictionary<string, string>();
		/// <summary>
		/// A bundle with an entry here is fetched from that URL; a bundle without one is resident
		/// and read from StreamingAssets by GetUrl.
		/// </summary>
		private Dictionary<string, string> BundleToURL    = new Dictionary<string, string>();
		private Dictionary<string, uint> BundleToCRC      = new Dictionary<string, uint>();

		/// <summary>
		/// Fallback cache version for bundles with no CRC entry; Init replaces it with the asset
		/// manifest's buildVersion.
		/// </summary>
		private uint DevelopVersion                       = 1;
		/// <summary>
		/// Starts at 1, so no task ever has UID 0 and BundleTasked can pass 0 to skip no task.
		/// </summary>
		private uint UIDCount                             = 1;
		public bool LoadEditorDirect                      = true;
		/// <summary>
		/// Busy result from the previous Update, compared with the current one so BusyEvent and
		/// IdleEvent fire only on a change.
		/// </summary>
		private bool lastBusyState                        = false;
		public bool LockOnError                           = false;

		// LockOnError optional lock-down mode
		private bool errorLocked = false;

		// Optional web debug delay
		private float debugDelay = 0;

		// Busy / Idle events
		public LANVANIAEvent BusyEvent = new LANVANIAEvent();
		public LANVANIAEvent IdleEvent = new LANVANIAEvent();
		public LANVANIAEvent ErrorEvent = new LANVANIAEvent();

		/// <summary>
		/// A loaded bundle plus its holder count: one per UIDToAsset entry using its assets and one
		/// per CacheBundle call with preLoad set. UnloadBundles frees it once the count is zero or
		/// less.
		/// </summary>
		private class InternalBundle
		{
			public string BundleName;
			public AssetBundle Bundle;
			public volatile int _refCount;

			public InternalBundle(string name, AssetBundle bundle)
			{
				BundleName = name;
				Bundle = bundle;
			}

		}

		private const int MaxArraySize                    = 256;
		/// <summary>
		/// Scratch lists reused across frames. Update uses _tempStringsA for completed request keys
		/// and UnloadBundles reuses it for bundle names, which works because each clears it before
		/// the other runs.
		/// </summary>
		private List<string> _tempStringsA                = new List<string>(MaxArraySize);
		private List<string> _tempStringsB                = new List<string>(MaxArraySize);

		#region MonoBehavior

		private void Awake()
		{
			Init();
		}

		/// <summary>
		/// The first call makes this component the singleton; outside the editor it forces bundle
		/// loading and the error lock, and a manifest with forcedLive forces the same in the
		/// editor. The bundle manifest is read only when the asset manifest has text, and
		/// PCManager.Init runs last, after the tables are filled.
		/// </summary>
		public void Init()
		{
			if (Instance == null)
			{
				Instance     = this;
				errorLocked  = false;

				if(!Application.isEditor)
				{
					LoadEditorDirect = false;
					LockOnError      = true;
				}

				if(!Debug.isDebugBuild)
				{
					debugDelay = 0;
				}

				var assetManifest  = Resources.Load(ASSET_MANIFEST, typeof(TextAsset)) as TextAsset;
				var bundleManifest = Resources.Load(BUNDLE_MANIFEST, typeof(TextAsset)) as TextAsset;

				if (assetManifest != null && !string.IsNullOrEmpty(assetManifest.text))
				{
					var assets     = JsonUtility.FromJson<InternalAssetManifest>(assetManifest.text);
					InternalBundleManifest bundles = null;

					if(bundleManifest != null && !string.IsNullOrEmpty(bundleManifest.text))
					{
						bundles = JsonUtility.FromJson<InternalBundleManifest>(bundleManifest.text);
					}

					Resources.UnloadAsset(assetManifest);

					if(bundleManifest != null)
					{
						Resources.UnloadAsset(bundleManifest);
					}

					if(assets != null)
					{
						DevelopVersion = assets.buildVersion;

						if(assets.forcedLive)
						{
							LoadEditorDirect    = false;
                            LockOnError         = true;
						}

						for (int i = 0, c = assets.assetList.Count; i < c; ++i)
						{
							// Only the file name is kept, so Prefabs/Hero.prefab is stored as
							// Hero.prefab. Two files with the same name in different folders
							// therefore collide; the first keeps its bundle and later ones only
							// log a warning.
							var name = Path.GetFileName(assets.assetList[i].AssetName);

							if (!AssetToBundle.ContainsKey(name))
							{
								AssetToBundle.Add(name, assets.assetList[i].BundleName);
							}
							else
							{
								Log.Warning(typeof(AssetManager), "AssetManager: duplicate asset found in manifest: " + assets.assetList[i].AssetName);
							}
                        }

						if(bundles != null)
						{
							// In each table the first entry for a bundle name wins, and an empty
							// URL adds nothing, which leaves that bundle resident.
							for (int i = 0, c = bundles.bundleList.Count; i < c; ++i)
							{
								if (!BundleToHash.ContainsKey(bundles.bundleList[i].BundleName))
								{
									BundleToHash.Add(bundles.bundleList[i].BundleName, bundles.bundleList[i].BundleHash);
								}

								if (!string.IsNullOrEmpty(bundles.bundleList[i].URL) && !BundleToURL.ContainsKey(bundles.bundleList[i].BundleName))
								{
									BundleToURL.Add(bundles.bundleList[i].BundleName, bundles.bundleList[i].URL);
								}

								if (!BundleToCRC.ContainsKey(bundles.bundleList[i].BundleName))
								{
									BundleToCRC.Add(bundles.bundleList[i].BundleName, bundles.bundleList[i].CRC);
								}
							}
						}
					}
				}
				else
				{
					Log.Warning(typeof(AssetManager), "AssetManager: failed to load asset manifest.");
				}

				PCManager.Init(this);
			}
		}

		/// <summary>
		/// Unlike Init, a later call overwrites earlier entries, and asset names are stored as
		/// given rather than cut down to file names. Giving a bundle a URL makes GetUrl treat it as
		/// remote.
		/// </summary>
		public void AppendBundle(string name, string url, uint crc, string hash, string[] assetList)
		{
			BundleToHash[name] = hash;
			BundleToURL[name]  = url;
			BundleToCRC[name]  = crc;

			if(assetList != null && assetList.Length > 0)
			{
				for(int i = 0; i < assetList.Length; ++i)
				{
					AssetToBundle[assetList[i]] = name;
				}
			}
		}

		/// <summary>
		/// Always consumes and returns a new UID, even for invalid arguments; that UID is what
		/// Unload takes. The callback runs at once when the asset is already loaded (after taking a
		/// reference) or when no bundle is known for it (with null); otherwise a task is queued and
		/// Update invokes the callback later.
		/// </summary>
		public uint Load(string assetName, Action<GameObject> _callback)
		{
			var uid = UIDCount++;

			if (_callback != null && !string.IsNullOrEmpty(assetName))
			{
				if (LoadedAssets.ContainsKey(assetName))
				{
					var goA = LoadedAssets[assetName];

					if(goA != null)
					{
						Ref(uid, assetName);

						Util.SafeInvoke(_callback, goA);
					}
					else
					{
						Log.Warning(typeof(AssetManager), "AssetManager: null entry found in LoadedAssets");

						Util.SafeInvoke(_callback, (GameObject)null);
					}
				}
				else
				{
					var bundleName = GetBundleNameForAsset(assetName);

					if (bundleName != null)
					{
						var reqItem = new RequestTask(bundleName
							                             ,assetName
							                             ,uid
							                             ,debugDelay
							                             ,_callback);

						RequestTasks.Add(reqItem);
					}
					else
					{
						Util.SafeInvoke(_callback, (GameObject)null);
					}
				}
			}
			else
			{
				Log.Warning(typeof(AssetManager), "AssetManager: RequestAsset must have a valid asset name and callback.");
			}

			return uid;
		}

		/// <summary>
		/// Synchronously opens a resident bundle from StreamingAssets; it does nothing in
		/// editor-direct mode and only warns for bundles that have a URL.
		/// </summary>
		public void LoadSync(string bundleName)
		{
			if(!LoadEditorDirect)
			{
				bool isResident   = false;
				var url           = GetUrl(bundleName, out isResident);

				if(isResident)
				{
					AssetBundle bundle = AssetBundle.LoadFromFile(url);

					if(bundle == null)
					{
						Log.Warning(typeof(AssetManager), "Failed to load bundle " + bundleName );
					}
				}
				else
				{
					Log.Warning(typeof(AssetManager), "Cannot LoadSync from non resident bundle " + bundleName );
				}
			}
		}

		public void CacheBundle(string bundleName, bool preLoad, Action<string> _callback)
		{
			// By operator precedence this is preLoad || (has URL && not cached): a preload always
			// fetches, otherwise only an uncached remote bundle is fetched. Example: a resident
			// bundle with preLoad false goes straight to the callback.
			bool preCache = preLoad || BundleToURL.ContainsKey(bundleName) && !IsCached(bundleName);

			if (preCache && !IsBundleLoadedOrLoading(bundleName) && !LoadEditorDirect)
			{
				// The task has an empty asset name, so UpdateTask completes it with a null result
				// once the bundle is in LoadedBundles, and IsBusy ignores it.
				var uid = UIDCount++;;

				var task = new RequestTask(bundleName
										  ,string.Empty
										  ,uid
										  ,debugDelay
										  ,obj =>
										  {
										  	if(preLoad)
										  	{
										  		// The extra reference keeps UnloadBundles from
										  		// freeing the preloaded bundle. Without preLoad
										  		// nothing holds it, so unless another task or
										  		// reference does, it is unloaded in the same Update
										  		// that completes the task.
										  		UpdateBundleRefCount(bundleName, 1);
										  	}
										  	
										  	Util.SafeInvoke(_callback, bundleName);
									  	  });

				RequestTasks.Add(task);
			}
			else
			{
				Util.SafeInvoke(_callback, bundleName);
			}
		}

		/// <summary>
		/// Cancelling first makes UpdateRequest discard a request that finishes later; UnRef then
		/// releases any reference the UID already holds.
		/// </summary>
		public void Unload(uint UID)
		{
			CancelTask(UID);

			UnRef(UID);
		}

		/// <summary>
		/// A UID counts once however often it is referenced.
		/// </summary>
		private void Ref(uint UID, string assetName)
		{
			if (!UIDToAsset.ContainsKey(UID))
			{
				UIDToAsset.Add(UID, assetName);
				UpdateBundleRefCount(GetBundleNameForAsset(assetName), +1);
			}
		}

		/// <summary>
		/// UIDs that never received their asset are not in UIDToAsset and change nothing.
		/// </summary>
		private void UnRef(uint UID)
		{
			if (UIDToAsset.ContainsKey(UID))
			{
				var assetName = UIDToAsset[UID];

				if(!string.IsNullOrEmpty(assetName) && !UIDToAsset.ContainsValue(assetName))
				{
					LoadedAssets.Remove(assetName);
				}

				UIDToAsset.Remove(UID);

				UpdateBundleRefCount(GetBundleNameForAsset(assetName), -1);
			}
		}

		/// <summary>
		/// The cancelled status stops UpdateTask from advancing the task and makes UpdateRequest
		/// discard its result; a web download with the same UID is aborted as well.
		/// </summary>
		private void CancelTask(uint UID)
		{
			var task = GetTask(UID);

			if(task != null)
			{
				task.Status = RequestTask.LoadStatus.CANCELLED;
			}

			var wwwReq = GetRequest(UID) as WebBundleRequest;

			if(wwwReq != null)
			{
				wwwReq.Abort();
			}
		}

		/// <summary>
		/// AssetBundleManifest resolves to the bundle named by GetPlatformName; an empty or unknown
		/// name gives null.
		/// </summary>
		public string GetBundleNameForAsset(string assetName)
		{
			string result = null;

			if (!string.IsNullOrEmpty(assetName))
			{
				if (assetName.Equals("AssetBundleManifest"))
				{
					result = GetPlatformName();
				}
				else if (AssetToBundle.ContainsKey(assetName))
				{
					result = AssetToBundle[assetName];
				}
			}

			return result;
		}

		/// <summary>
		/// Does nothing for empty names or for bundles not in LoadedBundles.
		/// </summary>
		private void UpdateBundleRefCount(string bundleName, int count)
		{
			if(!string.IsNullOrEmpty(bundleName) && LoadedBundles.ContainsKey(bundleName))
			{
				var ib = LoadedBundles[bundleName];

				if(ib != null)
				{
					ib._refCount += count;

					Log.Debug(typeof(AssetManager), "Bundle (" + bundleName + ") ref count is now " + ib._refCount);
				}
			}
		}

		/// <summary>
		/// Requests are polled before tasks, so a result finished this frame is already in
		/// LoadedBundles or LoadedAssets when its task checks. Finished keys are collected and
		/// removed afterwards because a Dictionary cannot change during foreach.
		/// </summary>
		private void Update()
		{
			List<string> completedList = _tempStringsA;

			if(Instance != null)
			{
				if (Requests.Count > 0)
				{
					foreach (var kvp in Requests)
					{
						if (UpdateRequest(kvp.Value))
						{
							completedList.Add(kvp.Key);
						}
					}

					for (int i = 0, c = completedList.Count; i < c; ++i)
					{
						Requests.Remove(completedList[i]);
					}

					completedList.Clear();
				}

				if (!InErrorState())
				{
					// Walking backwards lets RemoveAt drop a completed task without skipping the
					// next one. While the error lock is set no task advances, though in-flight
					// requests still finish.
					for (int i = RequestTasks.Count - 1; i >= 0; --i)
					{
						var task = RequestTasks[i];

						if (task != null)
						{
							UpdateTask(task);

							if (task.Status == RequestTask.LoadStatus.COMPLETE)
							{
								RequestTasks.RemoveAt(i);
							}
						}
					}
				}
				
				UnloadBundles();

				var wasBusy = lastBusyState;
				var isBusy = IsBusy();

				lastBusyState = isBusy;

				if (wasBusy && !isBusy)
				{
					IdleEvent.Invoke();
				}

				if (!wasBusy && isBusy)
				{
					BusyEvent.Invoke();
				}
			}
		}

		/// <summary>
		/// Moves a task at most one stage per call: WAITING, LOADING_BUNDLE, LOADING_ASSET,
		/// COMPLETE. When its asset or bundle is already loaded or being loaded for another task,
		/// it waits and reuses that result instead of starting a second request. A stage that ends
		/// with neither a loaded result nor a live request counts as a failure.
		/// </summary>
		private void UpdateTask(RequestTask task)
		{
			if (task != null)
			{
				if(task.CanRun() && task.Status != RequestTask.LoadStatus.COMPLETE && task.Status != RequestTask.LoadStatus.CANCELLED)
				{
					// Covers both this task's own asset request and one started by another task
					// for the same name; the callback waits until the asset is in LoadedAssets.
					if(task.Status == RequestTask.LoadStatus.LOADING_ASSET || IsAssetLoadedOrLoading(task.AssetName))
					{
						if (LoadedAssets.ContainsKey(task.AssetName))
						{
							Ref(task.UID, task.AssetName);

							Util.SafeInvoke(task.Callback, LoadedAssets[task.AssetName]);
							task.Status = RequestTask.LoadStatus.COMPLETE;
						}
					}
					else if (LoadEditorDirect)
					{
						Requests.Add(task.AssetName, LoadAsset(task));
						task.Status = RequestTask.LoadStatus.LOADING_ASSET;
					}
					else if(task.Status == RequestTask.LoadStatus.LOADING_BUNDLE || IsBundleLoadedOrLoading(task.BundleName))
					{
						if (LoadedBundles.ContainsKey(task.BundleName))
						{
							// Tasks from CacheBundle carry an empty asset name and finish as soon
							// as the bundle is loaded.
							if(task.AssetName == string.Empty)
							{
								Util.SafeInvoke(task.Callback, (GameObject)null);
								task.Status = RequestTask.LoadStatus.COMPLETE;
							}
							else
							{
								Requests.Add(task.AssetName, LoadAsset(task));
								task.Status = RequestTask.LoadStatus.LOADING_ASSET;
							}
						}
					}
					else
					{
						var bundleRequest = LoadBundle(task);

						// Null means the bundle cannot be fetched yet, for example a remote,
						// uncached bundle while downloads are not allowed; the task stays WAITING
						// and tries again next Update.
						if (bundleRequest != null)
						{
							Requests.Add(task.BundleName, bundleRequest);
							task.Status = RequestTask.LoadStatus.LOADING_BUNDLE;
						}
					}

					// An errored request has been removed from Requests, so a LOADING_BUNDLE task
					// whose bundle is neither loaded nor requested has failed.
					if(task.Status == RequestTask.LoadStatus.LOADING_BUNDLE && !IsBundleLoadedOrLoading(task.BundleName))
					{
						Log.Warning(this, "AssetManager: Bundle failed to load: " + task.BundleName);

						// With the lock on, a task carrying an asset goes back to WAITING and
						// retries after ClearErrorState; bundle-only tasks finish with null.
						if (LockOnError && !string.IsNullOrEmpty(task.AssetName))
						{
							// keep it locked until error is cleared
							task.Status = RequestTask.LoadStatus.WAITING;
						}
						else
						{
							Util.SafeInvoke(task.Callback, (GameObject)null);
							task.Status = RequestTask.LoadStatus.COMPLETE;
						}
					}
					else if(task.Status == RequestTask.LoadStatus.LOADING_ASSET && !IsAssetLoadedOrLoading(task.AssetName))
					{
						Log.Warning(this, "AssetManager: Asset failed to load: " + task.AssetName);

						if (LockOnError)
						{
							// keep it locked until error is cleared
							task.Status = RequestTask.LoadStatus.WAITING;
						}
						else
						{
							Util.SafeInvoke(task.Callback, (GameObject)null);
							task.Status = RequestTask.LoadStatus.COMPLETE;
						}
					}
				}
				else if(task.Status == RequestTask.LoadStatus.CANCELLED && GetRequest(task.UID) == null)
				{
					// A cancelled task stays in RequestTasks until no request with its UID
					// remains, so UpdateRequest can still see it as cancelled when that request
					// finishes.
					task.Status = RequestTask.LoadStatus.COMPLETE;
				}
			}
		}

		/// <summary>
		/// Returns true when the request should leave Requests. IsError is checked before IsDone,
		/// so a finished BundleAssetRequest with a null asset takes the error path.
		/// </summary>
		private bool UpdateRequest(BaseRequest request)
		{
			bool isComplete = false;

			if (request != null && !request.IsError)
			{
				if (request.IsDone)
				{
					bool isCancelled = IsUIDCancelled(request.UID);

					var assetRequest = request as AssetRequest;

					if (assetRequest != null)
					{
						if (isCancelled)
						{
							// A cancelled asset request is not stored; UnRef covers a UID that was
							// already referenced.
							UnRef(request.UID);
						}
						else if (!LoadedAssets.ContainsKey(assetRequest.Name))
						{
							LoadedAssets.Add(assetRequest.Name, assetRequest.Asset as GameObject);
						}
						else
						{
							Log.Warning(this, "AssetManager: Duplicate asset request: " + assetRequest.Name);
						}
					}
					else
					{
						var bundleRequest = request as BundleRequest;

						if (bundleRequest != null)
						{
							// The bundle is kept even for a cancelled UID if another task still
							// names it; otherwise a cancelled result is unloaded at once.
							if (!isCancelled || BundleTasked(bundleRequest.Name, request.UID))
							{
								if (!LoadedBundles.ContainsKey(bundleRequest.Name))
								{
									LoadedBundles.Add(bundleRequest.Name, new InternalBundle(bundleRequest.Name, bundleRequest.Bundle));
								}
								else
								{
									Log.Warning(this, "AssetManager: Duplicate bundle request: " + bundleRequest.Name);
								}
							}
							else if (bundleRequest.Bundle != null)
							{
								bundleRequest.Bundle.Unload(true);
							}
						}
					}

					request.Dispose();

					isComplete = true;
				}
			}
			else if (request != null)
			{
				bool expectedError = false;

				if(!string.IsNullOrEmpty(request.Error))
				{
					if(request.Error.ToLower().Contains(WWW_ABORTED))
					{
						expectedError = true;
					}
				}

				if(!expectedError)
				{
					Log.Warning(this, "AssetManager: request error for asset: " + request.Name);

					request.Dispose();

					// Only failures whose task carries an asset name lock the manager; bundle-only
					// precache failures are just logged.
					if(LockOnError && !string.IsNullOrEmpty(GetTask(request.UID).AssetName))
					{
						SetErrorState();
					}
				}

				request.Dispose();

				isComplete = true;
			}

			return isComplete;
		}

		/// <summary>
		/// Frees each bundle whose count is zero or less and that no task names, cancelled tasks
		/// included, together with the cached assets mapped to it; Unload(true) also destroys
		/// objects already loaded from it. Candidates are gathered first and removed in a second
		/// pass because the dictionaries cannot change while they are enumerated.
		/// </summary>
		private void UnloadBundles()
		{
			if (ShouldUnloadBundles && LoadedBundles.Count > 0)
			{
				List<string> bundleUnloadList = _tempStringsA;
				List<string> assetUnloadList  = _tempStringsB;

				foreach (var kvp in LoadedBundles)
				{
					var ib = kvp.Value;

					if (ib != null && ib._refCount <= 0 && !BundleTasked(ib.BundleName, 0))
					{
						if (LoadedAssets.Count > 0)
						{
							foreach (var kv in LoadedAssets)
							{
								if (GetBundleNameForAsset(kv.Key) == ib.BundleName)
								{
									assetUnloadList.Add(kv.Key);
								}
							}
						}

						bundleUnloadList.Add(ib.BundleName);
					}
				}

				if (assetUnloadList.Count > 0)
				{
					for (int i = 0, c = assetUnloadList.Count; i < c; ++i)
					{
						if (LoadedAssets.ContainsKey(assetUnloadList[i]))
						{
							LoadedAssets[assetUnloadList[i]] = null;
							LoadedAssets.Remove(assetUnloadList[i]);
						}
					}

					assetUnloadList.Clear();
				}

				if (bundleUnloadList.Count > 0)
				{
					for (int i = 0, c = bundleUnloadList.Count; i < c; ++i)
					{
						var ib = LoadedBundles[bundleUnloadList[i]];

						if (ib != null)
						{
							if (ib.Bundle != null)
							{
								ib.Bundle.Unload(true);
							}

							ib.Bundle = null;

							LoadedBundles.Remove(bundleUnloadList[i]);

							Log.Debug(typeof(AssetManager), "Bundle (" + ib.BundleName + ") has been unloaded.");
						}
					}

					bundleUnloadList.Clear();
				}
			}
		}

		/// <summary>
		/// Resident bundles are read from file. Remote ones go through WebBundleRequest when
		/// downloads are allowed or the bundle is already cached, using the same version as
		/// IsCached. Otherwise, if the precache manager has the bundle queued, its priority is
		/// raised and null is returned.
		/// </summary>
		private BundleRequest LoadBundle(RequestTask task)
		{
			BundleRequest req = null;

			bool isResident   = false;
			var url           = GetUrl(task.BundleName, out isResident);

			if (isResident)
			{
				req = new FileBundleRequest(task.BundleName, url, task.UID);
			}
			else
			{
				bool isCached     = IsCached(task.BundleName);

				if (WebBundleRequest.CanDownload() || isCached)
				{
					if(!isCached)
					{
						Log.Info(typeof(AssetManager), "Downloading bundle: " + task.BundleName);
					}

					req = new WebBundleRequest(task.BundleName, url, GetVersion(task.BundleName), GetCRC(task.BundleName), isCached, task.UID);
				}
				else if(PCManager.IsQueued(task.BundleName, 1))
				{
					PCManager.RaisePriority(task.BundleName);
				}
			}

			return req;
		}

		/// <summary>
		/// Assets of the _resources bundle come from Resources and others from their loaded bundle;
		/// null is returned when neither applies.
		/// </summary>
		private AssetRequest LoadAsset(RequestTask task)
		{
			AssetRequest req = null;

			if (LoadEditorDirect)
			{

			}
			else if (task.BundleName == BUNDLE_RESOURCES)
			{
				req = new ResourceAssetRequest(task.AssetName, task.UID);
			}
			else if (LoadedBundles.ContainsKey(task.BundleName))
			{
				req = new BundleAssetRequest(task.AssetName, LoadedBundles[task.BundleName].Bundle, task.UID);
			}

			return req;
		}

		/// <summary>
		/// Every task is cancelled at once, but bundles and assets are released only when IsBusy is
		/// false. Cancelled tasks stay in RequestTasks until their requests drain, so a call made
		/// while asset tasks exist releases nothing.
		/// </summary>
		public void UnloadAll()
		{
			for (int i = 0, c = RequestTasks.Count; i < c; ++i)
			{
				RequestTasks[i].Status = RequestTask.LoadStatus.CANCELLED;
			}

			if (!IsBusy())
			{
				foreach (var kvp in LoadedBundles)
				{
					if (kvp.Value.Bundle != null)
					{
						kvp.Value.Bundle.Unload(true);
						kvp.Value.Bundle = null;
					}
				}

				LoadedAssets.Clear();
				LoadedBundles.Clear();
			}
		}

		private void OnDestroy()
		{
			// New event objects drop every listener on BusyEvent and IdleEvent.
			UnloadAll();

			BusyEvent = new LANVANIAEvent();
			IdleEvent = new LANVANIAEvent();

			if (Instance == this)
			{
				Instance  = null;
			}
		}

		#endregion

		#region Utility Methods

		/// <summary>
		/// The bundle's CRC serves as its cache version, falling back to DevelopVersion; IsCached
		/// and LoadBundle both use it, so the version checked matches the version requested.
		/// </summary>
		private uint GetVersion(string bundleName)
		{
			uint id = DevelopVersion;

			if (BundleToCRC.ContainsKey(bundleName))
			{
				id = BundleToCRC[bundleName];
			}

			return id;
		}

		private uint GetCRC(string bundleName)
		{
			uint id = 0;

			if (BundleToCRC.ContainsKey(bundleName))
			{
				id = BundleToCRC[bundleName];
			}

			return id;
		}

		/// <summary>
		/// Resident bundles always count as cached. A remote one is looked up in Unity's cache
		/// under its URL with a Hash128 whose last word is the version; for example, version 0x1234
		/// gives Hash128(0, 0, 0, 0x1234).
		/// </summary>
		public bool IsCached(string bundleName)
		{
			bool result    = false;
			bool isResident = false;

			if (!string.IsNullOrEmpty(bundleName))
			{
				var url = GetUrl(bundleName, out isResident);

				if (!string.IsNullOrEmpty(url))
				{
					var version = GetVersion(bundleName);
					result = Caching.IsVersionCached(url, new Hash128(0, 0, 0, version));
				}
			}

			return (isResident) ? true : result;
		}

		public bool IsUIDCancelled(uint UID)
		{
			bool result = false;

			for (int i = 0, c = RequestTasks.Count; i < c; ++i)
			{
				var task = RequestTasks[i];

				if (task.UID == UID && task.Status == RequestTask.LoadStatus.CANCELLED)
				{
					result = true;
					break;
				}
			}

			return result;
		}

		public bool HasLoadedBundle(string bundleName)
		{
			return LoadedBundles.ContainsKey(bundleName);
		}

		public bool HasCriticalDownload()
		{
			return PCManager.IsCriticalQueued();
		}

		private BaseRequest GetRequest(uint UID)
		{
			BaseRequest result = null;

			foreach(var kvp in Requests)
			{
				if(kvp.Value.UID == UID)
				{
					result = kvp.Value;
					break;
				}
			}

			return result;
		}

		private RequestTask GetTask(uint UID)
		{
			RequestTask result = null;

			for(int i = 0, c = RequestTasks.Count; i < c; ++i)
			{
				var task = RequestTasks[i];

				if(task.UID == UID)
				{
					result = task;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Counts tasks in any status, cancelled ones included. Passing 0 checks every task because
		/// UIDs start at 1.
		/// </summary>
		private bool BundleTasked(string bundleName, uint ignoreUID)
		{
			bool result = false;

			for (int i = 0, c = RequestTasks.Count; i < c; ++i)
			{
				var task = RequestTasks[i];

				if( task.UID != ignoreUID && task.BundleName == bundleName)
				{
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Bundle and asset names share the Requests dictionary, so a name counts as loading while
		/// it is a key there.
		/// </summary>
		public bool IsBundleLoadedOrLoading(string bundleName)
		{
			return LoadedBundles.ContainsKey(bundleName) || Requests.ContainsKey(bundleName);
		}

		public bool IsAssetLoadedOrLoading(string assetName)
		{
			return LoadedAssets.ContainsKey(assetName) || Requests.ContainsKey(assetName);
		}

		/// <summary>
		/// Only tasks carrying an asset name make this true; requests alone or bundle-only
		/// CacheBundle tasks do not. Example: a single CacheBundle download in flight gives false.
		/// </summary>
		public bool IsBusy()
		{
			bool result = false;

			if (Requests.Count > 0 || RequestTasks.Count > 0)
			{
				for (int i = 0, c = RequestTasks.Count; i < c; ++i)
				{
					if (!string.IsNullOrEmpty(RequestTasks[i].AssetName))
					{
						result = true;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// True only while a web request is open and some asset task waits on a bundle that is not
		/// yet cached.
		/// </summary>
		public bool HasActiveDownload()
		{
			bool result = false;

			if (WebBundleRequest.WWWCount > 0)
			{
				for (int i = 0, c = RequestTasks.Count; i < c; ++i)
				{
					if (!string.IsNullOrEmpty(RequestTasks[i].AssetName) && !IsCached(RequestTasks[i].BundleName))
					{
						result = true;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Sums the positive progress of in-flight requests and divides by the task count, with 1
		/// as the minimum. Example: two tasks, one request at 0.6 and one not started, gives 0.3.
		/// </summary>
		public float Progress()
		{
			float progress = 0.0f;

			foreach (var kvp in Requests)
			{
				var p = kvp.Value.Progress;

				if(p > 0)
				{
					progress += p;
				}
			}

			int count = 1;

			if (RequestTasks.Count > count)
			{
				count = RequestTasks.Count;
			}

			return progress / count;
		}

		public bool IsUnloaded()
		{
			int count = 0;

			count += LoadedAssets.Count;
			count += LoadedBundles.Count;
			count += Requests.Count;
			count += RequestTasks.Count; 

			return count == 0;
		}

		public bool InErrorState()
		{
			return errorLocked;
		}

		public void ClearErrorState()
		{
			errorLocked = false;
		}

		/// <summary>
		/// Raises ErrorEvent and logs only on the change from unlocked to locked. Update then stops
		/// advancing tasks until ClearErrorState, after which tasks reset to WAITING retry.
		/// </summary>
		public void SetErrorState()
		{
			if (!errorLocked)
			{
				errorLocked = true;
				ErrorEvent.Invoke();
				Log.Warning(typeof(AssetManager), "AssetManager locked due to error.");
			}
		}

		/// <summary>
		/// A bundle with no URL entry is resident at
		/// StreamingAssets/&lt;platform&gt;/&lt;bundle&gt;; for example, bundle ui on Android
		/// resolves to the streaming assets path followed by Android/ui.
		/// </summary>
		private string GetUrl(string bundleName, out bool isResident)
		{
			var result = string.Empty;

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

		public string GetLoadedBundles()
		{
			var result = new StringBuilder();

			foreach(var kvp in LoadedBundles)
			{
				result.AppendLine(kvp.Key);
			}

			return result.ToString();
		}

		public string GetLoadedAssets()
		{
			var result = new StringBuilder();

			foreach(var kvp in LoadedAssets)
			{
				if(kvp.Value != null)
				{
					result.AppendLine(kvp.Key);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Folder name used in resident bundle paths and as the AssetBundleManifest bundle name;
		/// any platform not listed gets an empty string and a warning.
		/// </summary>
		public static string GetPlatformName()
		{
			string result = string.Empty;

			switch (Application.platform)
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
					Log.Warning(typeof(AssetManager), "AssetManager: Unsupported platform for asset bundles.");
				break;
			}

			return result;
		}

		/// <summary>
		/// 32-bit FNV-1a over the UTF-8 bytes: each byte is XORed in, then the hash is multiplied
		/// by the FNV prime, with uint arithmetic wrapping in the default unchecked context. Null
		/// or empty input returns the offset basis unchanged.
		/// </summary>
		private static uint FNV32(string inStr)
		{
			uint hash = 2166136261;

			if (!string.IsNullOrEmpty(inStr))
			{
				byte[] bytes = Encoding.UTF8.GetBytes(inStr);

				for (int i = 0, c = bytes.Length; i < c; ++i)
				{
					hash = hash ^ bytes[i];
					hash = hash * 16777619;
				}
			}

			return hash;
		}

		#endregion
	}
}
