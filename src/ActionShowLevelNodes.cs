/// <summary>
/// Shows the level markers, then exits after half a second so they appear first.
/// </summary>
public class ActionShowLevelNodes : FSMBase
{
    public override void OnEnter()
    {
        // 显示关卡节点UI
        TrackManager.ShowMapNodeUI(true);
        
        // 继续状态机流程
        LeanTween.delayedCall_NoObject(0.5f, () => ExitState());
    }
}
