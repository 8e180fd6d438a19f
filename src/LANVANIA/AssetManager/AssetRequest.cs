/*
 * Base for requests whose result is one loaded Unity object, read through Asset.
 */
using System;
using UnityEngine;

namespace LANVANIA.AssetManager
{
	public abstract class AssetRequest : BaseRequest
	{
		public AssetRequest(uint UID) : base(UID) { }

		public abstract UnityEngine.Object Asset { get; }
	}
}
