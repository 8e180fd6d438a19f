/// <summary>
/// Maps a critter name to a prefab name through a serialized list, reached through a shared
/// instance that is loaded from Resources on first use.
/// </summary>
public class TrackCritterConfig : JamConfig
{
	public TrackCritterData[] CritterList;

	private static TrackCritterConfig _instance;

	public TrackCritterConfig()
	{
	}

	public string GetCritterPrefabName(string name)
	{
		string text = null;
		if (!string.IsNullOrEmpty(name) && this.CritterList != null)
		{
			TrackCritterData[] critterList = this.CritterList;
			for (int i = 0; i < critterList.Length; i++)
			{
				TrackCritterData trackCritterData = critterList[i];
				// The loop never breaks, so the last entry with a matching name wins; a null or
				// empty name, null list or no match returns null.
				if (trackCritterData.Name == name)
				{
					text = trackCritterData.PrefabName;
				}
			}
		}
		return text;
	}

	public static TrackCritterConfig instance
	{
		get
		{
			if (TrackCritterConfig._instance == null)
			{
				TrackCritterConfig._instance = UnityEngine.Resources.Load("TrackCritterConfig") as TrackCritterConfig;
			}
			return TrackCritterConfig._instance;
		}
	}
}
