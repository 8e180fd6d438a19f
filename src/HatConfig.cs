/*
 * Holds the hat list asset, loaded lazily from Resources on first access to instance, and looks
 * hats up by name.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class HatConfig : ScriptableObject
{
	public static HatConfig instance
	{
		get
		{
			// If the asset is missing, _instance stays null and the load is retried on each
			// access.
			if( _instance == null)
			{
				_instance = Resources.Load( "HatConfig" ) as HatConfig;
			}
			return _instance;
		}
	}
	private static HatConfig _instance = null;
					
	[JsonInclude]
	[HideInInspector]
	public string version = "1.0";

	public List<HatData> HatList = new List<HatData>();
	
	/// <summary>
	/// The first match wins and a missing name gives null, while GetIconPath gives an empty string.
	/// </summary>
	public HatData GetHat( string hatName )
	{
		HatData data = null;
		foreach( HatData hat in HatList )
		{
			if( hat.Name == hatName)
			{
				data = hat;
				break;
			}
		}
		return data;
	}
	
	public string GetIconPath(string hatName)
	{
		string path = string.Empty;
		foreach( HatData hat in HatList )
		{
			if( hat.Name == hatName)
			{
				path = hat.IconPath;
				break;
			}
		}
		return path;
	}
}
