using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is repsonsible for the Terms Of Service and Privacy Policy popups.
/// </summary>
public class TermsPrivacyKORController : MonoBehaviour
{
    public Toggle CheckMark;
    public Button ContinueButton;

    /// <summary>
    /// The same script serves both popups. This flag picks which consent a press records.
    /// </summary>
    public bool IsTOS = true;

    void Start()
    {
        if (ContinueButton != null)
        {
            // Continue stays disabled until the box is ticked (see OnChecked).
            ContinueButton.interactable = false;
        }
    }

    /// <summary>
    /// Called when the checkbox is pressed. This will update the
    /// continue button to be active if the mark is checked.
    /// </summary>
    public void OnChecked()
    {
        if (ContinueButton != null && CheckMark != null)
        {
            ContinueButton.interactable = CheckMark.isOn;
        }
    }

    /// <summary>
    /// Called when the continue button is pressed on this popup.
    /// </summary>
    public void ContinuePressed()
    {
        if (IsTOS)
        {
            PlayerState.SetValue("tosKOR", true);

            //Show Privacy Policy popup if they haven't accepted it yet.
            if (!PlayerState.HasValue("ppKOR"))
            {
                // The privacy popup is pushed before this one is popped.
                MenuManager.PushMenu("PrivacyKORPopup");
            }
            MenuManager.PopMenu(gameObject);
        }
        else
        {
            PlayerState.SetValue("ppKOR", true);

            MenuManager.PopMenu(gameObject);
        }
    }
}
