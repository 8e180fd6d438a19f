/*
 * Describes the safari parks as serializable data and answers progress questions about them.
 * SafariConfig is a Resources-loaded asset holding WorldList, an ordered list of SafariData parks.
 * Its static lookups search that list by name, index, level or animal, and the previous/next
 * lookups rely on list order. Each park holds UnlockNodes, whose stages and dialogs form a
 * dependency graph through StageDependencies IDs. Unlock and completion checks combine park order,
 * PlayerState level and park-step progress, and achievement state from ServiceManager. A node's
 * achievement is looked up by AchievementOverride when set, otherwise by UniqueID, and its stages
 * count only while that achievement is not Locked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class SafariNodeData
{
	public enum SafariNodeEnvironmentType
	{
		None,
		Water,
	}
	
	public string UniqueID;
	public string AnimalName;
	public string SceneryName;
	public SafariNodeEnvironmentType Type;
	public List<SafariNodeStageData> Stages 	= new List<SafariNodeStageData>();
	public List<SafariDialog> Dialogs	= new List<SafariDialog>();
	public float SignDelay;
	public float AnimalAppearDelay;
	public string AnimalOverride;
	public string AchievementOverride;
	public string FlavorTextKey;

	public bool subObjectExpand;
	public int subObjectsSize;
	public string[] subObjects;
	/// <summary>
	/// Editor display state that is not saved with the asset.
	/// </summary>
	[NonSerialized]
	public bool showPopout;
}

[Serializable]
public class StageCameraLocator
{
	public string Name;
	public Vector3 Position;
	public Vector3 Rotation;

	[NonSerialized]
	public bool showPopout;

	public StageCameraLocator()
	{
		Name = "NAME ME";
	}

	public StageCameraLocator(string name, Vector3 pos, Vector3 rot)
	{
		Name = name;
		Position = pos;
		Rotation = rot;
	}
}

[Serializable]
public class SafariNodeStageData
{
	public string				UnlockName;
	public float				UnlockAnimationDelay;
	[NonSerialized]
	public Texture2D			Icon;		// Populated at build time
	[HideInInspector]
	public string				IconName;
	[HideInInspector]
	public string				IconFullPath; // This is only used for editor time icon previewing.
	/// <summary>
	/// IDs of stages or dialogs that must be complete first. GetPreviousDependentNode treats any ID
	/// containing "dialog" as a dialog Id within the same node.
	/// </summary>
	public List<string> 		StageDependencies = new List<string>();
	public string 				DescriptionLocKey;
	public string				ExchangeId;
	public string				StageId;
	public Vector2				GraphPosition;
	/// <summary>
	/// Resolved through SafariData.GetCameraLocator, where the name "default" builds a locator from
	/// the camera manager's start position.
	/// </summary>
	public string				CameraLocatorName;
}

[Serializable]
public class SafariDialog
{
	public string 					Id;
	public SafariDialogSetupType 	SetupType;
	public List<string> 			StageDependencies 	= new List<string>();			// Other stages that need to be completed before this one appears
	public string 					DescriptionLocKey;				// Shows this text by default
	public List<string> UpcomingTasks = new List<string>();
	public SafariDialogAnimalType 	AnimalType;
	public Vector2					GraphPosition;
	public string					PrefabOverride;
	public string					CameraLocatorName;
	public bool						ContainsPlayerName;				// If this text contains the player's name, we will need to update it when we do a detection test and get a valid token
	public bool						Last;
}

/// <summary>
/// Hard coded on purpose so when someone tries to modify this data
/// through the unity inspector their changes are not saved.
/// Reimporting a .unitypackage into the game fixes this (a little tricky I know)
/// </summary>
[Serializable]
public class SafariData
{
	[JsonInclude]
	public string Name;
	[JsonInclude]
	public string LocalizationKey;
	[JsonInclude]
	public string NewUnlockKey;
	[JsonInclude]
	public string IconPath;
	[JsonInclude]
	public string FolderName;
	[JsonInclude]
	public string PrefabName;
	[JsonInclude]
	public string GatePrefabName;
	[JsonInclude]
	public string IconsPrefabName;
	[JsonInclude]
	public int FirstLevel;
	[JsonInclude]
	public int LastLevel;
	[JsonInclude]
	public bool IsSpecialPark;
	// Parks with a chest fill it as tasks are done; RewardName is its entry in GameConfig.NamedRewards.
	[JsonInclude]
	public bool HasChest;
	[JsonInclude]
	public string RewardName;
	// Where the map's camera spline stands at this park.
	[JsonInclude]
	public float SplineOffset;
	// Level offsets from FirstLevel where the park's clouds lift, one per node of UnlockNodes.
	[JsonInclude]
	public List<int> CloudOffsets = new List<int>();

	/// <summary>
	/// Missing entries read as 0, so any node beyond the end of CloudOffsets gets offset 0.
	/// </summary>
	public int GetCloudOffsetForIndex(int index)
	{
		return index < CloudOffsets.Count ? CloudOffsets[index] : 0;
	}

	/// <summary>
	/// The park opens once this level is completed.
	/// </summary>
	public int LevelToUnlock
	{
		get { return FirstLevel - 1; }
	}

	[JsonInclude]
	public Vector3 ParkOffset = Vector3.zero;
	[JsonInclude]
	public Texture2D MotionBlurGradient;
	public string SkyCloudsPrefabName;
	public Material SkyBoxMaterial;
	public string AmbientSFX;
	public GameObject LightRigPrefab;

	public Color EnvironmentAmbientColor = Color.white;
	public Color CharacterAmbientColor = Color.white;

	//NEW FOR FEATURE CHANGES//
	[JsonInclude]
	public Color FogColor = new Color(174, 238, 255, 255);
	[JsonInclude]
	public int FogStart = 110;
	[JsonInclude]
	public int FogEnd = 130;

	[JsonInclude]
	public List<StageCameraLocator> CameraLocators = new List<StageCameraLocator>();

	[NonSerialized]
	public GameObject Model;
	[NonSerialized]
	public uint ModelUID;

	[NonSerialized]
	private bool _isComplete;

	public List<SafariNodeData> UnlockNodes 		= new List<SafariNodeData>();

	public SafariNodeStageData GateUnlockStage = null;
	public List<SafariDialog> GateUnlockDialogs = new List<SafariDialog>();

	public SafariData(string _name, string _folder, string _prefabName)
	{
		Name = _name;
		FolderName = _folder;
		PrefabName = _prefabName;
	}

	/// <summary>
	/// Unlocked when any one of three conditions holds. First, the player has completed at least
	/// FirstLevel - 1 and either the park is not special with no non-special park directly before
	/// it, or that previous park is complete. Second, the park's intro has already played. Third,
	/// the park is special and the player has completed at least FirstLevel - 1. Example: a park
	/// with FirstLevel 41 needs MaxLevelCompleted of at least 40.
	/// </summary>
	public bool IsUnlocked()
	{
		bool isUnlocked = false;

		string prevParkKey = SafariConfig.GetPreviousParkName(Name);
		int lastLevelNextPark = FirstLevel - 1;
		if((((string.IsNullOrEmpty(prevParkKey) && !IsSpecialPark) || (!string.IsNullOrEmpty(prevParkKey) && SafariManager.IsParkComplete(prevParkKey))) && PlayerState.MaxLevelCompleted >= lastLevelNextPark) ||
			(PlayerState.HasSafariParkIntroPlayed(Name)) || (PlayerState.MaxLevelCompleted >= lastLevelNextPark && IsSpecialPark))
		{
			isUnlocked = true;
		}

		return isUnlocked;
	}

	private const string CHARACTER_AMBIENT_COLOR_PROPERTY	= "_CharacterAmbientColor";
	private const string ENVIRONMENT_AMBIENT_COLOR_PROPERTY	= "_EnvironmentAmbientColor";

	/// <summary>
	/// Returns false for a locked park. Otherwise every stage of each node whose achievement is not
	/// Locked must be complete, plus the gate stage if there is one; nodes that are still Locked do
	/// not block completion. A true result is cached in _isComplete, and later calls return it
	/// without rechecking.
	/// </summary>
	public bool IsComplete()
	{
		bool isComplete = _isComplete || IsUnlocked();
		if(!_isComplete && isComplete)
		{
			if(UnlockNodes != null)
			{
				for(int i = 0; i < UnlockNodes.Count; i++)
				{
					SafariNodeData nodeData = UnlockNodes[i];
					if(nodeData != null)
					{
						string uniqueId = nodeData.UniqueID;
						if(!string.IsNullOrEmpty(nodeData.AchievementOverride))
						{
							uniqueId = nodeData.AchievementOverride;
						}

						AchievementState achievementState = ServiceManager.Achievement.GetAchievementState(uniqueId);
						if(achievementState != AchievementState.Locked && nodeData.Stages != null)
						{
							foreach(SafariNodeStageData stageData in nodeData.Stages)
							{
								if(!PlayerState.IsParkStepComplete(stageData.StageId))
								{
									isComplete = false;
									break;
								}
							}

							if(!isComplete)
							{
								break;
							}
						}
					}
				}
			}

			if(isComplete && GateUnlockStage != null)
			{
				if(!PlayerState.IsParkStepComplete(GateUnlockStage.StageId))
				{
					isComplete = false;
				}
			}

			_isComplete = isComplete;
		}

		return isComplete;
	}

	/// <summary>
	/// True when every stage of each not-Locked node is complete but the gate stage is not, meaning
	/// only the gate task remains. With no gate stage it is true as soon as the node stages are
	/// done, and with null UnlockNodes it is true.
	/// </summary>
	public bool IsOnGateTask()
	{
		bool isOnGateTask = true;

		if(UnlockNodes != null)
		{
			for(int i = 0; i < UnlockNodes.Count; i++)
			{
				SafariNodeData nodeData = UnlockNodes[i];
				if(nodeData != null)
				{
					string uniqueId = nodeData.UniqueID;
					if(!string.IsNullOrEmpty(nodeData.AchievementOverride))
					{
						uniqueId = nodeData.AchievementOverride;
					}

					AchievementState achievementState = ServiceManager.Achievement.GetAchievementState(uniqueId);
					if(achievementState != AchievementState.Locked && nodeData.Stages != null)
					{
						foreach(SafariNodeStageData stageData in nodeData.Stages)
						{
							if(!PlayerState.IsParkStepComplete(stageData.StageId))
							{
								isOnGateTask = false;
								break;
							}
						}

						if(!isOnGateTask)
						{
							break;
						}
					}
				}
			}

			if(isOnGateTask && GateUnlockStage != null)
			{
				if(PlayerState.IsParkStepComplete(GateUnlockStage.StageId))
				{
					isOnGateTask = false;
				}
			}
		}

		return isOnGateTask;
	}

	/// <summary>
	/// True if any incomplete stage of a not-Locked node has a Leaves exchange whose cost the
	/// player's leaves balance covers. Stage dependencies are not checked here.
	/// </summary>
	public bool HasAvailablePurchase()
	{
		bool hasPurchasableStage = false;

		if(UnlockNodes != null)
		{
			for(int i = 0; i < UnlockNodes.Count; i++)
			{
				SafariNodeData nodeData = UnlockNodes[i];
				if(nodeData != null)
				{
					string uniqueId = nodeData.UniqueID;
					if(!string.IsNullOrEmpty(nodeData.AchievementOverride))
					{
						uniqueId = nodeData.AchievementOverride;
					}

					AchievementState achievementState = ServiceManager.Achievement.GetAchievementState(uniqueId);
					if(achievementState != AchievementState.Locked && nodeData.Stages != null)
					{
						foreach(SafariNodeStageData stageData in nodeData.Stages)
						{
							if(!PlayerState.IsParkStepComplete(stageData.StageId))
							{
								InventoryExchange exchange = SafariManager.GetExchangeForStage(stageData);
								if(exchange != null && exchange.Resource == ResourceType.Leaves && exchange.Cost <= PlayerState.GetLeavesBalance())
								{
									hasPurchasableStage = true;
									break;
								}
							}
						}
					}
				}
			}
		}

		return hasPurchasableStage;
	}

	/// <summary>
	/// The name "default" builds a fresh locator from CameraManager.GetAndSetStartPos instead of
	/// searching. Any other name returns the first locator with that exact name, or null if none
	/// matches.
	/// </summary>
	public StageCameraLocator GetCameraLocator(string name)
	{
		StageCameraLocator locator = null;
		if(name == "default")
		{
			PRTransform pos = CameraManager.GetAndSetStartPos();
			locator = new StageCameraLocator("default", pos.pos, pos.rot.eulerAngles);
		}
		else if(CameraLocators != null)
		{
			foreach(StageCameraLocator loc in CameraLocators)
			{
				if(loc.Name == name)
				{
					locator = loc;
					break;
				}
			}
		}

		return locator;
	}

	/// <summary>
	/// A stage is purchasable when its node's achievement is not Locked, the stage itself is
	/// incomplete, and every ID in its StageDependencies is complete.
	/// </summary>
	public static bool IsStageAvailableToPurchase(SafariNodeData currNode, SafariNodeStageData stageData)
	{
		bool isStageAvailable = false;

		string uniqueId = currNode.UniqueID;
		if(!string.IsNullOrEmpty(currNode.AchievementOverride))
		{
			uniqueId = currNode.AchievementOverride;
		}

		AchievementState achievementState = ServiceManager.Achievement.GetAchievementState(uniqueId);
		if(achievementState != AchievementState.Locked && !PlayerState.IsParkStepComplete(stageData.StageId))
		{
			isStageAvailable = true;
		}

		// Check stage dependencies
		if(isStageAvailable)
		{
			foreach(string dependancy in stageData.StageDependencies)
			{
				if(!PlayerState.IsParkStepComplete(dependancy))
				{
					isStageAvailable = false;
				}
			}
		}

		return isStageAvailable;
	}

	/// <summary>
	/// Collects every currently purchasable stage of the node, in list order. Returns an empty list
	/// for a null node or null Stages.
	/// </summary>
	public static List<SafariNodeStageData> GetJustUnlockedStages(SafariNodeData currNode, SafariNodeStageData justBoughtTask)
	{
		List<SafariNodeStageData> unlockedStages = new List<SafariNodeStageData>();

		if(currNode != null && currNode.Stages != null)
		{
			for(int i = 0; i < currNode.Stages.Count; i++)
			{
				SafariNodeStageData stageData = currNode.Stages[i];
				if(stageData != null && IsStageAvailableToPurchase(currNode, stageData))
				{
					unlockedStages.Add(stageData);
				}
			}
		}

		return unlockedStages;
	}

	/// <summary>
	/// Follows only the first dependency. A non-dialog ID is returned directly. A dialog ID is
	/// followed through the node's dialogs by each dialog's first dependency until a non-dialog ID
	/// appears, for at most 5 steps. Example: a stage that depends on dialog_b, which depends on
	/// dialog_a, which depends on stage_1, returns stage_1. Returns empty if the chain ends, a
	/// dialog is not found, or 5 steps pass.
	/// </summary>
	public static string GetPreviousDependentNode(SafariNodeData currNode, SafariNodeStageData stageData)
	{
		string previousNodeKey = string.Empty;

		if(stageData != null && stageData.StageDependencies != null && stageData.StageDependencies.Count > 0)
		{
			string currCheckKey = stageData.StageDependencies[0];
			if(currCheckKey.Contains("dialog"))
			{
				int numIterations = 0;
				if(currNode != null)
				{
					while(numIterations < 5)
					{
						numIterations++;
						SafariDialog dialog = GetDialogFromName(currNode, currCheckKey);
						if(dialog != null && dialog.StageDependencies != null && dialog.StageDependencies.Count > 0)
						{
							if(!dialog.StageDependencies[0].Contains("dialog"))
							{
								previousNodeKey = dialog.StageDependencies[0];
								break;
							}
							else
							{
								currCheckKey = dialog.StageDependencies[0];
							}
						}
						else
						{
							break;
						}
					}
				}
			}
			else
			{
				previousNodeKey = currCheckKey;
			}
		}

		return previousNodeKey;
	}

	/// <summary>
	/// Finds the dialog by exact Id match. Returns null for a null node or an empty name.
	/// </summary>
	private static SafariDialog GetDialogFromName(SafariNodeData currNode, string dialogName)
	{
		SafariDialog scriptedDialog = null;

		if(currNode != null && !string.IsNullOrEmpty(dialogName))
		{
			foreach(SafariDialog dialog in currNode.Dialogs)
			{
				if(dialog.Id == dialogName)
				{
					scriptedDialog = dialog;
					break;
				}
			}
		}

		return scriptedDialog;
	}
}

public class SafariConfig : JamConfig
{
	#region SINGLETON PATTERN
	/// <summary>
	/// Loaded lazily from Resources on first access to instance. Unlike QualityConfig, nothing else
	/// runs on load.
	/// </summary>
	private static SafariConfig _instance;
	public static SafariConfig instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = Resources.Load("SafariConfig") as SafariConfig;
			}

			return _instance;
		}
	}
	#endregion

	[HideInInspector]
	[JsonInclude]
	public string version = "1.0";
	[HideInInspector]
	public List<SafariData> WorldList = new List<SafariData>();

	public static SafariData GetSafariData(string worldName)
	{
		SafariData safariData = null;

		if(instance.WorldList != null)
		{
			List<SafariData> worldList = instance.WorldList;
			for(int i = 0; i < worldList.Count; i++)
			{
				if(worldList[i].Name == worldName)
				{
					safariData = worldList[i];
					break;
				}
			}
		}

		return safariData;
	}

	/// <summary>
	/// Returns null when the index is at or past the end of the list.
	/// </summary>
	public static SafariData GetSafariDataByIndex(int index)
	{
		SafariData safariData = null;

		if(instance.WorldList != null && index < instance.WorldList.Count)
		{
			safariData = instance.WorldList[index];
		}

		return safariData;
	}

	// only need the new unlocks to happen for certain levels
	public string GetUnlockKey(int level)
	{
		string key = string.Empty;

		if(WorldList != null)
		{
			for(int i = 0; i < WorldList.Count; i++)
			{
				SafariData data = WorldList[i];
				if(data != null)
				{
					int prevLevel = data.FirstLevel-1;
					if(prevLevel > 0 && prevLevel == level)
					{
						key = data.NewUnlockKey;
						break;
					}
				}
			}
		}

		return key;
	}

	// only need the new unlocks to happen for certain levels
	public string GetParkIconForLevel(int level)
	{
		string iconName = string.Empty;

		if(WorldList != null)
		{
			for(int i = 0; i < WorldList.Count; i++)
			{
				SafariData data = WorldList[i];
				if(data != null)
				{
					int prevLevel = data.FirstLevel-1;
					if(prevLevel > 0 && prevLevel == level)
					{
						iconName = data.IconPath;
						break;
					}
				}
			}
		}

		return iconName;
	}

	/// <summary>
	/// Returns the first park whose Name equals parkName exactly, or null if none does.
	/// </summary>
	public SafariData GetParkDataFromName(string parkName)
	{
		SafariData data = null;

		if(WorldList != null)
		{
			for(int i = 0; i < WorldList.Count; i++)
			{
				SafariData checkData = WorldList[i];
				if(checkData != null && checkData.Name.Equals(parkName))
				{
					data = checkData;
					break;
				}
			}
		}

		return data;
	}

	public string GetParkIconForName(string parkName)
	{
		string iconName = string.Empty;

		if(WorldList != null)
		{
			for(int i = 0; i < WorldList.Count; i++)
			{
				SafariData data = WorldList[i];
				if(data != null && data.Name == parkName)
				{
					iconName = data.IconPath;
					break;
				}
			}
		}

		return iconName;
	}

	/// <summary>
	/// The node of the park section that holds level: node i's section ends just before the park's
	/// i-th cloud offset. Null outside every section.
	/// </summary>
	public static SafariNodeData GetNodeForLevel(int level)
	{
		foreach(SafariData park in instance.WorldList)
		{
			for(int i = 0; i < park.CloudOffsets.Count && i < park.UnlockNodes.Count; i++)
			{
				// Every section is measured from FirstLevel rather than from the previous offset,
				// so the first node whose offset exceeds level - FirstLevel wins. Example: with
				// FirstLevel 40 and offsets 5 and 10, level 42 gives node 0, level 47 gives node
				// 1, and level 50 gives no node from this park.
				if(level >= park.FirstLevel && level < park.FirstLevel + park.CloudOffsets[i])
				{
					return park.UnlockNodes[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The first node of any park whose animal is animalName, or null.
	/// </summary>
	public static SafariNodeData GetSafariNodeDataFromAnimal(string animalName)
	{
		foreach(SafariData park in instance.WorldList)
		{
			foreach(SafariNodeData node in park.UnlockNodes)
			{
				if(node.AnimalName == animalName)
				{
					return node;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The scenery of the loaded park built from nodeData, or null when it isn't loaded.
	/// </summary>
	public static SafariSceneryController GetSceneryFromNodeData(SafariNodeData nodeData)
	{
		// The comparison is by reference, so nodeData must be the same object the scenery was
		// built with.
		if(SafariManager._parkProps != null)
		{
			foreach(SafariSceneryController scenery in SafariManager._parkProps)
			{
				if(scenery != null && scenery.SceneryNode == nodeData)
				{
					return scenery;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns empty when the park is first, is not found, or is preceded by a special park.
	/// IsUnlocked treats an empty result as having no prerequisite park.
	/// </summary>
	public static string GetPreviousParkName(string name)
	{
		string previousParkName = string.Empty;

		if(instance != null)
		{
			List<SafariData> worldList = instance.WorldList;
			for(int i = 0; i < worldList.Count; i++)
			{
				if(worldList[i].Name == name)
				{
					int prevIndex = i - 1;
					if(prevIndex >= 0 && !worldList[prevIndex].IsSpecialPark)
					{
						previousParkName = worldList[prevIndex].Name;
					}
					break;
				}
			}
		}

		return previousParkName;
	}

	/// <summary>
	/// Returns the next park's LocalizationKey, not its Name. Returns empty when the park is last,
	/// is not found, or is followed by a special park.
	/// </summary>
	public static string GetNextParkNameKey(string name)
	{
		string nextParkNameKey = string.Empty;

		if(instance != null)
		{
			List<SafariData> worldList = instance.WorldList;
			for(int i = 0; i < worldList.Count; i++)
			{
				if(worldList[i].Name == name)
				{
					int nextIndex = i + 1;
					if(nextIndex < worldList.Count && !worldList[nextIndex].IsSpecialPark)
					{
						nextParkNameKey = worldList[nextIndex].LocalizationKey;
					}
					break;
				}
			}
		}

		return nextParkNameKey;
	}
}
