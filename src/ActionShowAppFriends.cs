/*
 * Adds the player's app friends and exits after the returned delay plus 1.5 seconds; for example,
 * a returned 2.0 exits 3.5 seconds later.
 */
using UnityEngine;

public class ActionShowAppFriends : FSMBase
{
	/////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// OnEnter
	/// </summary>
	public override void OnEnter()
	{
        float delay = PlayerManager.AddAppFriends();
        LeanTween.delayedCall_NoObject(delay + 1.5f, ExitState);
	}
}
