/*
 * Plays a looping banner animation in which an animal jumps from a start point onto a game piece,
 * celebrates there, breaks the piece while jumping off to an end point, and then the piece is
 * spawned again. PlaySequence schedules every step up front as delayed LeanTween calls. Each step
 * returns its duration so the next one can start at the running total. JumpAnimal drives both clip
 * playback and movement, and CreateTrailEffect attaches a particle trail during flight. Trails are
 * kept in a list so each loop and OnDestroy can remove them.
 */
using System.Collections.Generic;
using UnityEngine;

public class SinglePowerUpBannerController : PowerUpBannerController
{
    public Transform StartLocator;
    public Transform EndLocator;
    /// <summary>
    /// Tuning for the jump onto the game piece; its startScale is the only startScale read in this
    /// class.
    /// </summary>
    public SinglePowerupBannerJumpData JumpToData;
    /// <summary>
    /// Tuning for the jump off screen; its startScale is not read, so the animal scales from
    /// whatever scale the first jump left it at.
    /// </summary>
    public SinglePowerupBannerJumpData JumpOffData;
    public Transform GamePieceLocator;
    public PurchaseMenuGamePieceController GamePiece;
    public Color BackgroundTint;
    public float CelebrationDuration = 0.5f;
    public float CelebrationJumpHeight = 0.75f;

    /// <summary>
    /// Trail effects spawned in the current loop; they are destroyed at the start of the next loop
    /// and on destroy.
    /// </summary>
    private List<EffectController> _trailEffects = new List<EffectController>();

    public override void PlayAnimation()
    {
        // After a one second wait the animal is shown and the first sequence plays. The repeat
        // interval is fixed from that first sequence's length plus three seconds, so later loops
        // reuse the first loop's length.
        LeanTween.delayedCall(this.gameObject, 1.0f, () =>
        {
            if(_animal != null)
            {
                _animal.SetActive(true);
            }
            float length = PlaySequence();
            // setRepeat(-1) repeats the call indefinitely, and trails from the previous loop are
            // cleared before each replay.
            LeanTween.delayedCall(this.gameObject, length + 3.0f, () =>
            {
                DestroyTrailEffects();
                PlaySequence();
            }).setRepeat(-1);
        });
    }

    /// <summary>
    /// Builds one loop's timeline and returns its total length. Example: jump-to 1.0, celebration
    /// 0.5 and jump-off 0.8 tint the background back at 2.3, spawn the piece at 2.8, and return
    /// 2.8.
    /// </summary>
    private float PlaySequence()
    {
        float length = 0;
        // Captured before tinting so the background can be returned to its current color at the
        // end.
        var startColor = Background.color;

        TintBackground(startColor, BackgroundTint, 0.0f);

        // If jumpToPiece skips its jump it returns 0, so the later steps start immediately.
        length = jumpToPiece();
        length += celebrateOnPiece(CelebrationDuration, length);
        length += jumpOffScreen(length);

        TintBackground(BackgroundTint, startColor, length);

        // Half-second gap between tinting back and respawning the game piece.
        length += 0.5f;

        if (GamePiece != null)
        {
            GamePiece.SpawnGamePiece(length);
        }
        return length;
    }

    /// <summary>
    /// Resets the animal to the start locator at startScale, then jumps it onto the game piece
    /// while scaling it to endScale. Returns jumpDuration, or 0 when a locator, the piece, the
    /// animal or its root is missing.
    /// </summary>
    private float jumpToPiece()
    {
        float currentSequenceLength = 0;
        float jumpDuration = JumpToData.jumpDuration;
        float height = JumpToData.jumpHeight;
        float startScale = JumpToData.startScale;
        float endScale = JumpToData.endScale;
        float trailWidth = JumpToData.trailWidth;

        if(AnimalRoot != null && _animal != null && StartLocator != null)
        {
            AnimalRoot.transform.position = StartLocator.transform.position;
            _animal.transform.localPosition = Vector3.zero;
            _animal.transform.localScale = Vector3.one * startScale;

            if (GamePieceLocator != null && GamePiece != null)
            {
                // The jump begins at time 0, with the trail lasting the whole jump duration.
                JumpAnimal(GamePieceLocator.transform.position, jumpDuration, height, 0.0f, true, jumpDuration, trailWidth);
                LeanTween.scale(_animal, Vector3.one * endScale, jumpDuration);
                GamePiece.ActivateGamePiece(jumpDuration);
                currentSequenceLength += jumpDuration;
            }
        }
        return currentSequenceLength;
    }

