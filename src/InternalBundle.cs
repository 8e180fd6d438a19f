/*
 * Serializable records for bundles: each one holds a name, a hash, a download URL and a CRC, and
 * the manifest lists them under one build version.
 */
using LitJson;
using System.Collections.Generic;

/// <summary>
/// Manifest for tracking new/refreshed bundles
/// </summary>
[System.Serializable]
public class InternalBundle
{
    public string BundleName;
    public string BundleHash;
    public string URL;
    public uint CRC;

    public InternalBundle() { }
    public InternalBundle(string bundle, string hash, string url, uint crc)
    {
        BundleName = bundle;
        BundleHash = hash;
        URL = url;
        CRC = crc;
    }
    
    /// <summary>
    /// JsonIgnore keeps this derived value out of LitJson output. It is true whenever URL is null
    /// or empty, for example a bundle with no download address.
    /// </summary>
    [JsonIgnore]
    public bool IsResident
    {
        get { return string.IsNullOrEmpty(URL); }
    }
}


[System.Serializable]
public class InternalBundleManifest
{
    public uint buildVersion;
    public List<InternalBundle> bundleList = new List<InternalBundle>();
}
