/*
 * Plays a looping banner animation in which an animal hops along a chain of locators, leaving a
 * widening trail behind each hop. Each hop may wake a game piece; the pieces are then broken one
 * after another, the background tint is restored, and the pieces reappear. PlaySequence schedules
 * a whole pass as LeanTween calls with absolute delays and returns its length. PlayAnimation uses
 * that length as the repeat period. Tweens are registered on this object, on the animal and on its
 * root, and trail effects are kept in a list, so OnDestroy and each replay can cancel or clear
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RainbowPowerUpBannerController : PowerUpBannerController
{
    /// <summary>
    /// Entry ix drives the hop from its own locator to entry ix+1's locator, using its
    /// jumpDuration, jumpHeight and startScale. The next entry's startScale and trailWidth set how
    /// that hop ends, so the last entry is only a destination.
    /// </summary>
    public RainbowPowerupBannerJumpData[] JumpDataList;
    public Color BackgroundTint;

    /// <summary>
    /// Euler angles the animal faces while hopping toward lower x (Left) or higher x (Right).
    /// </summary>
    [SerializeField] private Vector3 LeftRotation;
    [SerializeField] private Vector3 RightRotation;

    [System.Serializable]
    public struct RainbowPowerupBannerJumpData
    {
        public float jumpDuration;
        public float jumpHeight;
        public Transform startLocator;
        public float startScale;
        public PurchaseMenuGamePieceController gamePiece;
        public float trailWidth;
    }

    /// <summary>
    /// Trails spawned during the current pass; they are destroyed before each replay and on
    /// destroy.
    /// </summary>
    private List<EffectController> _trailEffects = new List<EffectController>();

    public override void PlayAnimation()
    {
        // The first pass starts after one second, and the animal is shown only at that point.
        LeanTween.delayedCall(gameObject, 1.0f, () =>
            {
                if (_animal != null)
                {
                    _animal.SetActive(true);
                }
                
                float animationLength = PlaySequence();

                // setRepeat(-1) fires this every animationLength + 3 seconds for as long as the
                // object lives. The first pass's length is reused as the period, so each replay
                // leaves three seconds of rest while the configuration is unchanged.
                LeanTween.delayedCall(gameObject, animationLength + 3.0f, () =>
                    {
                        DestroyTrailEffects();
                        PlaySequence();
                    })
                    .setRepeat(-1);
            });
    }

    /// <summary>
    /// Everything is scheduled up front with absolute delays. For example, three hops of 0.8 s give
    /// 2.4, two game pieces add 0.6 for 3.0 when the tint returns, and the pieces respawn at 3.5,
    /// which is the return value. With that value, replays run every 6.5 s.
    /// </summary>
    private float PlaySequence()
    {
        float time = 0.0f;
        Color originalTint = Background.color;

        TintBackground(originalTint, BackgroundTint, 0f);
        time = PlayJumping(0.0f);
        
        // BreakGamePieces returns only how long the breaking takes, not an absolute time, hence
        // the addition.
        time += BreakGamePieces(time);
        
        TintBackground(BackgroundTint, originalTint, time);

        time += 0.5f;
        LeanTween.delayedCall(gameObject, time, () =>
        {
            SpawnGamePieces();
        });

        return time;
    }

    private float PlayJumping(float delay = 0.0f)
    {
        float time = delay;

        // When anything here is missing, no hops are scheduled and the given delay comes back
        // unchanged.
        if (_animal != null && AnimalRoot != null && JumpDataList != null && JumpDataList.Length > 0)
        {
            // Snapping back to the first locator makes every replay start from the same spot and
            // facing.
            AnimalRoot.transform.position = JumpDataList[0].startLocator.position;
            _animal.transform.localRotation = Quaternion.Euler(LeftRotation);
            Vector3 prevRotate = LeftRotation;
            
            // N entries give N-1 hops; a single entry gives none.
            for (int ix = 0; ix < JumpDataList.Length - 1; ix++)
            {
                
                // anim
                Vector3 startPos = JumpDataList[ix].startLocator.position;
                Vector3 endPos = JumpDataList[ix + 1].startLocator.position;

                float duration = JumpDataList[ix].jumpDuration;
                float height = JumpDataList[ix].jumpHeight;

                // scale
                float currentScale = JumpDataList[ix].startScale;
                float nextScale = JumpDataList[ix + 1].startScale;

                // trail
                float trailWidth = JumpDataList[ix + 1].trailWidth;

                float trailDuration = 2.0f;


                Vector3 currentRotate;

                // Equal x counts as moving left.
                if (startPos.x < endPos.x)
                {
                    currentRotate = RightRotation;
                }
                else
                {
                    currentRotate = LeftRotation;
                }

                float jumpStart = JUMP_ANTICIPATION_OFFSET;
                float originalClipLength = _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].length;
                float percentageJumpStart = jumpStart / originalClipLength;
                // This is the hop's share of anticipation before lift-off. For example, a 0.2 s
                // offset in a 1.0 s clip with a 0.8 s hop gives 0.16 s, and the turn then lasts
                // 0.32 s.
                float rotationTime = duration * percentageJumpStart;
                // The first hop's facing was already set directly above, so only later changes of
                // direction are tweened.
                if (currentRotate != prevRotate && ix != 0)
                {
                    LeanTween.rotateLocal(_animal, currentRotate, rotationTime * 2.0f).setDelay(time);
                }
                
                JumpAnimal(endPos, duration, height, time, true, trailDuration, trailWidth);
                
                // Each hop scales from its configured start size, whatever earlier tweens left.
                if (ix == 0)
                {
                    // Only the first hop sets the scale directly, before any tween has run; later
                    // hops take their start size from setFrom when their delayed tween begins.
                    _animal.transform.localScale = Vector3.one * currentScale;
                }
                LeanTween.scale(_animal, Vector3.one * nextScale, duration).setDelay(time).setFrom(Vector3.one * currentScale);
                
                if (JumpDataList[ix].gamePiece != null)
                {
                    // A game piece on this entry is activated at the moment its hop starts.
                    JumpDataList[ix].gamePiece.ActivateGamePiece(time);
                }

                prevRotate = currentRotate;
                time += duration;
            }
        }

        return time;
    }

    /// <summary>
    /// Splits a hop into lift-off, flight and landing, with lift-off and landing each lasting the
    /// anticipation share of the duration. With 0.8 s and a 0.16 s share, the flight runs from 0.16
    /// to 0.64. The jump clip, the root's horizontal move, the local vertical arc and the optional
    /// trail are all scheduled from the same delay.
    /// </summary>
    private void JumpAnimal(Vector3 destPos, float duration, float height, float delay, bool renderTrail = false, float trailDuration = 0.0f, float trailEndWidth = 0.0f)
    {
        if (_thisAnimation != null && _animal != null && AnimalRoot != null)
        {
            if (_thisAnimation[AnimalConfig.instance.BreakerJumpLoop] != null)
            {
                float jumpStart = JUMP_ANTICIPATION_OFFSET;
                float originalClipLength = _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].length;
                float percentageJumpStart = jumpStart / originalClipLength;
                float jumpStartTime = duration * percentageJumpStart;

                // How much time is left after jump?
                float rotationTimeAfter = duration - (jumpStartTime * 2.0f);
                // The clip speed is its length divided by the hop duration, so one loop spans the
                // hop exactly: a 1.0 s clip in a 0.8 s hop plays at 1.25.
                LeanTween.delayedCall(_animal, delay, () => {
                    SoundManager.PlaySFX("rainbow_booster_jump");
                    _thisAnimation.Stop();

                    float normalizedSpeed = _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].length;
                    _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].speed = normalizedSpeed / duration;
                    _thisAnimation.Play(AnimalConfig.instance.BreakerJumpLoop);
                });

                if (renderTrail)
                {
                    CreateTrailEffect(delay + jumpStartTime, rotationTimeAfter, trailEndWidth);
                }

                // The root moves only during the flight phase, leaving the final share of the clip
                // for landing.
                LeanTween.move(AnimalRoot, destPos, rotationTimeAfter).setDelay(delay + jumpStartTime);

                // A ping-pong repeated twice raises the animal's local Y to height over half the
                // flight and brings it back over the other half, so the arc is relative to the
                // moving root.
                LeanTween.moveLocalY(_animal, height, rotationTimeAfter * 0.5f)
                    .setDelay(delay + jumpStartTime)
                    .setLoopPingPong().setRepeat(2)
                    .setEase(LeanTweenType.easeOutQuad);
            }
            else
            {
                Log.Error(this, "Animation not found " + AnimalConfig.instance.BreakerJumpLoop);
            }
        }
    }

    private void CreateTrailEffect(float delay, float duration, float trailEndWidth)
    {
        // The trail is spawned at lift-off at the animal's current position and is recorded only
        // once it exists.
        LeanTween.delayedCall(gameObject, delay, () =>
        {
            EffectController trailEffect = ParticleManager.instance.CreateEffect(
                ParticleManager.instance.BoosterRainbowPurchaseTrailEffect,
                _animal.transform.position,
                new Quaternion()
            );
            
            if (trailEffect != null)
            {
                SetUpTrail(trailEffect, duration, trailEndWidth);
                // When the flight ends, the trail is moved under this banner so it stops following
                // the animal and stays where it was drawn.
                LeanTween.delayedCall(gameObject, duration, () =>
                {
                    if (trailEffect != null)
                    {
                        trailEffect.transform.SetParent(gameObject.transform);
                    }
                });
                _trailEffects.Add(trailEffect);
            }
        });
    }

    private void SetUpTrail(EffectController trailEffect, float duration, float trailEndWidth)
    {
        // The trail is put on the layer named UI along with all its children.
        Util.SetLayerAll(trailEffect.gameObject, LayerMask.NameToLayer("UI"));

        // Adjust trail with jump
        trailEffect.transform.SetParent(_animal.transform);            
        trailEffect.transform.localPosition = Vector3.zero + new Vector3(0f, 0.25f, 0f); // Adjust trail slightly with estimated general pivot offset

        TrailRenderer trailRenderer = trailEffect.GetComponentInChildren<TrailRenderer>(); 
        if (trailRenderer != null)
        {
            // The width grows from zero to originalWidth × trailEndWidth over the flight; with 1.0
            // and 0.5, it is 0.25 halfway through.
            float originalWidth = trailRenderer.widthMultiplier;
            // This way trail will start with width 0 and end with regulated width
            LeanTween.value(gameObject, 0.0f, 1.0f, duration).setOnUpdate((float value) =>
            {
                if (trailRenderer != null)
                {
                    trailRenderer.widthMultiplier = originalWidth * value * trailEndWidth;
                }
            });
        }
    }

    /// <summary>
    /// Each entry with a game piece breaks 0.3 s after the previous one, so three pieces return
    /// 0.9; entries without a piece add no time.
    /// </summary>
    private float BreakGamePieces(float delay)
    {
        float time = delay;

        if (JumpDataList != null)
        {
            foreach (RainbowPowerupBannerJumpData data in JumpDataList)
            {
                if (data.gamePiece != null)
                {
                    data.gamePiece.BreakGamePiece(time);
                    
                    time += 0.3f;
                }
            }
        }

        return time - delay;
    }

    private void SpawnGamePieces()
    {
        if (JumpDataList != null)
        {
            foreach (RainbowPowerupBannerJumpData data in JumpDataList)
            {
                if (data.gamePiece != null)
                {
                    // All pieces respawn together, with no stagger.
                    data.gamePiece.SpawnGamePiece(0f);
                }
            }
        }
    }

    private void DestroyTrailEffects()
    {
        if (_trailEffects != null)
        {
            foreach (EffectController effect in _trailEffects)
            {
                if (effect != null)
                {
                    // Destroying the whole GameObject removes trails that are parented under the
                    // banner as well as those still under the animal.
                    Destroy(effect.gameObject);
                }
            }
            _trailEffects.Clear();
        }
    }

    /// <summary>
    /// Cancels tweens on all three objects that got them, so no scheduled step touches this banner
    /// after it is destroyed.
    /// </summary>
    public void OnDestroy()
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

        DestroyTrailEffects();
    }
}
