/*
 * Loads an asset from Resources asynchronously behind the AssetRequest interface. Loading starts
 * in the constructor, and each property polls the Unity request. Once Dispose drops the request,
 * later reads report not done and an error.
 */
using UnityEngine;

namespace LANVANIA.AssetManager
{

	/**
	 * ResourceAssetRequest loads Assets from Resources.
	 */
	public class ResourceAssetRequest : AssetRequest
	{
		public ResourceRequest _request;

		public ResourceAssetRequest (string assetName, uint UID) : base (UID)
		{
			Name = assetName;
			// Only GameObject assets match, so an asset of another type with this name loads as
			// null and IsError becomes true.
			_request = Resources.LoadAsync (assetName, typeof(GameObject));
		}

		public override Object Asset {
			get {
				Object result = null;
				if(_request != null && _request.isDone)
				{
					result = _request.asset;
				}
				return result;
			}
		}

		public override bool IsDone {
			get {
				bool result = false;
				if(_request != null)
				{
					result = _request.isDone;
				}
				return result;
			}
		}

		public override bool IsError {
			get {
				bool result = true;
				if(_request != null)
				{
					// An error means loading finished with no asset. A load still in progress is
					// not an error.
					result = _request.isDone && _request.asset == null;
				}
				return result;
			}
		}

		public override string Error {
			get {
				// Always empty, even when IsError is true.
				string result = string.Empty;
				return result;
			}
		}

		public override float Progress {
			get {
				float result = 0f;
				if(_request != null)
				{
					result = _request.progress;
				}
				return result;
			}
		}

		public override void Dispose ()
		{
			_request = null;
		}		
	}
}
