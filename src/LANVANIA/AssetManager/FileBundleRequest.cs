/*
 * Loads an asset bundle from a local path behind the BundleRequest interface. The load starts in
 * the constructor, and each property polls the pending Unity request. Once Dispose drops the
 * request, the properties report not done, no bundle, zero progress and an error.
 */
using UnityEngine;

namespace LANVANIA.AssetManager
{

	/**
	 * FileBundleRequest loads Asset Bundles from disk
	 */
	public class FileBundleRequest : BundleRequest
	{
		private AssetBundleCreateRequest fileReq;

		public FileBundleRequest (string bundleName, string url, uint UID) : base (UID)
		{
			Name = bundleName;
			fileReq = AssetBundle.LoadFromFileAsync (url);
		}

		public override AssetBundle Bundle {
			get {
				AssetBundle result = null;
				// Null until loading finishes, including for a failed load.
				if (fileReq != null && fileReq.isDone) {
					result = fileReq.assetBundle;
				}
				return result;
			}
		}

		public override bool IsDone {
			get {
				bool result = false;
				if (fileReq != null) {
					result = fileReq.isDone;
				}
				return result;
			}
		}
		public override bool IsError {
			get {
				bool result = true;
				if (fileReq != null) {
					// Counts as an error only once loading has finished without a bundle. A load
					// still in progress is not an error.
					result = fileReq.isDone && fileReq.assetBundle == null;
				}
				return result;
			}
		}

		public override string Error {
			get {
				string result = string.Empty;
				if (IsError) {
					result = "Load from file failed.";
				}
				return result;
			}
		}

		public override float Progress {
			get {
				float result = 0f;
				if (fileReq != null) {
					result = fileReq.progress;
				}
				return result;
			}
		}

		public override void Dispose ()
		{
			// Only drops the request reference. The loaded bundle is not unloaded here.
			fileReq = null;
		}
	}
}
