/// <summary>
/// Queues the reconnect popup when social login needs a relogin, then exits either way.
/// </summary>
public class ActionSocialCheck : FSMBase
{
    public override void OnEnter()
    {
        if(ServiceManager.SocialLogin.ShouldRelogin)
        {
            _myFSM.PushNext(new ActionReconnectSocial());
        }

        ExitState();
    }
}
