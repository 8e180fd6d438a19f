/*
 * Holds one story page's saved reward data (crown, chest, booster upgrade) plus runtime-only
 * fields that SetState fills in from the animal's rank and its count of stories seen; the query
 * methods then read those fields.
 */
using System;
using UnityEngine;

[Serializable]
public class StoryPageModel
{
	public enum StoryState
	{
		LOCKED,
		UNSEEN,
		SEEN
	}

	public string CrownName;

	public ChestType ChestType;

	public bool BoosterUpgrade;

	public int BoosterUpgradeRank;

	[NonSerialized]
	public string MyText;

	[NonSerialized]
	public int MyIndex;

	[NonSerialized]
	public int RequiredRank;

	[NonSerialized]
	public AudioClip MyVO;

	[NonSerialized]
	public Texture MyTexture;

	[NonSerialized]
	public StoryState MyStoryState;

	[NonSerialized]
	public string AnimalName;

	public void SetState(int animalRank, int storiesSeen, int pageIndex, int storyIndex)
	{
		MyIndex = pageIndex;
		// Each story needs a rank two above its index: for storyIndex 1, rank 3 unlocks it, and it
		// counts as SEEN once storiesSeen reaches 2.
		RequiredRank = storyIndex + 2;
		if (animalRank >= RequiredRank)
		{
			if (storiesSeen >= storyIndex + 1)
			{
				MyStoryState = StoryState.SEEN;
			}
			else
			{
				MyStoryState = StoryState.UNSEEN;
			}
		}
		else
		{
			MyStoryState = StoryState.LOCKED;
			// Locked pages also lose their text.
			MyText = string.Empty;
		}
	}

	public bool HasCrown()
	{
		// A crown named Special_Prop_01 does not count as a crown.
		return !string.IsNullOrEmpty(CrownName) && CrownName != "Special_Prop_01";
	}

	public bool HasChest()
	{
		return ChestType != global::ChestType.None;
	}

	public bool IsLocked()
	{
		return MyStoryState == StoryState.LOCKED;
	}

	public bool IsUnSeen()
	{
		return MyStoryState == StoryState.UNSEEN;
	}
}
