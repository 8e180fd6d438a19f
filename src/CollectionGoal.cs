using System;
using LevelEditor;
using LitJson;
using UnityEngine;

/// <summary>
/// What a collection tier asks for: Amount pieces of the block named Name. Progress is the
/// player's count so far, kept by the event.
/// </summary>
[Serializable]
public class CollectionGoal
{
	public string Name;
	public int Amount;

	[JsonIgnore]
	public int Progress { get; set; }

	public Sprite GetGoalSprite()
	{
		return LevelEditorUtil.GetSpriteForBlockType(Name);
	}

	/// <summary>
	/// The localized name of a goal's block; the name itself when it has no text.
	/// </summary>
	public static string GetTextFromBockName(string blockName)
	{
		return Localizer.Key(blockName);
	}
}
