using System;

/// <summary>
/// An asset bundle added by config for one client version (GameConfig.BundleAdditions).
/// </summary>
[Serializable]
public class BundleOTA
{
	public string Name;
	public string GameVersion;
	public string URL;
	public uint CRC;
	public string Hash;
	public string[] AssetList;
	// The bundle's entry as BundleConfig writes it.
	public string Keys;
}
