/*
 * Opens the team collection event intro popup in the world group. It forwards the social event,
 * goal text and placement rewards given at construction to the intro controller. Nothing is passed
 * on when the menu object or component is missing.
 */
using System.Collections.Generic;
public class ActionTeamCollectionEventIntroMenu : ActionMenu
{
	private SocialEvent _event;

	private string _goal;

	/// <summary>
	/// Placement rewards keyed by int, handed to the controller as given.
	/// </summary>
	private Dictionary<int, PlacementReward> _placements;

	public ActionTeamCollectionEventIntroMenu(SocialEvent socialEvent, string goal, Dictionary<int, PlacementReward> placements)
		: base("TeamCollectionEventIntroPopup", GameStateGroup.WORLD)
	{
		_event = socialEvent;
		_goal = goal;
		_placements = placements;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		if (_menuGO != null)
		{
			EventTeamCollectionIntroMenu component = _menuGO.GetComponent<EventTeamCollectionIntroMenu>();
			if (component != null)
			{
				component.Init(_event, _goal, _placements);
			}
		}
	}
}
