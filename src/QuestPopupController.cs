/*
 * Shows a quest-completion popup with an optional icon from Resources and the description followed
 * by " Completed!". After HoldDuration seconds it shrinks to zero scale and then deactivates.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestPopupController : MonoBehaviour {
    public RectTransform PopupPanel;
    public Image QuestIcon;
    public Text QuestDescription;

    public float HoldDuration = 3.0f;

	/// <summary>
	/// An empty iconPath keeps the current sprite. Hide is scheduled by name through Invoke.
	/// </summary>
	public void Init(string desc, string iconPath = ""){
        if (QuestIcon != null && iconPath.Length > 0) {
            QuestIcon.sprite = Resources.Load<Sprite>(iconPath);
        }

        if (QuestDescription != null) {
            QuestDescription.text = desc + " Completed!";
        }

        Invoke("Hide", HoldDuration);
    }

    private void Hide() {
        LeanTween.scale(gameObject, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack).setOnComplete(() => {
            gameObject.SetActive(false);
        });
    }
}
