/*
 * Downloads an asset bundle through UnityWebRequest, passing a version and CRC so Unity's bundle
 * cache can serve it. The static WWWCount tracks how many uncached downloads are active. The
 * constructor sends the request and counts it unless isCached is set, and Dispose undoes that
 * count and releases the request. CanDownload lets callers hold back new downloads while the count
 * is at WWWMax, and the properties poll the live request.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace LANVANIA.AssetManager
{
	/**
	 * BundleRequest to download Asset Bundle from web.
	 */
	public class WebBundleRequest : BundleRequest
	{
		private UnityWebRequest webReq;
		private bool cachedReq;
		/// <summary>
		/// Shared by every request. Each uncached request adds one on creation and removes one in
		/// Dispose.
		/// </summary>
		public static int WWWCount = 0;
		private const int WWWMax = 1;

		public WebBundleRequest (string bundleName, string url, uint version, uint crc, bool isCached, uint UID) : base (UID)
		{
			Name = bundleName;
			webReq = UnityWebRequest.GetAssetBundle(url, version, crc);
			cachedReq = isCached;
			if(webReq != null)
			{
				if(!cachedReq)
				{
					WWWCount++;
				}
				webReq.SendWebRequest ();
			}
		}

		public override AssetBundle Bundle {
			get {
				AssetBundle result = null;
				if(IsDone)
				{
					// Reads the bundle from the download handler once either the request or its
					// handler reports done.
					result = ((DownloadHandlerAssetBundle)webReq.downloadHandler).assetBundle;
				}
				return result;
			}
		}

		public static bool CanDownload ()
		{
			// With WWWMax at 1, one uncached download may run at a time.
			return WWWCount < WWWMax;
		}

		public override bool IsDone {
			get {
				bool result = false;
				if(webReq != null && webReq.downloadHandler != null)
				{
					result = webReq.isDone || webReq.downloadHandler.isDone;
				}
				return result;
			}
		}
		public override bool IsError {
			get {
				bool result = true;
				if(webReq != null)
				{
					// Reports transport or HTTP failures at any time, not only once done. After
					// Dispose it is always true.
					result = webReq.isNetworkError || webReq.isHttpError;
				}
				return result;
			}
		}

		public override string Error {
			get {
				string result = string.Empty;

				if(webReq != null)
				{
					result = webReq.error;
				}

				return result;
			}
		}

		public override float Progress {
			get {
				float result = 0f;
				if(webReq != null)
				{
					result = webReq.downloadProgress;
				}
				return result;
			}
		}

		public void Abort ()
		{
			if(webReq != null)
			{
				webReq.Abort ();
			}
		}

		public override void Dispose ()
		{
			if(webReq != null)
			{
				if(!cachedReq)
				{
					WWWCount--;
					// A negative count means Dispose ran for a request that was never counted. The
					// count is only warned about, not reset.
					if(WWWCount < 0)
					{
						Log.Warning (typeof (WebBundleRequest), "WWWCount out of sync.");
					}
				}
				webReq.Dispose ();
				webReq = null;
			}
		}
	}
}
