/*
 * Privacy-policy menu. It puts the game in the warning state on start, records acceptance as a
 * player value before closing, and opens the configured policy and terms URLs.
 */
using UnityEngine;

public class ForcedPrivacyPolicyMenuController : MonoBehaviour
{
    void Start()
    {
        GameManager.State = GameState.WARNING;
    }
        
    /// <summary>
    /// Closing without accepting does nothing, so the menu stays open.
    /// </summary>
    public void ClosePressed()
    {
        
    }

    public void AcceptPressed()
    {
        PlayerState.SetValueNow("policy-accepted", true);
        MenuManager.PopMenu(gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime, false);
    }

    public void PrivacyPolicyPressed()
    {
        Util.OpenUrl(GameConfig.instance.PrivacyPolicyUrl);
    }

    public void TermsOfUsePressed()
    {
        Util.OpenUrl(GameConfig.instance.TermsUrl);
    }
}
