using UnityEngine;

/// <summary>
/// Base of the map's critters. A TrackCritterLocator sets how it moves, then PlayAnimation starts it
/// after Delay: critters in Exit mode sit in their idle ("stale") clip until they leave, the others
/// wander.
/// </summary>
public class AnimatedObjectController : MonoBehaviour
{
    public enum AnimatedObjectWanderMode
    {
        Idle,
        Walk,
        Fly,
        Exit
    }

    public const string STALE_ANIMATION_CLIP_NAME = "Stale";
    public const string EXIT_ANIMATION_CLIP_NAME = "Exit";

    public AnimatedObjectWanderMode AnimationMode;
    public float Interval = 1f;
    public float Delay;
    public float RangeMultiplier = 1f;

    protected Animator _animator;

    protected virtual void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
    }

    public virtual void PlayAnimation()
    {
        LeanTween.delayedCall(gameObject, Delay, () =>
        {
            if (AnimationMode == AnimatedObjectWanderMode.Exit)
            {
                PlayExitAnimation();
            }
            else
            {
                PlayWanderAnimation();
            }
        });
    }

    public virtual void PlayWanderAnimation()
    {
        if (_animator != null && _animator.HasState(0, Animator.StringToHash(AnimationMode.ToString())))
        {
            _animator.Play(AnimationMode.ToString());
        }
    }

    public virtual void PlayExitAnimation()
    {
        if (_animator != null && _animator.HasState(0, Animator.StringToHash(STALE_ANIMATION_CLIP_NAME)))
        {
            _animator.Play(STALE_ANIMATION_CLIP_NAME);
        }
    }

    protected virtual void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
