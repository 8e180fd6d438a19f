/// <summary>
/// OnEnter performs no work and does not call ExitState itself.
/// </summary>
public class ActionGateCheck : FSMBase
{
  
    public override void OnEnter()
    {
    }
  
}
