/*
 * Popup urging social login. It fills matching portrait and landscape titles and descriptions with
 * localized text, starts a social login on press, and closes when login completes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SocialBenefitsController : BaseMenuController {
  [Header("Portrait")]
  public Text PortraitTitleText;
  public Text PortraitDescriptionText;

  [Header("Landscape")]
  public Text LandscapeTitleText;
  public Text LandscapeDescriptionText;

  protected override void Start() {
    base.Start();

    RefreshLayout();

    SoundManager.PlaySFX("popup_open");
  }

  public void OnDisable() {

  }

  private void RefreshLayout() {
    // All four text fields must be assigned; otherwise none is set.
    if (PortraitTitleText != null && LandscapeTitleText != null && PortraitDescriptionText != null && LandscapeDescriptionText != null) {
      string titleText = Localizer.Key(GameConfig.instance.BenefitsTitleKey);
      // If Cost() returned 500, the argument would be "500 " followed by the lowercased localized
      // benefits_reward_coins text.
      string descText = Localizer.Key(GameConfig.instance.BenefitDescriptionKey, SocialLoginRewardCost.Cost() + " " + Localizer.Key("benefits_reward_coins").ToLower());
      PortraitTitleText.text = titleText;
      LandscapeTitleText.text = titleText;
      PortraitDescriptionText.text = descText;
      LandscapeDescriptionText.text = descText;
    }
  }

  private string MapSocialIncentiveToLocalizedText(RedeemableItem incentive) {
    string rewardText = String.Empty;

    if (incentive != null) {
      rewardText = incentive.GetLocalization();
    }
    return rewardText;
  }

  private void OnAbTestsUpdated() {
    RefreshLayout();
  }

  protected override void OnLoginCompleted(LoginResult result) {
    base.OnLoginCompleted(result);
    // Closes after the base handling, whatever the login result.
    ClosePressed();
  }

  public void ClosePressed() {
    SoundManager.PlaySFX("popup_close");
    MenuManager.PopMenu(this.gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime);
  }

  public void OnLoginPressed() {
    socialLogin(SocialReferenceType.ConnectToFacebookIncentive, false);
  }
}
