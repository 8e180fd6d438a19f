/*
 * Static helpers for level JSON assets. They list the numbered level files under Resources "Json"
 * and "JsonCompressed" in numeric order, and they step to the next or previous level name within
 * the compressed list. They can also rewrite a level's JSON down to an older editor format. Before
 * it can do that, GetEditorVersion reads both levels' versions, and one downgrade function then
 * runs for each version step, from newest to oldest. ReplaceColorInRatio moves one color's spawn
 * ratio onto another color.
 */
using UnityEngine;
public class LevelsResourceManager
{
	public delegate void DowngradeFunction(System.Collections.Generic.IDictionary<string, object> levelMap);
	/// <summary>
	/// Entry i-1 converts a level to editor version i. For example, index 0 produces version 1 and
	/// index 1 produces version 2. No conversion yields anything above version 2.
	/// </summary>
	private static readonly LevelsResourceManager.DowngradeFunction[] _downgradeTargets = new LevelsResourceManager.DowngradeFunction[]
	{
		new LevelsResourceManager.DowngradeFunction(LevelsResourceManager.downgrade_v2_to_v1),
		new LevelsResourceManager.DowngradeFunction(LevelsResourceManager.downgrade_v3_to_v2)
	};
	/// <summary>
	/// Keeps only assets named like "3_12", whose first two underscore-separated parts are
	/// integers, and returns them in numeric order.
	/// </summary>
	public static System.Collections.Generic.List<TextAsset> GetLevelsJson()
	{
		System.Collections.Generic.List<TextAsset> list = new System.Collections.Generic.List<TextAsset>(Resources.LoadAll<TextAsset>("Json"));
		for (int i = list.Count - 1; i >= 0; i--)
		{
			int num;
			string[] array = list[i].name.Split(new char[]
			{
				'_'
			});

			// Because the name contains '_', the split has at least two parts, so array[1] is in
			// range. "intro" and "3_a" are dropped, while "3_12_b" is kept.
			if (!list[i].name.Contains("_") || !int.TryParse(array[0], out num) || !int.TryParse(array[1], out num))
			{
				list.RemoveAt(i);
			}
		}
		// Sorting is by number, not by text. For example, "2_9" comes before "2_10".
		list.Sort(new System.Comparison<TextAsset>(LevelsResourceManager.sortTextAssets));
		return list;
	}
	public static System.Collections.Generic.List<TextAsset> GetLevelsJsonCompressed()
	{
		System.Collections.Generic.List<TextAsset> list = new System.Collections.Generic.List<TextAsset>(Resources.LoadAll<TextAsset>("JsonCompressed"));
		for (int i = list.Count - 1; i >= 0; i--)
		{
			int num;
			string[] array = list[i].name.Split(new char[]
			{
				'_'
			});

			if (!list[i].name.Contains("_") || !int.TryParse(array[0], out num) || !int.TryParse(array[1], out num))
			{
				list.RemoveAt(i);
			}
		}
		list.Sort(new System.Comparison<TextAsset>(LevelsResourceManager.sortTextAssets));
		return list;
	}
	/// <summary>
	/// Returns an empty string when the name is not in the compressed list or is its last entry.
	/// </summary>
	public static string GetNextLevelName(string currentLevelName)
	{
		string empty = string.Empty;
		System.Collections.Generic.List<TextAsset> levelsJsonCompressed = LevelsResourceManager.GetLevelsJsonCompressed();
		for (int i = 0; i < levelsJsonCompressed.Count; i++)
		{
			if (levelsJsonCompressed[i].name == currentLevelName && i + 1 < levelsJsonCompressed.Count)
			{
				empty = levelsJsonCompressed[i + 1].name;
			}
		}
		return empty;
	}
	/// <summary>
	/// Brings a level to the reference level's editor version. Equal versions pass the text through
	/// unchanged, a newer level is downgraded step by step, and an older level is refused with
	/// resultJson set to null.
	/// </summary>
	public static bool DowngradeToReferenceLevel(string levelJsonToDowngrade, string referenceLevelJson, out string resultJson)
	{
		int editorVersion = LevelsResourceManager.GetEditorVersion(levelJsonToDowngrade);
		int editorVersion2 = LevelsResourceManager.GetEditorVersion(referenceLevelJson);
		bool result;
		if (editorVersion == editorVersion2)
		{
			resultJson = levelJsonToDowngrade;
			result = true;
		}
		else if (editorVersion > editorVersion2)
		{
			result = LevelsResourceManager.downgradeFromLevelTo(levelJsonToDowngrade, editorVersion, editorVersion2, out resultJson);
			if (result)
			{
				Log.Debug(typeof(LevelsResourceManager), string.Format("Downgraded level, version {0} to {1}", editorVersion, editorVersion2));
			}
		}
		else
		{
			resultJson = null;
			result = false;
			Log.Error(typeof(LevelsResourceManager), string.Format("You cannot upgrade a level, only downgrade, version {0} to {1}", editorVersion, editorVersion2));
		}
		return result;
	}
	/// <summary>
	/// Each step parses the JSON, stamps the lower version, applies that step's conversion and
	/// serializes the result again. Downgrading from 3 to 1 therefore sets version 2 and runs
	/// downgrade_v3_to_v2, then sets version 1 and runs downgrade_v2_to_v1.
	/// </summary>
	private static bool downgradeFromLevelTo(string levelJson, int startVersion, int targetVersion, out string downgradedJson)
	{
		bool result = true;
		downgradedJson = levelJson;
		for (int i = startVersion - 1; i >= targetVersion; i--)
		{
			// A step with no conversion ends the whole downgrade. For example, starting from
			// version 4 fails on step 3, because only two conversions exist. The output is then an
			// empty string and the result is false.
			if (i <= LevelsResourceManager._downgradeTargets.Length)
			{
				System.Collections.Generic.IDictionary<string, object> dictionary = gs.data.JSON.Parse<System.Collections.Generic.IDictionary<string, object>>(downgradedJson);
				gs.data.Data.Set<int>(dictionary, "EditorVersion", i);
				LevelsResourceManager._downgradeTargets[i - 1](dictionary);
				downgradedJson = gs.data.JSON.Stringify(dictionary);
			}
			else
			{
				Log.Error(typeof(LevelsResourceManager), string.Format("Level could not be downgraded to {0}.  The downgrade option doesn't exist.", i));
				downgradedJson = string.Empty;
				result = false;
				break;
			}
		}
		return result;
	}
	public static int GetEditorVersion(string levelJson)
	{
		// A level without an "EditorVersion" key counts as version 1.
		int result = 1;
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(levelJson);
		if (jsonData.Keys.Contains("EditorVersion"))
		{
			result = (int)jsonData["EditorVersion"];
		}
		return result;
	}
	/// <summary>
	/// Mirrors GetNextLevelName. Returns an empty string for the first entry or an unknown name.
	/// </summary>
	public static string GetPreviousLevelName(string currentLevelName)
	{
		string empty = string.Empty;
		System.Collections.Generic.List<TextAsset> levelsJsonCompressed = LevelsResourceManager.GetLevelsJsonCompressed();
		for (int i = 0; i < levelsJsonCompressed.Count; i++)
		{
			if (levelsJsonCompressed[i].name == currentLevelName && i - 1 >= 0)
			{
				empty = levelsJsonCompressed[i - 1].name;
			}
		}
		return empty;
	}
	/// <summary>
	/// Takes the last '/'-separated segment up to its first '.'. For example,
	/// "Levels/Json/3_12.json" gives "3_12", while a path with no '/' gives an empty string.
	/// </summary>
	public static string GetLevelNameFromPath(string path)
	{
		string result;
		string[] array = path.Split(new char[]
		{
			'/'
		});

		if (array.Length <= 1)
		{
			result = string.Empty;
		}
		else
		{
			result = array[array.Length - 1].Split(new char[]
			{
				'.'
			})[0];
		}
		return result;
	}
	/// <summary>
	/// Orders by the first underscore number, then by the second. Both names must parse as
	/// integers, or int.Parse throws.
	/// </summary>
	private static int sortTextAssets(TextAsset x, TextAsset y)
	{
		int num = int.Parse(x.name.Split(new char[]
		{
			'_'
		})[0]);
		int num2 = int.Parse(y.name.Split(new char[]
		{
			'_'
		})[0]);
		int result = 0;
		if (num > num2)
		{
			result = 1;
		}
		else if (num2 > num)
		{
			result = -1;
		}
		else
		{
			int num3 = int.Parse(x.name.Split(new char[]
			{
				'_'
			})[1]);
			int num4 = int.Parse(y.name.Split(new char[]
			{
				'_'
			})[1]);
			if (num3 > num4)
			{
				result = 1;
			}
			else if (num4 > num3)
			{
				result = -1;
			}
		}
		return result;
	}
	/// <summary>
	/// Gives the same numeric ordering as sortTextAssets, applied to CachedLevel names.
	/// </summary>
	private static int sortCachedLevelNames(CachedLevel x, CachedLevel y)
	{
		int num = int.Parse(x.Name.Split(new char[]
		{
			'_'
		})[0]);
		int num2 = int.Parse(y.Name.Split(new char[]
		{
			'_'
		})[0]);
		int result;
		if (num > num2)
		{
			result = 1;
		}
		else if (num2 > num)
		{
			result = -1;
		}
		else
		{
			int num3 = int.Parse(x.Name.Split(new char[]
			{
				'_'
			})[1]);
			int num4 = int.Parse(y.Name.Split(new char[]
			{
				'_'
			})[1]);
			if (num3 > num4)
			{
				result = 1;
			}
			else if (num4 > num3)
			{
				result = -1;
			}
			else
			{
				result = 0;
			}
		}
		return result;
	}
	public static void CompressAll()
	{
	}
	public static void FixCustomSpawners()
	{
	}
	/// <summary>
	/// Zeroes the ratio of colorToReplace, then gives its old value to the first color whose ratio
	/// is zero, checked in the order RED, ORANGE, YELLOW, GREEN, BLUE, PURPLE. It returns that
	/// color, or NONE when none of them is zero. All six color keys must be present.
	/// </summary>
	public static BlockColors ReplaceColorInRatio(System.Collections.Generic.Dictionary<string, float> colors, string colorToReplace)
	{
		BlockColors result = BlockColors.NONE;
		float num = colors[colorToReplace];
		colors[colorToReplace] = 0f;
		// The replaced color is now zero itself, so it can win back its own value. For example,
		// replacing ORANGE while RED is nonzero returns ORANGE unchanged if no color is zero
		// before it.
		if (colors["RED"] == 0f)
		{
			colors["RED"] = num;
			result = BlockColors.RED;
		}
		else if (colors["ORANGE"] == 0f)
		{
			colors["ORANGE"] = num;
			result = BlockColors.ORANGE;
		}
		else if (colors["YELLOW"] == 0f)
		{
			colors["YELLOW"] = num;
			result = BlockColors.YELLOW;
		}
		else if (colors["GREEN"] == 0f)
		{
			colors["GREEN"] = num;
			result = BlockColors.GREEN;
		}
		else if (colors["BLUE"] == 0f)
		{
			colors["BLUE"] = num;
			result = BlockColors.BLUE;
		}
		else if (colors["PURPLE"] == 0f)
		{
			colors["PURPLE"] = num;
			result = BlockColors.PURPLE;
		}
		return result;
	}
	public static void UpdateResources(string typetoreplace)
	{
	}
	public static void ReplaceOrangeResource()
	{
	}
	public static void UpdateLootSpawns()
	{
	}
	public static void UpdatePopsicleSaveFormat()
	{
	}
	public static void SpellingCorrect(string wrong, string correct)
	{
	}
	public static void ConvertAllToJsonPrettyPrint()
	{
	}
	public static void ChangeLevelVersions(int newVersion)
	{
	}
	/// <summary>
	/// Rewrites the board model's "ColorRatioMap" into the older keyed layout.
	/// </summary>
	private static void downgrade_v3_to_v2(System.Collections.Generic.IDictionary<string, object> levelDefData)
	{
		if (gs.data.Data.Has(levelDefData, "BoardModel"))
		{
			object rootNode = levelDefData["BoardModel"];
			LevelsResourceManager.ReplaceV1ColorRatioMapWithNewFormat(rootNode, "ColorRatioMap");
		}
	}
	/// <summary>
	/// Rewrites the "DColorRatioMap" of every entry under "LevelSpawners". Only the nested spawner
	/// objects change, so enumerating the spawner map stays valid.
	/// </summary>
	private static void downgrade_v2_to_v1(System.Collections.Generic.IDictionary<string, object> levelDefData)
	{
		if (gs.data.Data.Has(levelDefData, "LevelSpawners"))
		{
			System.Collections.Generic.IDictionary<string, object> dictionary = gs.data.Data.Get<System.Collections.Generic.IDictionary<string, object>>(levelDefData, "LevelSpawners");
			foreach (System.Collections.Generic.KeyValuePair<string, object> current in dictionary)
			{
				LevelsResourceManager.ReplaceV1ColorRatioMapWithNewFormat(current.Value, "DColorRatioMap");
			}
		}
	}
	/// <summary>
	/// Turns a map whose values are {SWITCH, DICT} records into a map keyed by each SWITCH string
	/// with its DICT as the value. SWITCH values must be unique, because Dictionary.Add throws on a
	/// duplicate key.
	/// </summary>
	private static void ReplaceV1ColorRatioMapWithNewFormat(object rootNode, string colorRatioMapKey)
	{
		if (gs.data.Data.Has(rootNode, colorRatioMapKey))
		{
			System.Collections.Generic.IDictionary<string, object> dictionary = gs.data.Data.Get<System.Collections.Generic.IDictionary<string, object>>(rootNode, colorRatioMapKey);
			System.Collections.Generic.Dictionary<string, object> dictionary2 = new System.Collections.Generic.Dictionary<string, object>();
			foreach (object current in dictionary.Values)
			{
				string value = gs.data.Data.Get<string>(current, "SWITCH");
				System.Collections.Generic.IDictionary<string, object> value2 = gs.data.Data.Get<System.Collections.Generic.IDictionary<string, object>>(current, "DICT");
				dictionary2.Add(value, value2);
			}
			gs.data.Data.Set<System.Collections.Generic.Dictionary<string, object>>(rootNode, colorRatioMapKey, dictionary2);
		}
	}
}
