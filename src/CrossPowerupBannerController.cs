/*
 * Plays a looping banner animation in which a character runs across and then down over menu game
 * pieces, breaking each list in a timed cascade while two beam effects grow along its paths.
 * PlayAnimation waits one second, sets up a trail effect, runs PlaySequence once, then schedules
 * it to repeat. PlaySequence schedules every step as a LeanTween delay measured from the moment it
 * is called, and returns the total length. RunAcross, RunDown and BreakGamePieces return durations
 * that PlaySequence sums, so the vertical pass starts only after the horizontal one.
 * SpawnGamePieces restores the pieces and hides the beams at the end, and OnDestroy cancels tweens
 * on every object used as a tween target.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CrossPowerUpBannerController : PowerUpBannerController
{
    public Transform HorizontalStartLocator; // Starting position across, moving as though to have tapped through a level (Left to right)
    public Transform HorizontalEndLocator; // End position across, moving as though to have tapped through a level (Left to right)
    public EffectController HorizontalBeamEffect; // Beam that shoots from left locator to right locator

    public Transform VerticalStartLocator; // Starting position down, moving as though to have tapped through a level (Top to bottom)
    public Transform VerticalEndLocator; // End position down, moving as though to have tapped through a level (Top to bottom)
    public EffectController VerticalBeamEffect; // Beam that shoots from top locator to bottom locator

    public List<PurchaseMenuGamePieceController> HorizontalPieces = new List<PurchaseMenuGamePieceController>(); // List of game pieces to break on HU/VD
    public float HorizontalMoveDuration = 1.2f; // How long the character moves horizontally
    public float HorizontalActivateDelay = 0.2f; // How many seconds after action begins will the pieces cascade
    public float VerticalMoveDuration = 1.8f; // How long the character moves vertically
    public float VerticalActivateDelay = 0.6f; // How many seconds after action begins will the pieces cascade
    public List<PurchaseMenuGamePieceController> VerticalPieces = new List<PurchaseMenuGamePieceController>(); // List of game pieces to break on VD

    /// <summary>
    /// Colour the Background is tinted to at the start of each sequence and back from at its end.
    /// </summary>
    public Color BackgroundTint;

    /// <summary>
    /// Dust trail created once in PlayAnimation and parented under the animal; moveAnimal plays it
    /// during each run and OnDestroy destroys it.
    /// </summary>
    private EffectController _trailEffect;

    public override void PlayAnimation()
    {
        // The delayed call is keyed to this gameObject, so cancelling it in OnDestroy removes both
        // this call and the repeating one below.
        LeanTween.delayedCall(gameObject, 1.0f, () =>
        {
            if (_animal != null)
            {
                _animal.SetActive(true);
                _trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterAnimalDustTrailEffect,
                                                                     Vector3.zero, default(Quaternion), -1.0f);
                if (_trailEffect != null)
                {
                    // Put on the UI layer, parked at the animal's origin and kept inactive until
                    // moveAnimal starts a run.
                    Util.SetLayerAll(_trailEffect.gameObject, LayerMask.NameToLayer("UI"));
                    _trailEffect.transform.SetParent(_animal.transform);
                    _trailEffect.transform.localPosition = Vector3.zero;
                    _trailEffect.transform.localRotation = Quaternion.identity;
                    _trailEffect.gameObject.SetActive(false);
                }
            }

            // Do initial animation
            float delay = PlaySequence();

            // Repeats the sequence length plus 3 seconds apart, so a 4.0 s sequence replays every
            // 7.0 s; the interval is fixed from this first run's length.
            LeanTween.delayedCall(gameObject, delay + 3.0f, () =>
            {
                PlaySequence();
            }).setRepeat(-1);
        });
    }

    private float PlaySequence()
    {
        // Worked timing with default fields, both locator pairs set, 3 horizontal and 2 vertical
        // pieces. Horizontal pieces activate from 0.2 s and break from 0.6 s, and totalDelay
        // becomes 1.2 + 0.3 = 1.5. Vertical pieces activate from 2.1 s and break from 2.5 s while
        // the run down starts at 1.5. totalDelay becomes 1.5 + 1.8 + 0.2 = 3.5, the tint reverses
        // at 3.5, and the pieces respawn at 4.0, which is returned.
        float totalDelay = 0.0f;

        float burstDuration = 0.4f; // How long the break animation lasts
        float cascadeOffset = 0.1f; // How long to wait between each piece to break

        // Captured before tinting so the final TintBackground call can return to it.
        Color originalColor = Background.color;
        TintBackground(originalColor, BackgroundTint, 0.0f);

        SetUpLightEffect(1.0f, HorizontalActivateDelay);

        ActivateGamePieces(HorizontalPieces, cascadeOffset, HorizontalActivateDelay);
        float horizontalAnimDuration = BreakGamePieces(HorizontalPieces, HorizontalActivateDelay + burstDuration);
        totalDelay += RunAcross(0.0f);
        totalDelay += horizontalAnimDuration; // Wait until the breaking has stopped

        ActivateGamePieces(VerticalPieces, cascadeOffset, totalDelay + VerticalActivateDelay);
        float verticalAnimDuration = BreakGamePieces(VerticalPieces, totalDelay + VerticalActivateDelay + burstDuration);
        // The start time is passed as a delay, but only the move length is returned, so totalDelay
        // stays an absolute time from the sequence start.
        totalDelay += RunDown(totalDelay);
        totalDelay += verticalAnimDuration; // Wait until the breaking has stopped

        TintBackground(BackgroundTint, originalColor, totalDelay);
        totalDelay += 0.5f;

        LeanTween.delayedCall(gameObject, totalDelay, () =>
        {
            SpawnGamePieces();
        });

        return totalDelay;
    }

    // Prepares the beams to shoot out
    private float SetUpLightEffect(float animDuration, float delay)
    {
        float totalDelay = 0.0f;

        if (HorizontalBeamEffect != null)
        {
            // A tween still running from the previous loop is cancelled first, so tweens don't
            // stack on the beam.
            if (LeanTween.isTweening(HorizontalBeamEffect.gameObject))
            {
                LeanTween.cancel(HorizontalBeamEffect.gameObject);
                HorizontalBeamEffect.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
            }

            HorizontalBeamEffect.gameObject.SetActive(true);
            HorizontalBeamEffect.PlayEffect();
            // The beam plays at once but starts growing only after delay, lining up with the first
            // horizontal piece activation.
            LeanTween.scaleY(HorizontalBeamEffect.gameObject, 1.0f, animDuration).setEase(LeanTweenType.easeOutElastic).setDelay(delay);
        }

        if (VerticalBeamEffect != null)
        {
            if (LeanTween.isTweening(VerticalBeamEffect.gameObject))
            {
                LeanTween.cancel(VerticalBeamEffect.gameObject);
                VerticalBeamEffect.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
            }

            // Appears at delay + HorizontalMoveDuration + VerticalActivateDelay, which is 2.0 s
            // with defaults. This timing ignores the break cascade length and whether the
            // horizontal locators are set, both of which shift when the vertical pieces activate.
            LeanTween.delayedCall(gameObject, delay + HorizontalMoveDuration + VerticalActivateDelay, () =>
            {
                VerticalBeamEffect.gameObject.SetActive(true);
                VerticalBeamEffect.PlayEffect();
                LeanTween.scaleX(VerticalBeamEffect.gameObject, 1.0f, animDuration).setEase(LeanTweenType.easeOutElastic);
            });
        }



        return totalDelay;
    }

    private float RunAcross(float delay)
    {
        float totalDelay = 0.0f;

        // With either locator missing nothing moves and 0 is returned, which pulls the vertical
        // pass earlier.
        if (HorizontalStartLocator != null && HorizontalEndLocator != null)
        {
            moveAnimal(HorizontalStartLocator.transform.position, HorizontalStartLocator.transform.rotation, HorizontalEndLocator.transform.position, HorizontalMoveDuration, delay, false);
            totalDelay += HorizontalMoveDuration;
        }

        return totalDelay;
    }

    /// <summary>
    /// Staggers activation by cascadeOffset for each non-null piece; delay 0.2 and offset 0.1 give
    /// 0.2, 0.3 and 0.4. Null entries are skipped without taking a slot.
    /// </summary>
    private void ActivateGamePieces(List<PurchaseMenuGamePieceController> pieces, float cascadeOffset, float delay)
    {
        if (pieces != null)
        {
            foreach (PurchaseMenuGamePieceController piece in pieces)
            {
                if (piece != null)
                {
                    piece.ActivateGamePiece(delay);
                    delay += cascadeOffset;
                }
            }
        }
    }

    private float RunDown(float delay)
    {
        float totalDuration = 0.0f;

        if (VerticalStartLocator != null && VerticalEndLocator != null)
        {
            moveAnimal(VerticalStartLocator.transform.position, VerticalStartLocator.transform.rotation, VerticalEndLocator.transform.position, VerticalMoveDuration, delay, true);
            totalDuration += VerticalMoveDuration;
        }

        return totalDuration;
    }

    /// <summary>
    /// Breaks pieces 0.1 s apart and returns the cascade span, counting every entry including
    /// nulls. Three entries from delay 0.6 break at 0.6, 0.7 and 0.8 and return 0.3; an empty or
    /// null list returns 0.
    /// </summary>
    private float BreakGamePieces(List<PurchaseMenuGamePieceController> pieces, float delay)
    {
        float initialDelay = delay;

        float cascadeOffset = 0.1f;

        if (pieces != null)
        {
            foreach (PurchaseMenuGamePieceController piece in pieces)
            {
                if (piece != null)
                {
                    piece.BreakGamePiece(delay);
                }
                delay += cascadeOffset;
            }
        }

        return delay - initialDelay;
    }

    /// <summary>
    /// Runs at the end of each sequence: every piece is respawned at once so the next loop has
    /// pieces to break, then both beams shrink over 0.3 s and are deactivated.
    /// </summary>
    private void SpawnGamePieces()
    {
        if (HorizontalPieces != null)
        {
            foreach (PurchaseMenuGamePieceController piece in HorizontalPieces)
            {
                if (piece != null)
                {
                    piece.SpawnGamePiece(0.0f);
                }
            }
        }

        if (VerticalPieces != null)
        {
            foreach (PurchaseMenuGamePieceController piece in VerticalPieces)
            {
                if (piece != null)
                {
                    piece.SpawnGamePiece(0.0f);
                }
            }
        }

        if (HorizontalBeamEffect != null)
        {
            HorizontalBeamEffect.StopEffect();
            LeanTween.scaleY(HorizontalBeamEffect.gameObject, 0, 0.3f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
            {
                // Checked again because the beam may be gone by the time the 0.3 s tween
                // completes.
                if (HorizontalBeamEffect != null)
                {
                    HorizontalBeamEffect.gameObject.SetActive(false);
                }
            });
        }

        if (VerticalBeamEffect != null)
        {
            VerticalBeamEffect.StopEffect();
            LeanTween.scaleX(VerticalBeamEffect.gameObject, 0, 0.3f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
            {
                if (VerticalBeamEffect != null)
                {
                    VerticalBeamEffect.gameObject.SetActive(false);
                }
            });
        }
    }

    /// <summary>
    /// Does nothing unless the root, the animal and the animation are all present. The delayed call
    /// is keyed to AnimalRoot, so OnDestroy's cancel on that object removes pending runs.
    /// </summary>
    private void moveAnimal(Vector3 start, Quaternion startRot, Vector3 end, float moveDuration, float delay, bool runDown)
    {
        if (AnimalRoot != null && _animal != null && _thisAnimation != null)
        {
            LeanTween.delayedCall(AnimalRoot, delay, () =>
            {
                if (_trailEffect != null)
                {
                    _trailEffect.gameObject.SetActive(true);
                    _trailEffect.PlayEffect();
                }

                // Snapping to the start locator's pose makes each run begin from the same spot,
                // wherever the last one ended.
                AnimalRoot.transform.position = start;
                AnimalRoot.transform.rotation = startRot;

                string runString = AnimalConfig.instance.WalkAnim;
                // The downward run uses its own clip; either clip plays at 1.2x speed, and only if
                // the animation has a state with that name.
                if (runDown)
                {
                    runString = AnimalConfig.instance.CrossBreakerDown;
                }

                if (_thisAnimation[runString] != null)
                {
                    _thisAnimation[runString].speed = 1.2f;
                    _thisAnimation.Play(runString);
                }

                // Only position is tweened, so the start rotation holds for the whole run. On
                // arrival the animation and trail stop, and the character stays at the end locator
                // until its next run.
                LeanTween.move(AnimalRoot, end, moveDuration).setOnComplete(() =>
                {
                    _thisAnimation.Stop();
                    if (_trailEffect != null)
                    {
                        _trailEffect.StopEffect();
                    }
                });
            });
        }
    }

    /// <summary>
    /// Declared with new rather than override. Cancels tweens on each object this class tweens or
    /// keys delayed calls to, and destroys the trail because it was created at runtime.
    /// </summary>
    public new void OnDestroy()
    {
        LeanTween.cancel(gameObject);
        if (_animal != null)
        {
            LeanTween.cancel(_animal);
        }

        if (AnimalRoot != null)
        {
            LeanTween.cancel(AnimalRoot);
        }

        if (HorizontalBeamEffect != null)
        {
            LeanTween.cancel(HorizontalBeamEffect.gameObject);
        }

        if (VerticalBeamEffect != null)
        {
            LeanTween.cancel(VerticalBeamEffect.gameObject);
        }

        if (_trailEffect != null)
        {
            Destroy(_trailEffect.gameObject);
        }
    }
}
