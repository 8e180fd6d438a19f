/*
 * Builds a priority-ordered queue of asset bundles to cache ahead of use and caches them one at a
 * time through AssetManager. Init reads the BundleConfig text resource once. It queues each entry
 * that is not the comment, not resident and not already cached, provided it has a positive
 * priority or is marked critical. CacheNext requests only the head entry, and only when precaching
 * is enabled and HasCachePriority approves its priority. The completion callback removes the head
 * and calls CacheNext again, so caching runs as a serial chain. RaisePriority moves an entry
 * toward the front.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace LANVANIA.AssetManager
{
	/*
	 * This class supports Asset Bundle asynchronous precaching.
	 */
	public class PrecacheManager
	{
		/// <summary>
		/// When false, CacheNext does nothing, so the chain stops and must be restarted by another
		/// CacheNext call.
		/// </summary>
		public static bool EnablePrecaching = false;

		private class BundleEntry
		{
			public string name;
			public int priority;
			public bool wasRequested;
			public bool wasRaised;
			public BundleEntry(string name, int priority)
			{
				this.name = name;
				this.priority = priority;
				this.wasRequested = false;
				this.wasRaised = false;
			}
		}

		private const int BUNDLE_PRIORITY_FIRST = 1;
		private const int BUNDLE_PRIORITY_ONDEMAND = 0;

		public delegate bool HasCachePriorityCB(int priority);
		/// <summary>
		/// If left unset, no bundle is ever requested.
		/// </summary>
		public static HasCachePriorityCB HasCachePriority;

		private AssetManager assetManager;

		private List<BundleEntry> bundleQueue = new List<BundleEntry>();

		public PrecacheManager()
		{
		}

		/*
		 * Init the PrecacheManager with the most up-to-date Bundle Config (Manifest) and Bundle
		 * Caching priority policy.
		 */
		public void Init(AssetManager manager)
		{
			// Only the first call with a manager takes effect. A null manager leaves Init open for
			// a later call.
			if(assetManager == null)
			{
				assetManager = manager;
				if(assetManager != null)
				{
					// Load bundle config (bundle manifest)
					TextAsset bundleConfig = Resources.Load<TextAsset>("BundleConfig");
					if(bundleConfig != null)
					{
						Dictionary<string, string> dictBundles = Util.JsonToDict(bundleConfig.text);
						foreach(KeyValuePair<string, string> bundle in dictBundles)
						{
							// Each config value is matched by substring, so a value containing
							// "resident" anywhere is skipped.
							if(bundle.Key != "Comment" && !bundle.Value.Contains("resident") && !assetManager.IsCached(bundle.Key))
							{
								int priority = 0;
								if(bundle.Value.Contains("priority"))
								{
									// The priority is everything after "priority" up to the end of
									// the value, so "priority3" gives 3. Other text after the
									// number makes the conversion throw.
									int valueIndex = bundle.Value.IndexOf("priority") + "priority".Length;
									priority = Convert.ToInt32(bundle.Value.Substring(valueIndex, bundle.Value.Length - valueIndex));
								}
								// Entries without a priority stay at 0 and are queued only when
								// critical.
								if(priority > BUNDLE_PRIORITY_ONDEMAND || bundle.Value.Contains("critical"))
								{
									bundleQueue.Add(new BundleEntry(bundle.Key, priority));
								}
							}
						}
						Resources.UnloadAsset(bundleConfig);
					}
					// Ascending order, so critical entries at priority 0 come before priority 1, 2
					// and so on.
					bundleQueue.Sort((a, b) => a.priority.CompareTo(b.priority));
				}
			}
		}

		/*
		 * Asynchronous precaching of next Bundle.  This is called in serial to avoid choking
		 * IO bandwidth during this precaching operation process.
		 */
		public void CacheNext()
		{
			// The wasRequested check stops a second request for the head while it is still
			// loading.
			if(assetManager != null && EnablePrecaching && bundleQueue.Count > 0 && !bundleQueue[0].wasRequested)
			{
				if(HasCachePriority != null && HasCachePriority(bundleQueue[0].priority))
				{
					bundleQueue[0].wasRequested = true;
					assetManager.CacheBundle(bundleQueue[0].name, false, _bundleCachedCB);
				}
			}
		}

		private void _bundleCachedCB(string bundleName)
		{
			if(bundleQueue.Count > 0)
			{
				if(bundleQueue[0].wasRequested)
				{
					// Removes the head whenever it was requested. The finished bundle's name is
					// not compared.
					bundleQueue.RemoveAt(0);
				}
				CacheNext();
			}
		}

		public bool IsQueued(string bundleName, int startIndex = 0)
		{
			bool result = false;
			for(int i = startIndex; i < bundleQueue.Count; ++i)
			{
				if(bundleQueue[i].name == bundleName)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public bool IsCriticalQueued()
		{
			bool result = false;
			for(int i = 0; i < bundleQueue.Count; ++i)
			{
				// Only critical entries can sit below priority 1, because Init queues lower values
				// only when they are critical.
				if(bundleQueue[i].priority < BUNDLE_PRIORITY_FIRST)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public void RaisePriority(string bundleName)
		{
			// This is to increase priority of the queue entry that is currently to occur next.
			int index = -1;
			for(int i = 0; i < bundleQueue.Count; ++i)
			{
				if(bundleQueue[i].name == bundleName)
				{
					if(!bundleQueue[i].wasRaised)
					{
						// Marked even when the entry is not moved, so each entry can be raised
						// only once.
						bundleQueue[i].wasRaised = true;
						index = i;
					}
					break;
				}
			}

			// Only entries at index 2 or later move. Index 0 or 1 is already next, and -1 means
			// not found or already raised.
			if(index > BUNDLE_PRIORITY_FIRST)
			{
				BundleEntry entry = bundleQueue[index];
				entry.priority = BUNDLE_PRIORITY_FIRST;
				bundleQueue.RemoveAt(index);
				// Skips past a head that is already loading. For example, with [A in flight, B,
				// C], raising C gives [A, C, B].
				if(bundleQueue[0].wasRequested)
				{
					bundleQueue.Insert(BUNDLE_PRIORITY_FIRST, entry);
				}else{
					bundleQueue.Insert(BUNDLE_PRIORITY_ONDEMAND, entry);
				}
			}
		}
	}
}
