/*
 * Turns the static ProgressBar on and exits straight away.
 */
using UnityEngine.UI;

public class ActionEnableProgressBar : FSMBase
{
    public ActionEnableProgressBar() { }

    public override void OnEnter()
    {
        ProgressBar.Enabled = true;
        this.ExitState();
    }
}
