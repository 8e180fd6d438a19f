/*
 * Plays the opening of a progression event chest inside a popup. The constructor subscribes
 * dismiss to SAFARI_REWARDS_DISMISSED, and OnExit unsubscribes it, so the handler lives from
 * construction to exit. OnEnter opens the popup and finds the track chest for the tier. It hands
 * the controller the tier rewards, the chest's world position and rotation, and a prefab name.
 * Then it hides the chest. A missing tier or chest pops the menu at once. On exit the chest is
 * removed from the track.
 */
using UnityEngine;

public class ActionOpenProgressionChest : ActionMenu
{
	private PETier _tier;

	private Vector3 _originalPos;

	private Quaternion _originalRot;

	private CardChestController _chest;

	public ActionOpenProgressionChest(PETier tier)
		: base("OpenProgressionChestPopup", GameStateGroup.NONE)
	{
		WorldEventManager.RegisterForEvent(WorldEventType.SAFARI_REWARDS_DISMISSED, dismiss);
		_tier = tier;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		if (_tier != null)
		{
			_chest = TrackManager.GetChest(_tier.Tier);
			if (_chest != null)
			{
				string chestForIndex = getChestForIndex(_tier.Tier);
				if (_menuGO != null)
				{
					OpenProgressionChestPopupController component = _menuGO.GetComponent<OpenProgressionChestPopupController>();
					if (component != null)
					{
						component.OpenRewardForProgressionEvent(_tier.Rewards, _chest.transform.position, _chest.transform.rotation, chestForIndex);
					}
				}
				_chest.ShowLevelNodeUI();
				// The transform was read above, before the chest object is deactivated.
				_chest.gameObject.SetActive(false);
			}
			else
			{
				dismiss();
			}
		}
		else
		{
			dismiss();
		}
	}

	/// <summary>
	/// Maps the tier to a prefab name: 2 gives medium, 3 gives high, and any other value, such as 1
	/// or 4, gives low.
	/// </summary>
	private static string getChestForIndex(int i)
	{
		string result = "PfChestLow.prefab";
		if (i == 2)
		{
			result = "PfChestMedium.prefab";
		}
		else if (i == 3)
		{
			result = "PfChestHigh.prefab";
		}
		return result;
	}

	/// <summary>
	/// The unused optional argument lets this method serve as the world-event handler as well as a
	/// direct call.
	/// </summary>
	private void dismiss(object param = null)
	{
		if (_menuGO != null)
		{
			MenuManager.PopMenu(_menuGO, 0.25f, false);
		}
	}

	public override void OnExit()
	{
		if (_tier != null)
		{
			TrackManager.RemoveChest(_tier.Tier);
		}
		WorldEventManager.UnRegisterForEvent(WorldEventType.SAFARI_REWARDS_DISMISSED, dismiss);
		base.OnExit();
	}
}
