using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public bool PlaySoundOnPress = true;
    public string PlaySoundOverride;
    public GameObject NormalSprite;
    public GameObject PressedSprite;

    [Header("Pressed Animation")]
    public float PressedScaling = 0.95F;

    // idle animation
    [Header("Idle Animation")]
    public bool HasIdleAnimation = true;
    public IdleAnimationType IdleAnimType; // type of idle animation implemented
    public float DelayBetweenAnim = 1f; // delay in seconds between each time the idle animation plays
    public float DelayUntilIdle; // delay in seconds before the first idle animation plays initially
    public bool RandomizeDelay; // randomize the delay when looping idle animations
    public bool HasIdleCutoff; // cutoff the idle after a time passes (for outside control of idle animation)
    public float IdleCutoffTime; // time delay before stopping the animation

    public bool _rotateAxisY; // use Y as the axis for rotate loop animation

    // intro animation
    [Header("Intro Animation")]
    public bool HasIntroAnimation; // check for intro animation
    public IntroAnimationType IntroAnimType;
    public float DelayUntilIntro;

    private float _pressedAnimDuration = 0.5F;
    private Vector3 _currentScale;
    private Vector3 _currentLocalPos;

    private bool _stopThroughCutoff;
    private bool _cutoffCheckStarted;

    void Start() {
        // Rest scale and position are captured before the intro zeroes the scale, because every
        // tween and StopAnimation returns to these values.
        _currentScale = transform.localScale;
        _currentLocalPos = transform.localPosition;

        if (HasIntroAnimation) {
            // The intro grows the button from nothing up to the captured rest scale.
            transform.localScale = Vector3.zero;

            if (DelayUntilIntro <= 0) {
                PlayIntroAnimation();
            } else {
                Util.Invoke(this, PlayIntroAnimation, DelayUntilIntro);
            }
        } else if (HasIdleAnimation) {
            if (RandomizeDelay) {
                // The random delay is picked only once, here, and then reused for every later
                // pass. It only applies when there is no intro. For example, 3 becomes some value
                // between 0.5 and 3.
                DelayBetweenAnim = UnityEngine.Random.Range(0.5F, DelayBetweenAnim);
            }
            if (DelayUntilIdle <= 0) {
                PlayIdleAnimation();
            } else {
                Util.Invoke(this, PlayIdleAnimation, DelayUntilIdle);
            }
        }
    }

    public enum IntroAnimationType {
        RotateAndScale, // rotate and scale in at the same time
        Scale // just scale
    }

    public void PlayIntroAnimation() {
        switch (IntroAnimType) {
            case IntroAnimationType.RotateAndScale:
                // The button starts a three-quarter turn off and spins back over 0.3s. At the same
                // time it overshoots to 1.15 times its scale, then settles over 0.2s, so the intro
                // takes 0.5s in total.
                transform.localEulerAngles = new Vector3(0, 0, 270);
                LeanTween.rotateZ(gameObject, 0, 0.3F).setEase(LeanTweenType.easeOutExpo);

                LeanTween.scale(gameObject, _currentScale * 1.15F, 0.3F).setEase(LeanTweenType.easeOutExpo).setOnComplete(() => {
                    LeanTween.scale(gameObject, _currentScale, 0.2F).setEase(LeanTweenType.easeInExpo).setOnComplete(() => {
                        // After the intro, idle follows the same DelayUntilIdle rule as Start.
                        if (HasIdleAnimation) {
                            if (DelayUntilIdle <= 0) {
                                PlayIdleAnimation();
                            } else {
                                Util.Invoke(this, PlayIdleAnimation, DelayUntilIdle);
                            }
                        }
                    });
                });
                break;

            case IntroAnimationType.Scale:
                LeanTween.scale(gameObject, _currentScale, 0.35F).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
                    if (HasIdleAnimation) {
                        if (DelayUntilIdle <= 0) {
                            PlayIdleAnimation();
                        } else {
                            Util.Invoke(this, PlayIdleAnimation, DelayUntilIdle);
                        }
                    }
                });
                break;

            default:
                Log.Info(this, "Button Intro animation not found.");
                break;
        }
    }

    public enum IdleAnimationType {
        StretchAndSqueeze, // stretch and return
        Punch, // scale up and return
        Pulse, // scale down and back in a loop
        RotateAround, // rotate back and forth
        RotateLoop, // spin baby spin
        StretchSqueezeLoop, // stretch and squeeze continuously between sizes
        MoveUp, // move up and down vertically
        MoveDown, // move up and down vertically
        MoveLeft, // move left and right horizontally
        MoveRight, // move left and right horizontally
        PulseHarder // a little harder pulse
    }

    public void PlayIdleAnimation() {
        // if there is a cutoff set and the time hasn't passed yet, start the timer to cut off the idle
        if (HasIdleCutoff && !_cutoffCheckStarted) {
            // The cutoff timer starts only once per component, and nothing resets the flag. After
            // the cutoff, later calls (including UpdateHasIdle) do not animate.
            _cutoffCheckStarted = true;
            Util.Invoke(this, SetCutoff, IdleCutoffTime);
        }

        // if there is no cutoff set, or there is a cutoff and we have not reached the cutoff time yet, animate
        if (!HasIdleCutoff || (HasIdleCutoff && !_stopThroughCutoff)) {
            switch (IdleAnimType) {
                case IdleAnimationType.StretchAndSqueeze:
                    // The X and Y tweens run in parallel, and only the Y chain schedules the next
                    // pass. The offsets are added, not multiplied: a scale of 1 goes to 1.15 wide
                    // by 0.9 tall in 0.2s, then springs back over 1s.
                    LeanTween.scaleX(gameObject, _currentScale.x + 0.15F, 0.2F).setEase(LeanTweenType.easeOutExpo).setOnComplete(() => {
                        LeanTween.scaleX(gameObject, _currentScale.x, 1F).setEase(LeanTweenType.easeOutElastic);
                    });

                    LeanTween.scaleY(gameObject, _currentScale.y - 0.1F, 0.2F).setEase(LeanTweenType.easeOutExpo).setOnComplete(() => {
                        LeanTween.scaleY(gameObject, _currentScale.y, 1F).setEase(LeanTweenType.easeOutElastic).setOnComplete(() => {
                            Util.Invoke(this, PlayIdleAnimation, DelayBetweenAnim);
                        });
                    });
                    break;

                case IdleAnimationType.StretchSqueezeLoop:
                    LeanTween.scaleX(gameObject, _currentScale.x + 0.1F, 0.1F).setEase(LeanTweenType.easeOutExpo).setOnComplete(() => {
                        LeanTween.scaleX(gameObject, _currentScale.x, 0.2F).setEase(LeanTweenType.easeOutQuad);
                    });

                    LeanTween.scaleY(gameObject, _currentScale.y - 0.1F, 0.1F).setEase(LeanTweenType.easeOutExpo).setOnComplete(() => {
                        LeanTween.scaleY(gameObject, _currentScale.y, 0.2F).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
                            // This type restarts at once without DelayBetweenAnim, so one cycle
                            // takes 0.3s.
                            PlayIdleAnimation();
                        });
                    });
                    break;

                case IdleAnimationType.Punch:
                    LeanTween.scale(gameObject, _currentScale * 1.05F, 0.1F).setOnComplete(() => {
                        LeanTween.scale(gameObject, _currentScale, 1F).setEase(LeanTweenType.easeOutElastic).setOnComplete(() => {
                            Util.Invoke(this, PlayIdleAnimation, DelayBetweenAnim);
                        });
                    });
                    break;

                case IdleAnimationType.Pulse:
                    // This pings back and forth forever, never calling this method again, so
                    // DelayBetweenAnim is not used. The scale goes 1 to 0.95 and back every
                    // second.
                    LeanTween.scale(gameObject, _currentScale * 0.95F, 0.5F).setEase(LeanTweenType.easeInOutQuad).setRepeat(-1).setLoopPingPong();
                    break;

                case IdleAnimationType.PulseHarder:
                    LeanTween.scale(gameObject, _currentScale * 0.9F, 0.25F).setEase(LeanTweenType.easeInOutQuad).setRepeat(-1).setLoopPingPong();
                    break;

                case IdleAnimationType.RotateAround:
                    LeanTween.rotateY(gameObject, 90F, 0.2F).setOnComplete(() => {
                        LeanTween.rotateY(gameObject, 0F, 0.5F).setEase(LeanTweenType.easeOutExpo).setOnComplete(() => {
                            Util.Invoke(this, PlayIdleAnimation, DelayBetweenAnim);
                        });
                    });
                    break;

                case IdleAnimationType.RotateLoop:
                    Vector3 rotateAxis = Vector3.forward;
                    if (_rotateAxisY) {
                        rotateAxis = Vector3.up;
                    }
                    // One full turn every 7 seconds, repeated, around Z unless _rotateAxisY is
                    // set.
                    LeanTween.rotateAroundLocal(gameObject, rotateAxis, 360, 7).setRepeat(-1);
                    break;

                case IdleAnimationType.MoveUp:
                    // The Move types swing 5 local units from the rest position and back, each way
                    // taking 0.5s.
                    LeanTween.moveLocalY(gameObject, _currentLocalPos.y + 5f, 0.5F).setEase(LeanTweenType.easeInOutQuad).setRepeat(-1).setLoopPingPong();
                    break;

                case IdleAnimationType.MoveDown:
                    LeanTween.moveLocalY(gameObject, _currentLocalPos.y - 5f, 0.5F).setEase(LeanTweenType.easeInOutQuad).setRepeat(-1).setLoopPingPong();
                    break;

                case IdleAnimationType.MoveRight:
                    LeanTween.moveLocalX(gameObject, _currentLocalPos.x + 5f, 0.5F).setEase(LeanTweenType.easeInOutQuad).setRepeat(-1).setLoopPingPong();
                    break;

                case IdleAnimationType.MoveLeft:
                    LeanTween.moveLocalX(gameObject, _currentLocalPos.x - 5f, 0.5F).setEase(LeanTweenType.easeInOutQuad).setRepeat(-1).setLoopPingPong();
                    break;

                default:
                    Log.Info(this, "Button Idle animation not found.");
                    break;
            }
        }
    }

    /// <summary>
    /// Turning idle on starts it at once, with no DelayUntilIdle.
    /// </summary>
    public void UpdateHasIdle(bool hasIdle) {
        HasIdleAnimation = hasIdle;
        if (HasIdleAnimation) {
            PlayIdleAnimation();
        } else {
            StopAnimation();
        }
    }

    public void SetCutoff() {
        _stopThroughCutoff = true;
    }

    public void StopAnimation() {
        transform.localScale = _currentScale;
        transform.localEulerAngles = Vector3.zero;
        // Only the Move types change position, so only they need the position restored.
        if (IdleAnimType == IdleAnimationType.MoveDown || IdleAnimType == IdleAnimationType.MoveLeft || IdleAnimType == IdleAnimationType.MoveUp || IdleAnimType == IdleAnimationType.MoveRight) {
            transform.localPosition = _currentLocalPos;
        }
        // Pending calls to SetCutoff are not cancelled here.
        LeanTween.cancel(gameObject);
        Util.CancelInvoke(this, PlayIdleAnimation);
        Util.CancelInvoke(this, PlayIntroAnimation);
    }

    public void OnPointerDown(PointerEventData data) {
        // StopAnimation snaps back to rest scale first, so the press shrink always starts from the
        // rest size: 0.95 of it over 0.25s.
        if (PlaySoundOnPress) {
            if (string.IsNullOrEmpty(PlaySoundOverride)) {
                SoundManager.PlaySFX("button_press");
            } else {
                SoundManager.PlaySFX(PlaySoundOverride);
            }
        }

        // stop current animation
        StopAnimation();

        // animate to smaller size
        LeanTween.scale(gameObject, _currentScale * PressedScaling, _pressedAnimDuration * 0.5F).setEase(LeanTweenType.easeOutExpo);

        // if there is a pressed sprite, enable that sprite and hide the normal sprite
        if (PressedSprite != null && NormalSprite != null) {
            // The sprites are swapped only when both are assigned.
            PressedSprite.SetActive(true);
            NormalSprite.SetActive(false);
        }
    }

    /// <summary>
    /// This cancels the press shrink even if it is still running, then bounces back over 0.5s.
    /// </summary>
    public void OnPointerUp(PointerEventData data) {
        // stop the completed animation
        LeanTween.cancel(gameObject);

        // animate to full size
        LeanTween.scale(gameObject, _currentScale, _pressedAnimDuration).setEase(LeanTweenType.easeOutElastic).setOnComplete(() => {
            if (HasIdleAnimation) {
                // Idle resumes one second later than DelayUntilIdle, counted from the end of the
                // bounce. With 0, that is 1s.
                Util.Invoke(this, PlayIdleAnimation, DelayUntilIdle + 1f);
            }
        });

        // if there is a pressed sprite, disable that sprite and show the normal sprite
        if (PressedSprite != null && NormalSprite != null) {
            PressedSprite.SetActive(false);
            NormalSprite.SetActive(true);
        }
    }

    private void OnDestroy() {
        // This cancels its tweens and any pending idle or intro calls.
        StopAnimation();
    }
}
