/*
 * Shows a popup offering notifications: Start plays a sound, sets the warning state, locks the
 * camera and spawns a chest model under ChestLocator. Either button then goes through ClosePopup,
 * which reverses the lock and pops the chest-check action state.
 */
using UnityEngine;

public class ChestReminderPopupController : MonoBehaviour
{
		public ChestReminderPopupController ()
		{
			return;
		}

		private void Start ()
		{
			SoundManager.PlaySFX ("popup_open");
			GameManager.State = GameState.WARNING;
			CameraManager.Lock (true);

			if (MainCanvas != null) {
				MainCanvas.worldCamera = CameraManager.GetUICamera ();
			}

			LoadChest ();

			return;
		}

		private void LoadChest ()
		{
			AssetLoader.Spawn<AssetLoader> (base.gameObject, "PfChestLow.prefab", delegate (GameObject chestObj) {
				// The spawn callback may run after this popup is destroyed, so Unity's overloaded
				// null check on this skips parenting to a dead locator.
				if (chestObj != null && this != null) {
					Util.SetLayerAll (chestObj, LayerMask.NameToLayer ("World"));

					chestObj.transform.SetParent (ChestLocator);
					Util.ResetTransformLocal (chestObj);

					chestObj.transform.localScale = Vector3.one * 75.0f;
				}
			});

			return;
		}

		public void AcceptPressed ()
		{
			// Only accepting turns notifications on; declining just closes.
			ServiceManager.NotificationService.NotificationsEnabled = true;
			ClosePopup ();

			return;
		}

		public void DeclinePressed ()
		{
			ClosePopup ();

			return;
		}

		public void ClosePopup ()
		{
			SoundManager.PlaySFX ("popup_close");
			CameraManager.Lock (false);

			if (GameManager.ActionFSM != null) {
				GameManager.ActionFSM.PopState (typeof(ActionNotifyChestCheck).Name);
			}

			MenuManager.PopMenu (base.gameObject, 0.1f, false);

			return;
		}

		public Canvas MainCanvas;
		public Transform ChestLocator;
}
