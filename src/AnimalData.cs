using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One animal of the park and the board, as listed in Resources/AnimalConfig.
/// </summary>
[Serializable]
public class AnimalData
{
	public enum AnimalGender
	{
		He,
		She
	}

	public enum AnimalEntranceType
	{
		WalkFromLeft,
		WalkFromRight,
		FallDown,
		RiseUp
	}

	public enum HungerBubblePosition
	{
		Auto,
		Left,
		Right
	}

	// The unique id, e.g. "animalLion".
	public string Name;
	public string PrefabName;
	// The suffix of the animal's sprites and keys, e.g. "Lion" for "iconLion".
	public string IconID;
	public string NameLocalizerKey;
	public string TaskBubbleLocalizerKey;
	public AnimalGender Gender;
	public RarityType AnimalRarity;
	// Tints the backdrop of the animal's unlock popup.
	public Color UnlockBackgroundColor;

	// Park behaviour.
	public AnimalEntranceType SafariEntrance;
	public string SafariSpecialIdleName;
	public bool CanWander;
	public float Speed;
	public float WanderRadius;
	public float InteractTokenSpawnDelay;
	public float AudioSafariInteractDelay;
	public float TotemHeight;

	// Hunger.
	public int HungryCooldownSeconds;
	public string HungerIcon;
	public HungerBubblePosition BubblePosition;

	// Win-streak unlocks shown with their own banner.
	public bool IsSpecialUnlock;
	public string SpecialUnlockBannerSprite;
	public string SpecialUnlockSmallSprite;
	public string SpecialUnlockBackgroundSprite;
	public string SpecialUnlockDescriptionKey;

	// The boosters the animal brings to the board.
	public List<BlockTypes> Boosters = new List<BlockTypes>();

	// The win streak the animal offers while it is the favourite; null for none.
	public AnimalWinStreak WinStreak;

	public List<BlockTypes> GetBoosters()
	{
		return Boosters;
	}
}
