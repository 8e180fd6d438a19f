using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The animals and the animation clip names their prefabs share, read from Resources/AnimalConfig.
/// </summary>
[Serializable]
public class AnimalConfig
{
	private static AnimalConfig _instance;

	public static AnimalConfig instance
	{
		get
		{
			if (_instance == null)
			{
				TextAsset asset = Resources.Load<TextAsset>("AnimalConfig");
				_instance = JsonMapper.ToObject<AnimalConfig>(asset.text);
			}
			return _instance;
		}
	}

	// In park order.
	public List<AnimalData> AnimalList = new List<AnimalData>();

	// Map and park.
	public string IdleAnim;
	public string WalkAnim;
	public string TurnAnim;
	public string InteractAnim;
	public string SafariSceneryInteractAnim;
	public string SafariDialogIdle;
	public string HeroPose;
	public string HeroPoseIntro;
	public string HeroPoseEnd;

	// Board.
	public string GameboardIdle;
	public string GameboardPoke;
	public string GameboardCelebrate;
	public string GameboardWin;
	public string GameboardWinIntro;
	public string BreakerJump;
	public string BreakerJumpAnticipation;
	public string BreakerJumpLoop;
	public string BreakerJumpFollowThrough;
	public string BreakerCelebrate;
	public string CrossBreakerDown;

	// Dialog scenes.
	public string DialogScreenIntro;
	public string DialogScreenIdle;
	public string DialogConnect;
	public string DialogConnectThanks;
	public string DialogThanksForConnectingIdle;
	public string EndOfContentIntro;
	public string EndOfContentIdle;
	public string PlayMoreLevelsIntro;
	public string PlayMoreLevelsIdle;
	public string VisitYourParksIntro;
	public string VisitYourParksIdle;

	/// <summary>
	/// The animal with this unique name, or null.
	/// </summary>
	public AnimalData GetAnimal(string animalName)
	{
		return AnimalList.Find(a => a.Name == animalName);
	}

	public List<AnimalData> GetOrderedAnimalList()
	{
		return new List<AnimalData>(AnimalList);
	}

	/// <summary>
	/// A listed animal's prefab; the board's own creatures ("frog", "panda"...) are prefabs of
	/// their own name.
	/// </summary>
	public string GetAnimalPrefabName(string animalName)
	{
		AnimalData animal = GetAnimal(animalName);
		return animal != null ? animal.PrefabName : animalName;
	}

	public string GetIconName(string animalName)
	{
		AnimalData animal = GetAnimal(animalName);
		return animal != null ? "icon" + animal.IconID : null;
	}

	public string GetTokenName(string animalName)
	{
		AnimalData animal = GetAnimal(animalName);
		return animal != null ? "token" + animal.IconID : null;
	}

	public string GetLocKey(string animalName)
	{
		AnimalData animal = GetAnimal(animalName);
		return animal != null ? animal.NameLocalizerKey : null;
	}

	public string GetPossessiveLocalization(string animalName)
	{
		return Localizer.Key(GetLocKey(animalName) + "_pos");
	}

	/// <summary>
	/// Every animal ranks up once per card threshold of GameConfig's AnimalLevel.
	/// </summary>
	public int GetAnimalMaxRank(string animalName)
	{
		int[] thresholds = GameConfig.instance.AnimalLevel.LevelThresholds;
		return thresholds != null ? thresholds.Length + 1 : 1;
	}
}
