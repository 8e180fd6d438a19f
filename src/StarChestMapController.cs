using UnityEngine;
using UnityEngine.UI;

public class StarChestMapController : MonoBehaviour {

    public GameObject StarChestBadge;                      // Enabled or disabled if Star Chest is enabled or not
    public Image StarChestBar;                             // The star chest bar image
    public Text StarChestLabel;                            // The label overlaid the star chest bar
    public GameObject StarChestEmptyPanel;                 // Background of the bar whenever the chest is empty
    public GameObject StarChestFullPanel;                  // Background of the bar whenever the chest is full
    public Animator StarChestAnimator;

    private bool _isFull;

    private const string _animStarChestFull = "StarChestMapBadgeFull";      // StarChest full state the string will be:StarChestMapBadgeFull
    private const string _animStarChestDefault = "Default";  
       // StarChest default state the string will be:Default

    void Start() {
        // Registers with StatusMenu so it can drive this badge.
        if (StatusMenu.instance != null) {
            StatusMenu.instance.StarChest = this;
        }

        SetActive(GameConfig.instance.Mode.StarChestEnabled);
    }


    public void UpdateBar(int have, int needed) {
        // needed of zero or less skips the update, avoiding division by zero. fillAmount is not
        // clamped, e.g. 3/4 gives 0.75 but 6/4 gives 1.5 with label "6/4".
        if (StarChestBar != null && StarChestLabel != null && needed > 0) {
            StarChestBar.fillAmount = (float)have / (float)needed;
            StarChestLabel.text = have + "/" + needed;
        }
    }

    public void SetActive(bool showBadge) {
        if (StarChestBadge != null) {
            StarChestBadge.SetActive(showBadge);
        }
    }

    public void SetFull() {
        // Both panels are required; if one is missing, neither changes.
        if (StarChestEmptyPanel != null && StarChestFullPanel != null) {
            StarChestEmptyPanel.SetActive(false);
            StarChestFullPanel.SetActive(true);
        }
    }

    public void OnClick() {
		// EventBadgePressed blocks repeated taps; this handler never clears it, so StatusMenu has
		// to reset it before the chest opens again.
		if (StatusMenu.instance != null && !StatusMenu.instance.EventBadgePressed) {
			StatusMenu.instance.EventBadgePressed = true;
			StatusMenu.instance.StarChestClicked();
		}
    }

    public void SetEmpty() {
        if(StarChestEmptyPanel != null && StarChestFullPanel != null) {
            StarChestEmptyPanel.SetActive(true);
            StarChestFullPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Writes the ChestFull bool only while the animator is active and enabled; a call made while
    /// it is inactive is dropped, not queued, so the badge can show a stale state until called
    /// again.
    /// </summary>
    public void SetAnimator(bool canOpen) {
        if (StarChestAnimator != null && StarChestAnimator.isActiveAndEnabled) {
            if (canOpen) {
                _isFull = true;
            }
            else {
                _isFull = false;
            }
            StarChestAnimator.SetBool("ChestFull", _isFull);
        }
    }

}
