/*
 * Shows the reconnect popup and logs the player out of social login so they can sign in again. On
 * Weibo it exits without showing anything.
 */
using UnityEngine;

public class ActionReconnectSocial : ActionMenu
{
    public ActionReconnectSocial() : base("ReconnectPopup", GameStateGroup.WORLD)
    {
    }

    public override void OnEnter()
    {
        if(SocialNetworkConfig.Network != SocialNetwork.Weibo)
        {
            base.OnEnter();
            ServiceManager.SocialLogin.Logout(null);
        }
        else
        {
            // No relogin for weibo
            ExitState();
        }
    }
}
