using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Listens for the escape key up event and invokes the 
/// associated button's onClick event.
/// </summary>
[RequireComponent(typeof(Button))]
public class PhysicalBackButton : MonoBehaviour {
	public static bool IsOverridden = false;

	#region Pubic Properties
	/// <summary>
	/// Close button on the interface, should always be null if none exists.
	/// </summary>
	public Button ThisCloseButton;

	/// <summary>
	/// This will act as a filter for the physical buttons action, if this canvas is not interactable, pressing the key does nothing.
	/// We need this because this script will be enabled and disabled when the canvasses are toggled and we need to be able 
	/// to immediately toggle speciic buttons when the pysical back button canvas is enabled to immediately unklock navigation.
	/// </summary>
	public CanvasGroup MainCanvas;

	/// <summary>
	/// Determines if we can press this button more than once during the lifetime of the component.
	/// </summary>
	public bool Repeatable;

	/// <summary>
	/// Most of the time we need to use invoke to delay the start of these buttons to keep things from messing up on page transitions (back buttons)
	/// This is because the canvasses will have OnEnables that activate buttons on them that can be pressed by the keyboard input buffer immediately.
	/// I spent forever trying to come up with a more elegant solution that doesn't rely on invoke for this but I couldn't find one aside from
	/// making the whole thing a single Coroutine instead of multiple scripts in two different overriden methods...
	/// </summary>
	public float DelayUntilActive = 1f;
	#endregion

	#region Private Properties
	/// <summary>
	/// Holds the current state of this script that determines its ability to press its action.
	/// </summary>
	private bool _canExit;
	#endregion

	#region Monobehaviour Function
	private void OnEnable() {
		// Disarmed on every enable so a key release buffered during a transition cannot press it;
		// a zero or negative delay arms it at once.
		_canExit = false;
		if(DelayUntilActive > 0) {
			Util.Invoke(this, Activate, DelayUntilActive);
		}
		else {
			_canExit = true;
		}
	}

	private void OnDisable() {
		// Drops the pending Activate so a disabled instance is not armed; OnEnable schedules a new
		// one.
		Util.CancelInvoke(this, Activate);
	}

	private void Update() {
		if(_canExit && Input.GetKeyUp(KeyCode.Escape) && ThisCloseButton != null) {
			bool interactable = ThisCloseButton.interactable;
			bool mainCanvasInteractable = MainCanvas == null || MainCanvas.interactable;
			bool IsPopupShow = ServiceManager.CRM.IsPopupShown; // When the popup is showing, other popups should be ignored by this button.
			bool isStoreMenuLoaded = MenuManager.GetMenu("StoreMenu") != null; // Special treatment to avoid multiple buttons triggering simultaneously in the Store.
			bool isThisInStore = GetComponentInParent<StoreController>() != null;
			bool isLeafTransitionLoaded = MenuManager.GetMenu("LeafTransitionMenu") != null; // In cases of leaf transitions, a lot of stuff being pressed and causing needless trouble.
            bool isThisInWarning = GetComponentInParent<WarningController>() != null; // Special treatment for buttons in the Warning controller.

			// Every gate must pass: the static IsOverridden silences all instances at once, and a
			// camera tween or a loaded leaf transition blocks the key entirely.
			if (!IsOverridden && interactable && mainCanvasInteractable && !IsPopupShow && !CameraManager.IsTweening() && !isLeafTransitionLoaded) {
				// While the store menu is loaded, only buttons under a StoreController or
				// WarningController respond, so menus beneath the store do not fire too.
				if(!isStoreMenuLoaded || (isStoreMenuLoaded == true && isThisInStore == true) || (isStoreMenuLoaded == true && isThisInWarning == true)){
					// Cleared before invoking so a non-repeatable button fires at most once per
					// enable.
					if(!Repeatable) {
						_canExit = false;
					}
					ThisCloseButton.onClick.Invoke();
				}
			}
        }
    }

	private void Activate() {
		_canExit = true;
	}

	private void OnDestroy() {
		Util.CancelInvoke(this, Activate);
	}
	#endregion
}
