/// <summary>
/// Shows the benefits popup only when social login is not connected, no soak run is active, the
/// GameIntro-18 tutorial is done, no tutorial is playing and the network is not Weibo. Otherwise
/// the state ends at once.
/// </summary>
public class ActionConnectBenefitsMenu : ActionMenu
{
    public ActionConnectBenefitsMenu() : base("BenefitsPopup", GameStateGroup.WORLD)
    {
    }

    public override void OnEnter()
    {
        // check to see if social network installed...
        if (!ServiceManager.SocialService.IsSocialConnected &&
            !GameManager.SoakActive &&
            PlayerState.IsTutorialCompleted("GameIntro-18") &&
            !TutorialManager.IsPlayingTutorial() &&
            SocialNetworkConfig.Network != SocialNetwork.Weibo)
        {
            base.OnEnter();
        }
        else
        {
            this.ExitState();
        }
    }
}
