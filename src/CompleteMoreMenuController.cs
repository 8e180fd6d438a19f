using UnityEngine;

public class CompleteMoreMenuController : MonoBehaviour
{
	// We are able to directly call this from our buttons through the inspector
	public void ClosePressed()
	{
		RemoveMenu ();
	}
	
	public void RemoveMenu()
	{
		if( gameObject != null )
		{
			MenuManager.PopMenu(gameObject);
		}
	}

	public void PlayOnPressed()
	{
		if(GameManager.ActionFSM != null)
		{
			// Pending actions are dropped first, then the HUD change and the level start run in
			// that order.
			GameManager.ActionFSM.PopAll();
			
			GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.TOP));
			GameManager.ActionFSM.Chain(new ActionStartLatestLevel());
			GameManager.ActionFSM.PushChain(true);
		}
		// The menu closes even when there is no ActionFSM.
		ClosePressed();
	}
	
	private void OnDestroy()
	{
		AssetLoader.DespawnAll(gameObject);
	}
}
