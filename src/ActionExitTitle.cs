/*
 * Removes the title screen, unloads unused Resources assets, then exits immediately.
 */
using UnityEngine;

public class ActionExitTitle : FSMBase
{
    public ActionExitTitle() { }

    public override void OnEnter()
    {
        CommonStartup.KillTitleScreen();
        Resources.UnloadUnusedAssets();

        ExitState();
    }
}
