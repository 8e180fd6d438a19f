/*
 * Loads one GameObject asynchronously by name from an already loaded AssetBundle and reports
 * Unity's request state. A null bundle creates no request, so the object never reports done, error
 * or progress. Dispose only drops the Unity request.
 */
using System;
using UnityEngine;

namespace LANVANIA.AssetManager
{
	public class BundleAssetRequest : AssetRequest
	{
		private AssetBundleRequest _request = null;

		public BundleAssetRequest(string assetName, AssetBundle bundle, uint UID) : base(UID)
		{
			Name = assetName;

			if (bundle != null)
			{
				_request = bundle.LoadAssetAsync(assetName, typeof(GameObject));
			}
		}

		public override UnityEngine.Object Asset
		{
			get
			{
				UnityEngine.Object result = null;

				if (_request != null && _request.isDone)
				{
					result = _request.asset;
				}

				return result;
			}
		}

		public override bool IsDone
		{
			get
			{
				bool result = false;

				if (_request != null)
				{
					result = _request.isDone;
				}

				return result;
			}
		}

		public override bool IsError
		{
			get
			{
				bool result = false;

				if (_request != null)
				{
					// A finished request with no asset counts as an error, and because Error stays
					// empty AssetManager logs it as an unexpected failure.
					if (_request.isDone && _request.asset == null)
					{
						result = true;
					}
				}

				return result;
			}
		}

		public override string Error
		{
			get { return string.Empty; }
		}

		public override float Progress
		{
			get
			{
				float result = 0;

				if (_request != null)
				{
					result = _request.progress;
				}

				return result;
			}
		}

		public override void Dispose()
		{
			_request = null;
		}
	}
}
