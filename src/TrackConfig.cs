/*
 * Track settings asset whose fields are marked for LitJson. It is loaded lazily from a Resources
 * asset named TrackConfig and cached in a static field.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class TrackConfig : JamConfig
{
    private static TrackConfig _instance;

    [HideInInspector]
    [JsonInclude]
    public string version = "1.0";

    [HideInInspector]
    [JsonInclude]
    public List<TrackData> TrackList = new List<TrackData>();

    [JsonInclude]
    public string FallbackTrack = string.Empty;

    [JsonInclude]
    public string EndOfContentModel = string.Empty;

    [JsonInclude]
    public string LockedTrack = string.Empty;

    [JsonInclude]
    public string ScrollModel = string.Empty;

    public static TrackConfig instance {
        get {
            if (_instance == null)  {
                // The as cast yields null if the asset is missing or of another type; instance
                // then returns null and the load is tried again on the next access.
                _instance = Resources.Load("TrackConfig") as TrackConfig;
             }
             return _instance;
        }
    }
}
