/*
 * Opens the collection info popup in the world state group through ActionMenu. Once the menu
 * object exists and has its info component, it passes in the collection tier given to the
 * constructor.
 */
using UnityEngine;

public class ActionCollectionEventIntroMenu : ActionMenu
{
    private CollectionTier _tier;

    public ActionCollectionEventIntroMenu(CollectionTier tier) : base("CollectionInfoPopup", GameStateGroup.WORLD)
    {
        _tier = tier;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        if (this._menuGO != null)
        {
            EventCollectionInfoMenu eventCollectionInfoMenu = _menuGO.GetComponent<EventCollectionInfoMenu>();
            if (eventCollectionInfoMenu != null)
            {
                eventCollectionInfoMenu.Init(_tier);
            }
        }
    }
}
