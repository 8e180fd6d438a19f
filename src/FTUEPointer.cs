using UnityEngine;

/// <summary>
/// Ftue pointer can either stick to the hint from the ftue context or
/// it can be customized between a source and destination tile.
/// Either way the pointer should only display for two seconds and animate
/// back/forth between two states.
/// </summary>
public class FTUEPointer : MonoBehaviour
{
    public enum PointerSetting
    {
        MoveWithActiveHint,
        PointToTile,
        MoveFromOneTileToAnother,
    }
    
    public PointerSetting MyPointerSetting;
    public ForegroundManipulator.MoveableTutorialItem ForegroundItem;

    // for the source hint to destination hint setting
    public Vector2Int? SourceCoordinate
    {
        get
        {
            return _sourceHasValue ? (Vector2Int?)_customSource : null;
        }
        set
        {
            if (value == null)
            {
                _sourceHasValue = false;
            }
            else
            {
                _sourceHasValue = true;
                _customSource = value.Value;
            }
        } 
    }
    public Vector2Int? DestinationCoordinate
    {
        get
        {
            return _destinationHasValue ? (Vector2Int?)_customDestination : null;
        }
        set
        {
            if (value == null)
            {
                _destinationHasValue = false;
            }
            else
            {
                _destinationHasValue = true;
                _customDestination = value.Value;
            }
        } 
    }

	/// <summary>
	/// Rotation passed to Pointer.Follow when pointing at a foreground item.
	/// </summary>
	public const float CUSTOM_ROTATION = -135;

    /// <summary>
    /// Unity does not serialize nullable fields, so each coordinate is stored as a value plus a
    /// has-value flag behind the nullable properties.
    /// </summary>
    [SerializeField] private Vector2Int _customSource;
    [SerializeField] private bool _sourceHasValue;
    [SerializeField] private Vector2Int _customDestination;
    [SerializeField] private bool _destinationHasValue;
    
    private FTUEObject _associatedFtue;
    
    // We only track the hint from the associated FTUE element when using the setting.
    private Hint _hintContext;
    
    private Pointer _tutorialPointer;

    private void Start()
    {
        _tutorialPointer = GetComponent<Pointer>();
        _associatedFtue = Util.FindComponentInParents<FTUEObject>(gameObject);
        Assert.That(_associatedFtue != null, "FTUEPointer was not set up correctly, needs to be on a ftue object");
        _associatedFtue.OrientationChangedEvent.Register(OnOrientationChanged);
        if (MyPointerSetting == PointerSetting.MoveWithActiveHint)
        {
            // The hint is read once here, so later ChangeHint calls on the FTUEObject do not reach
            // the pointer.
            _hintContext = _associatedFtue.HintContext;
        }
        SetPointerToDestination();
    }

    private void OnDestroy()
    {
        if (_associatedFtue != null)
        {
            _associatedFtue.OrientationChangedEvent.UnRegister(OnOrientationChanged);
        }
        LeanTween.cancel(gameObject);
    }

    public void AnimatePointerToForegroundElement(ForegroundManipulator.MoveableTutorialItem item)
    {
        Transform itemToPointTo = null;
        if (_associatedFtue != null && _associatedFtue.ForegroundManipulator != null)
        {
            itemToPointTo = _associatedFtue.ForegroundManipulator.GetTransform(item);
        }

        // itemToPointTo stays null when there is no ForegroundManipulator, and Follow receives
        // that null.
        _tutorialPointer.Follow(itemToPointTo, CUSTOM_ROTATION);
    }

    /// <summary>
    /// The FTUE pointer is either going to follow some tiles, or animate from one to another
    /// </summary>
    private void SetPointerToDestination()
    {
        if (_tutorialPointer != null)
        {
            // A foreground item overrides MyPointerSetting; the coordinates and the hint are then
            // ignored.
            if (ForegroundItem != ForegroundManipulator.MoveableTutorialItem.Invalid)
            {
                AnimatePointerToForegroundElement(ForegroundItem);
                return;
            }
            switch (MyPointerSetting)
            {
                case PointerSetting.MoveWithActiveHint:
                    if (_hintContext != null)
                    {
                       movePointerWithHint(_hintContext);
                    }
                    break;
                case PointerSetting.PointToTile:
                    // PointToTile uses only SourceCoordinate; without it, nothing is animated.
                    if (SourceCoordinate.HasValue)
                    {
                        animateTo(SourceCoordinate.Value);
                    }
                    break;
                case PointerSetting.MoveFromOneTileToAnother:
                    // Both coordinates must be set, otherwise no animation is started.
                    if (SourceCoordinate.HasValue && DestinationCoordinate.HasValue)
                    {
                        moveBetweenTiles(SourceCoordinate.Value, DestinationCoordinate.Value);
                    }
                    break;
                default:
                    Log.Error(this, "Unhandled case" + MyPointerSetting);
                    break;
            }	
        }
    }

    private void OnOrientationChanged(bool isPortrait)
    {
        if (_tutorialPointer != null)
        {
            // Running animations are stopped before the next-frame call re-aims the pointer, so
            // the old animation does not keep playing alongside the new one.
            _tutorialPointer.CancelAnimations();
        }
        LeanTween.cancel(gameObject);

        LeanTween.delayedCall(gameObject, 0f, () =>
        {
            // On orientation changed the positions may not be right until the next frame.
            SetPointerToDestination();
        });
    }

    /// <summary>
    /// Point towards the source hint, then to the destination of the hint
    /// </summary>
    private void movePointerWithHint(Hint hint)
    {
        Vector2Int source = new Vector2Int(hint.SourceX, hint.SourceY);
        Vector2Int destination = new Vector2Int(hint.DestinationX, hint.DestinationY);
        moveBetweenTiles(source, destination);
    }

    private void animateTo(Vector2Int source)
    {
        if (_tutorialPointer != null)
        {
            _tutorialPointer.AnimateTo(source);
        }
    }

    private void moveBetweenTiles(Vector2Int source, Vector2Int destination)
    {
        if (_tutorialPointer != null)
        {
            _tutorialPointer.AnimateBetween(source, destination);
        }
    }
}
