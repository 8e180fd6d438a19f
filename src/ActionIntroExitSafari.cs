/// <summary>
/// Does nothing on entry except exit at once.
/// </summary>
public class ActionIntroExitSafari : FSMBase
{
    public ActionIntroExitSafari() { }

    public override void OnEnter()
    {
        this.ExitState();
    }
}