    /// <summary>
    /// Hops in place on the piece with no trail while spinning one full turn around the up axis,
    /// all starting after delay. It always returns length, even if nothing could be animated.
    /// </summary>
    private float celebrateOnPiece(float length, float delay)
    {
        if (GamePieceLocator != null)
        {
            JumpAnimal(GamePieceLocator.position, length, CelebrationJumpHeight, delay, false, 0.0f, 0.0f);
        }

        if (_animal != null)
        {
            LeanTween.rotateAround(_animal, Vector3.up, 360.0f, length).setEase(LeanTweenType.spring).setDelay(delay);
        }

        if (GamePiece != null)
        {
            GamePiece.ActivateGamePiece(delay + length);
        }

        return length;
    }

    /// <summary>
    /// Breaks the piece 0.2 seconds into this step and jumps to EndLocator while scaling to
    /// endScale. Returns 0 if EndLocator is missing.
    /// </summary>
    private float jumpOffScreen(float delay = 0.0f)
    {
        float currentSequenceLength = 0;
        float jumpDuration = JumpOffData.jumpDuration;
        float height = JumpOffData.jumpHeight;
        float endScale = JumpOffData.endScale;
        float trailWidth = JumpOffData.trailWidth;

        if (GamePiece != null)
        {
            GamePiece.BreakGamePiece(delay + 0.2f);
        }

        if (AnimalRoot != null && _animal != null)
        {
            LeanTween.scale(_animal, Vector3.one * endScale, jumpDuration).setDelay(delay);
        }

        if (EndLocator != null)
        {
            JumpAnimal(EndLocator.transform.position, jumpDuration, height, delay, true, jumpDuration, trailWidth);
            currentSequenceLength += jumpDuration;
        }

        return currentSequenceLength;
    }

    /// <summary>
    /// Schedules one jump starting after delay. The clip speed is set so that one playthrough of
    /// the jump loop fills duration. Movement happens only between an anticipation span at the
    /// start and a matching span at the end. Example: anticipation offset 0.2 s, clip length 1.0 s
    /// and duration 1.0 s give anticipationTime 0.2 and flightTime 0.6.
    /// </summary>
    private void JumpAnimal(Vector3 destPos, float duration, float height, float delay, bool renderTrail = false, float trailDuration = 0.0f, float trailEndWidth = 0.0f)
    {
        if (_thisAnimation != null && _animal != null && AnimalRoot != null)
        {
            if (_thisAnimation[AnimalConfig.instance.BreakerJumpLoop] != null)
            {
                float jumpAnticipationDuration = JUMP_ANTICIPATION_OFFSET;
                float anticipationEndTime = jumpAnticipationDuration / _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].length;
                float anticipationTime = duration * anticipationEndTime;
                float flightTime = duration - (anticipationTime * 2);

                // Registered on _animal, so OnDestroy's cancel on the animal also stops it.
                LeanTween.delayedCall(_animal, delay, () =>
                {
                    SoundManager.PlaySFX("rainbow_booster_jump");
                    _thisAnimation.Stop();
                    float fMaxTime = _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].length;
                    _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].speed = (float)(fMaxTime / duration);
                    _thisAnimation.Play(AnimalConfig.instance.BreakerJumpLoop);
                });

                if (renderTrail)
                {
                    CreateTrailEffect(delay + anticipationTime, flightTime, trailEndWidth);
                }

