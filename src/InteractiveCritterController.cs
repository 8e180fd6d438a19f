using UnityEngine;

/// <summary>
/// Controller for bush squirrels and bees.
/// </summary>
public class InteractiveCritterController : AnimatedObjectController
{
    /// <summary>
    /// Transform that this critter moves to when it detects the camera.
    /// </summary>
    public Transform MoveTo;

    /// <summary>
    /// Cached in Start; while null, Update never reacts.
    /// </summary>
    Camera _worldCamera;

    /// <summary>
    /// Shows whether critter was already detected the camera or not
    /// </summary>
    bool _responded = false;

    /// <summary>
    /// Distance to the camera that triggers the critter to respond.
    /// </summary>
    public float ReactDistance = 50.0f;

    /// <summary>
    /// Distance to the camera that resets the critter to its rest position.
    /// </summary>
    public float RecoverDistance = 100.0f;

    /// <summary>
    /// How fast the critter moves towards and recovers from the destination.
    /// Larger value gives faster speed.
    /// </summary>
    public float Speed = 15.0f;

    /// <summary>
    /// Captured in Start so reset can return the critter where it was placed.
    /// </summary>
    Vector3 _homePosition = Vector3.zero;
    Quaternion _homeRotation = Quaternion.identity;

    void Start()
    {
        _worldCamera = CameraManager.GetCamera();
        _homePosition = transform.position;
        _homeRotation = transform.rotation;
    }

    public override void PlayExitAnimation()
    {
        if (_animator.HasState(0, Animator.StringToHash(STALE_ANIMATION_CLIP_NAME)))
        {
            _animator.Play(STALE_ANIMATION_CLIP_NAME);
        }
    }

    protected virtual void CritterReaction()
    {
        if (MoveTo != null)
        {
            moveCritterTo(MoveTo.position, MoveTo.rotation);
        }
    }

    void moveCritterTo(Vector3 to, Quaternion restRotation)
    {
        if (_animator.HasState(0, Animator.StringToHash(EXIT_ANIMATION_CLIP_NAME)))
        {
            _animator.Play(EXIT_ANIMATION_CLIP_NAME);
        }

        // Fallback used when Speed is zero or negative, so the move never divides by zero.
        float duration = 0.5f;
        if (Speed > 0.0f)
        {
            // Constant speed: 30 units at Speed 15 takes 2 seconds.
            duration = Vector3.Distance(to, transform.position) / Speed;
        }

        // Turning takes the first 15% of the trip and settling the last 15%; a 2 second move turns
        // for 0.3 seconds at each end.
        float rotationTime = 0.15f * duration;
        Quaternion rotation = Quaternion.identity;
        // LookRotation needs a non-zero direction, so a zero-length move keeps identity.
        if (to - transform.position != Vector3.zero)
        {
            rotation = Quaternion.LookRotation(to - transform.position);
        }

        LeanTween.rotate(gameObject, rotation.eulerAngles, rotationTime)
            .setEase(LeanTweenType.easeInCirc);
        // Delayed so the final turn ends exactly as the move finishes.
        LeanTween.rotate(gameObject, restRotation.eulerAngles, rotationTime)
            .setDelay(duration - rotationTime)
            .setEase(LeanTweenType.easeInCirc);
        LeanTween.move(gameObject, to, duration)
            .setOnComplete(PlayAnimation);
    }

    // Update is called once per frame
    void Update()
    {
        // Reacts only while the camera is moving along its spline in the world state.
        if (AnimationMode == AnimatedObjectWanderMode.Exit
            && _worldCamera != null
            && GameManager.State == GameState.WORLD
            && CameraManager.IsUpdatingPosition()
            && CameraManager.OnSpline
            && !CameraManager.IsParked
            && !CameraManager.IsTweening())
        {
            float distanceToCamera = Vector3.Distance(_worldCamera.transform.position, transform.position);

            // Keeps the recover band at or beyond the react band, so the critter cannot react and
            // reset in the same frame.
            if (RecoverDistance < ReactDistance)
            {
                RecoverDistance = ReactDistance;
            }

            if (distanceToCamera < ReactDistance)
            {
                // The flag makes the reaction fire once per approach instead of every frame.
                if (!_responded)
                {
                    CritterReaction();
                    _responded = true;
                }
            }
            else if (distanceToCamera > RecoverDistance && _responded)
            {
                reset();
            }
        }
    }

    void reset()
    {
        // Stops any move or rotation still running before heading home.
        LeanTween.cancel(gameObject);
        moveCritterTo(_homePosition, _homeRotation);
        // Cleared so the next approach triggers the reaction again.
        _responded = false;
    }
}
