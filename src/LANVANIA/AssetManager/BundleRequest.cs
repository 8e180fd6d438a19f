/*
 * Base for requests that yield a whole AssetBundle, which AssetManager stores in LoadedBundles.
 */
using UnityEngine;

namespace LANVANIA.AssetManager
{
	public abstract class BundleRequest : BaseRequest
	{
		public BundleRequest(uint UID) : base(UID) { }

		public abstract AssetBundle Bundle { get; }
	}
}
