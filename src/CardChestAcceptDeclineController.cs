/*
 * Extends the accept/decline popup with a chest model picked at random by the in-game menu, plus a
 * win-streak display. After the base Init sets the callbacks, text and camera, the chest prefab
 * loads asynchronously. When it arrives it is placed under CardChestLocator on the Board layer and
 * its idle visuals start. Nothing is spawned when there is no in-game view or menu.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Basic class for wrapping the chest accept decline into a smarter state
/// </summary>
public class CardChestAcceptDeclineController : AcceptDeclineController {

	[SerializeField] private WinStreakDisplayController	_winStreakController;
	public Transform			CardChestLocator;

	public override void Init(System.Action acceptCallback, System.Action declineCallback = null, string txt = "")
	{
		base.Init(acceptCallback, declineCallback, txt);

		if ( BoardUtil.InGameView != null && BoardUtil.InGameView.InGameMenu != null ) {
			ChestType chestType = BoardUtil.InGameView.InGameMenu.GetRandomChestReward();
			string chestPrefab = ChestConfig.GetPrefabForType(chestType);
			AssetLoader.Spawn<AssetLoader>( gameObject, chestPrefab, delegate( GameObject chestObj ) {
				// Unity's overloaded null check on this skips the setup if the popup was destroyed
				// before the load finished.
				if( chestObj != null && this != null ) {
					Util.SetLayerAll( chestObj, LayerMask.NameToLayer( "Board" ) );
					chestObj.transform.SetParent( CardChestLocator.transform );
					chestObj.transform.localPosition = new Vector3( 0, 0, -1 );
					// The chest gets a fixed pose relative to the locator: one unit toward
					// negative z and turned -160° about y.
					chestObj.transform.localRotation = Quaternion.Euler( new Vector3( 5f, -160f, 0) );
					chestObj.transform.localScale = Vector3.one;
				
					MeshMaterialController	mmc = chestObj.GetComponent<MeshMaterialController>();
					if ( mmc != null ) {
						mmc.AssignOrthographicMaterial();
					}

					CardChestController chest = chestObj.GetComponent<CardChestController>();
					if ( chest != null ) {
						chest.PlayChestIdleEffect();
					}

					Animator anim = chestObj.GetComponentInChildren<Animator>();
					// Checking for the state on layer 0 first avoids calling Play on an animator
					// that has no Chest_Idle state.
					if ( anim != null && anim.HasState( 0, Animator.StringToHash( "Chest_Idle" ) ) ) {
						anim.Play( "Chest_Idle" );
					}
				}
			} );

			// The win-streak display is set up only inside the same in-game view check, using the
			// selected level.
			if ( _winStreakController != null ) {
				_winStreakController.Init( GameManager.SelectedLevel );
			}
		}
	}
}