                // The root carries the horizontal travel, while the animal's local Y makes the
                // arc. It rises over half the flight and then ping-pongs back down, so the two
                // legs span flightTime.
                LeanTween.move(AnimalRoot, destPos, flightTime).setDelay(delay + anticipationTime);
                LeanTween.moveLocalY(_animal, height, flightTime * 0.5f).setDelay(delay + anticipationTime).setLoopPingPong().setRepeat(2).setEase(LeanTweenType.easeOutQuad);
            }
            else
            {
                Log.Error(this, "Animation not found " + AnimalConfig.instance.BreakerJumpLoop);
            }
        }
    }

    /// <summary>
    /// Spawns the trail at the animal when the flight starts and parents it to the animal for
    /// duration. It then reparents the trail to this object, so the trail stays in the banner after
    /// the animal moves on.
    /// </summary>
    private void CreateTrailEffect(float delay, float duration, float trailEndWidth)
    {
        LeanTween.delayedCall(gameObject, delay, () =>
        {
            EffectController trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterSingleTrailEffect, _animal.transform.position);

            if (trailEffect != null)
            {
                SetUpTrail(trailEffect, duration, trailEndWidth);
                LeanTween.delayedCall(gameObject, duration, () =>
                {
                    if (trailEffect != null)
                    {
                        trailEffect.transform.SetParent(gameObject.transform);
                    }
                });

                // Tracked so DestroyTrailEffects can remove it at the next loop or on destroy.
                _trailEffects.Add(trailEffect);
            }
        });
    }
    
    private void SetUpTrail(EffectController trailEffect, float duration, float trailEndWidth)
    {
        // Moved to the UI layer and raised 0.25 units above the animal's origin.
        Util.SetLayerAll(trailEffect.gameObject, LayerMask.NameToLayer("UI"));
        trailEffect.transform.SetParent(_animal.transform);
        trailEffect.transform.localPosition = Vector3.zero + new Vector3(0.0f, 0.25f, 0.0f);

        // Animate trail width
        var trailRenderer = GetComponentInChildren<TrailRenderer>();
        if (trailRenderer != null)
        {
            float originalWidth = trailRenderer.widthMultiplier;
            // Widens from 0 to originalWidth times trailEndWidth over the flight. The null check
            // covers the renderer being destroyed mid-tween.
            LeanTween.value(gameObject, 0.0f, 1.0f, duration).setOnUpdate((float value) =>
            {
                if(trailRenderer != null)
                {
                    trailRenderer.widthMultiplier = originalWidth * value * trailEndWidth;
                }
            });
        }
    }

    /// <summary>
    /// Entries already destroyed elsewhere compare equal to null under Unity's object equality and
    /// are skipped. The list is cleared either way.
    /// </summary>
    private void DestroyTrailEffects()
    {
        if(_trailEffects != null)
        {
            foreach (var effect in _trailEffects)
            {
                if (effect != null)
                {
                    Destroy(effect.gameObject);
                }
            }

            _trailEffects.Clear();
        }
    }

    /// <summary>
    /// Tweens were registered on this object, the animal and its root, and cancelling all three
    /// keeps pending callbacks from touching destroyed objects.
    /// </summary>
    public void OnDestroy()
    {
        LeanTween.cancel(gameObject);
        if(_animal != null)
        {
            LeanTween.cancel(_animal);
        }

        if(AnimalRoot != null)
        {
            LeanTween.cancel(AnimalRoot);
        }

        DestroyTrailEffects();
    }

    /// <summary>
    /// Per-jump tuning set in the inspector: durations in seconds, scales as uniform multipliers,
    /// and trailWidth as a multiplier on the trail renderer's width.
    /// </summary>
    [System.Serializable]
    public struct SinglePowerupBannerJumpData
    {
        public float jumpDuration;
        public float jumpHeight;
        public float startScale;
        public float endScale;
        public float trailWidth;
    }
}
