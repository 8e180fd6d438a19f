/*
 * Two-choice popup: each button logs a click and pops itself, then opens the task menu or pushes
 * the skip confirmation.
 */
using UnityEngine;

public class SkipUpgradingMenuController : MonoBehaviour {
  public void UpgradeButton() {
    ServiceManager.Analytics.AppPopupClicked("SkipUpgradingMenu", ClickType.park);
    Close();

    if (StatusMenu.instance != null) {
      StatusMenu.instance.OpenTaskMenu();
    }
  }

  public void PlayOnButton() {
    ServiceManager.Analytics.AppPopupClicked("SkipUpgradingMenu", ClickType.play);
    Close();

    GameManager.ActionFSM.PushState(
        new ActionMenu("ConfirmSkipUpgradeMenu", GameStateGroup.WORLD));
  }

  private void Close() {
    MenuManager.PopMenu(gameObject, 0.1f);
  }
}
