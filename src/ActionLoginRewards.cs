/*
 * Shows the outcome of a social login reward as a success popup pushed onto the state machine, and
 * ends the state when the player accepts it. A first-time redemption pauses reloads, marks the
 * social benefit as received and grants the configured login gifts on acceptance. Any other
 * result, including null, shows the no-benefits message and fires currency, leaves and lives
 * change events. Either accept handler can return the game to the world state.
 */
using System.Collections.Generic;

using gs;

public class ActionLoginRewards : FSMBase
{
    private LoginResult result;
    private bool _shouldReturnToWorldState;

    public ActionLoginRewards(LoginResult result, bool shouldReturnToWorldState = false)
    {
        this.result = result;
        _shouldReturnToWorldState = shouldReturnToWorldState;
    }

    public override void OnEnter()
    {
        if (result != null && result.WasFirstTimeRedemption)
        {
            // Reloads stay paused from here until OnExit clears the flag.
            GameManager.PauseReload = true;
            PlayerState.HasReceivedSocialBenefit = true;

            WorldEventManager.TriggerEvent(WorldEventType.ACHIEVEMENT_CHECK);

            // hold on warning message before continuing again...
            this._myFSM.PushState(new ActionWarningMenu(Localizer.Key("success"),
                                                        Localizer.Key("popup_redeem_benefits_desc", SocialLoginRewardCost.Cost()),
                                                        WarningController.ButtonCategories.Okay, this.OnFirstTimeRedeemAccepted));
        }
        else
        {
            WorldEventManager.TriggerEvent(WorldEventType.ACHIEVEMENT_CHECK);

            // hold on warning message before continuing again...
            this._myFSM.PushState(new ActionWarningMenu(Localizer.Key("success"),
                                                        Localizer.Key("popup_no_benefits_desc"),
                                                        WarningController.ButtonCategories.Okay, this.OnNoBenefitsAccepted));

            // resync gotten from social bridge...
            WorldEventManager.TriggerEvent(WorldEventType.HARD_CURRENCY_CHANGED);
            WorldEventManager.TriggerEvent(WorldEventType.LEAVES_CHANGED);
            WorldEventManager.TriggerEvent(WorldEventType.LIVES_CHANGED);
        }
    }

    public override void OnExit()
    {
        GameManager.PauseReload = false;
    }

    protected void OnFirstTimeRedeemAccepted()
    {
        List<RedeemableItem> toDispense = RedeemableItem.Create(GameConfig.instance.SocialLoginGifts);
        // The gifts are granted only after the player taps Okay, not on entry.
        PlayerState.AddGameBonus(toDispense, "FacebookLogin", false);

        WorldEventManager.TriggerEvent(WorldEventType.SOCIAL_BENEFITS_ACCEPTED);

        if (_shouldReturnToWorldState)
        {
            GameManager.State = GameState.WORLD;
        }

        this.ExitState();
    }

    protected void OnNoBenefitsAccepted()
    {
        if (_shouldReturnToWorldState)
        {
            GameManager.State = GameState.WORLD;
        }
        this.ExitState();
    }
}
