/*
 * Confirmation popup: Start sets up its dialog scene, and each button logs an analytics click
 * before popping the menu; Confirm then advances the game to the next park.
 */
using UnityEngine;

public class ConfirmSkipUpgradingMenu : MonoBehaviour {

	public OutOfMovesDialogSceneController DialogSceneController;

	void Start () {
		if ( DialogSceneController != null ) {
			DialogSceneController.InitScene("waffle");
		}
	}

	public void Cancel () {
		ServiceManager.Analytics.AppPopupClicked( "ConfirmSkipUpgradeMenu", ClickType.close );
		close();
	}

	public void Confirm () {
		ServiceManager.Analytics.AppPopupClicked( "ConfirmSkipUpgradeMenu", ClickType.ok );
		close();
		GameManager.SkipToNextPark();
	}

	void close () {
		MenuManager.PopMenu(gameObject, 0.25f, false);
	}
}
