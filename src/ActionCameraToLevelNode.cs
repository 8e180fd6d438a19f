/// <summary>
/// Moves the camera to a level node, clamped by GameManager, using the chosen movement type; with
/// waitForMove it exits from the move's completion callback, otherwise it exits right after
/// starting the move.
/// </summary>
public class ActionCameraToLevelNode : FSMBase
{
    private int _level;
    private CameraManager.MovementType _movementType = CameraManager.MovementType.OFF_SPLINE;
    private bool _waitForMove = true;

    public ActionCameraToLevelNode()
    {
        _level = 0;
    }

    public ActionCameraToLevelNode(int level, CameraManager.MovementType movementType = CameraManager.MovementType.OFF_SPLINE, bool waitForMove = true)
    {
        _level = level;
        _movementType = movementType;
        _waitForMove = waitForMove;
    }

    public override void OnEnter()
    {
        System.Action onComplete = null;

        if (_waitForMove)
        {
            onComplete = ExitState;
        }

        // A level of 0 or below, as the parameterless constructor sets, targets the next level:
        // MaxLevelCompleted 7 gives 8 before clamping.
        if (_level > 0)
        {
            CameraManager.MoveToLevel(GameManager.ClampLevelLocal(_level), _movementType, 0f, onComplete);
        }
        else
        {
            CameraManager.MoveToLevel(GameManager.ClampLevelLocal(PlayerState.MaxLevelCompleted + 1), _movementType, 0f, onComplete);
        }

        if(!_waitForMove)
        {
            this.ExitState();
        }
    }
}
