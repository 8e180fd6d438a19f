/*
 * Serializable data: InternalAsset pairs an asset name with a bundle name, and
 * InternalAssetManifest groups such pairs with a build version, a bundle manifest URL and a
 * forcedLive flag.
 */
using System.Collections.Generic;

[System.Serializable]
public class InternalAsset
{
    public string AssetName;
    public string BundleName;

    /// <summary>
    /// A parameterless constructor lets serializers create an empty instance before filling its
    /// fields.
    /// </summary>
    public InternalAsset() { }
    public InternalAsset(string assetName, string bundleName)
    {
        AssetName = assetName;
        BundleName = bundleName;
    }
}

[System.Serializable]
public class InternalAssetManifest
{
    public uint                 buildVersion        = 0;
    public string               bundleManifestUrl   = string.Empty;
    public List<InternalAsset>  assetList           = new List<InternalAsset>();
    public bool                 forcedLive          = false;
}
