using UnityEngine;

// Main sequence for showing Booster props moving across screen to board
public class BoosterSequence : MonoBehaviour
{
    [SerializeField]
    protected GameObject AnimalRoot;
    [SerializeField]
    protected SpriteRenderer BoosterSprite;

    protected GameObject _animal;                   // Reference to the persistent animal object on the main menu
    protected Animation _thisAnimation;
    protected Vector3 _targetPosition;
    protected TileView _targetTile;
    /// <summary>
    /// Added to the Booster sprite layer offset to give the target Z. The Z of the position passed
    /// in is never used.
    /// </summary>
    const float BOOSTER_OFFSET = -75f;       // Offset applied to Z position
    protected InGameMenuController _inGameMenu;
    protected ActionSequence _actionSequence;
    protected RectTransform _boosterIcon;
    const float EFFECT_Z_OFFSET = -200f;

    /// <summary>
    /// Keeps X and Y of the given point and replaces Z. Example: a layer offset of 10 gives Z = 10
    /// - 75 = -65.
    /// </summary>
    protected void setTargetPosition(Vector3 position)
    {
        _targetPosition = new Vector3(position.x, position.y, BoardUtil.GetSpriteLayerOffset("Booster") + BOOSTER_OFFSET);
    }

    /// <summary>
    /// Nothing starts unless the in-game view, its menu and the map animal all exist. start() is
    /// reached only once the animal is found.
    /// </summary>
    protected virtual void initAnimal()
    {
        if (BoardUtil.InGameView != null)
        {
            _inGameMenu = BoardUtil.InGameView.InGameMenu;

            if (_inGameMenu != null)
            {
                // Grab the Animal object
                _animal = _inGameMenu.GetMapAnimal();

                if (_animal != null)
                {
                    // Stop any existing motions
                    LeanTween.cancel(_animal);

                    _thisAnimation = _animal.GetComponentInChildren<Animation>();

                    // Stop animation from playing automatically so we can play specified animations on-demand
                    if(_thisAnimation != null)
                    {
                        _thisAnimation.playAutomatically = false;
                    }

                    if (AnimalRoot != null)
                    {
                        // The root takes the animal's pose first, so reparenting (which keeps
                        // world position) leaves the animal where it was. Later tweens then move
                        // the root with the animal inside it.
                        AnimalRoot.transform.position = _animal.transform.position;
                        AnimalRoot.transform.rotation = _animal.transform.rotation;

                        // Put the animal on the top ui layer
                        Util.SetLayerAll(_animal, LayerMask.NameToLayer("UI"));
                        _animal.transform.SetParent(AnimalRoot.transform);
                    }

                    // Animal is good, start the sequence
                    start();
                }
            }
        }
    }

    /// <summary>
    /// Subclasses build _actionSequence here, and every step method advances through it with Next.
    /// </summary>
    protected virtual void start()
    {

    }

    protected void boosterToAnimal()
    {
        SoundManager.PlaySFX("star_fly_level_node");
        SoundManager.PlaySFX("star_levelnode_01", 0.8f);
        SoundManager.PlaySFX("star_levelnode_02");
        SoundManager.PlaySFX("star_levelnode_03", 1.2f);

        // Grab Icon in GUI leftover from booster spawning location
        BoosterIconEffectController boosterIconController = CreateBoosterToAnimalEffect();

        // Wait until particle effect has finished then continue
        float effectDuration = GameConfig.instance.Board.BoosterSequenceStartEffectDuration;
        // This delay matches the one for the impact effect in CreateBoosterToAnimalEffect, so the
        // icon is removed and the next step begins as the impact plays.
        LeanTween.delayedCall(gameObject, effectDuration, delegate ()
        {
            if (boosterIconController != null)
            {
                Destroy(boosterIconController.gameObject);
            }

            _actionSequence.Next();
        });
    }

    private BoosterIconEffectController CreateBoosterToAnimalEffect()
    {
        // The cast yields null if the created effect is not a BoosterIconEffectController.
        BoosterIconEffectController boosterIconController = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterToAnimalEffect, new Vector3(), new Quaternion(), -1) as BoosterIconEffectController;

        // Without a booster sprite the effect is neither parented nor played, but it is still
        // returned and destroyed after the delay.
        if (boosterIconController != null && BoosterSprite != null && BoosterSprite.sprite != null)
        {
            boosterIconController.transform.SetParent(_boosterIcon);
            boosterIconController.transform.localPosition = new Vector3(0.0f, 0.0f, EFFECT_Z_OFFSET);

            RectTransform animalLocator = _inGameMenu.AnimalLocator.GetComponent<RectTransform>();
            if (animalLocator != null)
            {
                // Create an effect destination above the animal head
                float xDestination = animalLocator.transform.position.x;
                // One world unit above the locator.
                float yDestination = animalLocator.transform.position.y + 1f;
                // Keeps the effect's own Z so particles are pulled only in the XY plane.
                float zDestination = boosterIconController.transform.position.z;
                Vector3 effectDestination = new Vector3(xDestination, yDestination, zDestination);

                ParticleGravitateToPoint2D gravitator = boosterIconController.GetComponentInChildren<ParticleGravitateToPoint2D>();
                if (gravitator != null)
                {
                    gravitator.DestPoint = effectDestination;
                }

                // Give icon controller a reference to the boosters sprite so it can sample its colour and uv coords for the tint and effect
                boosterIconController.SetIconMaterialSprite(BoosterSprite.sprite);

                boosterIconController.PlayEffect();

                // Play secondary particles effect at target location, apparently the main root emitter needs to move out of the way before the effect is played
                float effectDuration = GameConfig.instance.Board.BoosterSequenceStartEffectDuration;
                LeanTween.delayedCall(gameObject, effectDuration, delegate ()
                {
                    ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterToAnimalImpactEffect, effectDestination, new Quaternion(), -1f);
                });
            }
        }

        return boosterIconController;
    }

    protected virtual void anticipateJump()
    {
        float duration = GameConfig.instance.Board.BoosterSequenceAnticipationDuration;

        playAnimation(AnimalConfig.instance.BreakerJumpAnticipation, duration);

        Vector3 rotationTarget = new Vector3(0.0f, 130.0f, 0.0f);
        LeanTween.rotateLocal(AnimalRoot, rotationTarget, duration);

        // Wait for duration then move to next sequence
        LeanTween.delayedCall(gameObject, duration, _actionSequence.Next);
    }

    protected virtual void jumpTo()
    {
        float duration = GameConfig.instance.Board.BoosterSequenceJumpDuration;

        SoundManager.PlaySFX("rainbow_booster_jump");
        playAnimation(AnimalConfig.instance.BreakerJump, duration);

        // Next is scheduled only inside this block, so without AnimalRoot the sequence stops here.
        if (AnimalRoot != null)
        {
            // Tween to target position
            Vector3 startPos = AnimalRoot.transform.position;
            Vector3 endPos = _targetPosition;

            LeanTween.value(AnimalRoot, 0.0f, 1.0f, duration).setOnUpdate((float value) =>
            {
                // Z is left unchanged; only X and Y follow the path.
                Vector3 newPos = AnimalRoot.transform.position;

                // Linear motion in X direction
                newPos.x = startPos.x + (endPos.x - startPos.x) * value;

                // Simulate jump motion in Y direction with a sine wave
                float linearTranslationY = startPos.y + (endPos.y - startPos.y) * value;
                // The sine adds a hump that is zero at both ends and 4 units at the midpoint.
                // Example: start Y 0, end Y 2 and value 0.5 give 1 + 4 = 5.
                newPos.y = linearTranslationY + Mathf.Sin(value * Mathf.PI) * 4.0f;

                AnimalRoot.transform.position = newPos;
            })
            .setOnComplete(delegate() {
                SoundManager.PlaySFX("animal_booster_land");
            });

            // Tween scale over half second
            Vector3 one = Vector3.one;
            // Scaling runs over the full jump duration, in step with the position tween.
            Vector3 scaleTarget = one * GameConfig.instance.Board.BoosterSequenceDefaultAnimalScale;
            LeanTween.scale(AnimalRoot, scaleTarget, duration);

            // Wait for duration then move to next sequence
            LeanTween.delayedCall(gameObject, duration, _actionSequence.Next);
        }
    }

    protected virtual void followThrough()
    {
        SoundManager.PlaySFX("parakeet_land");
        SoundManager.PlaySFX("rainbow_booster_land1");

        float duration = GameConfig.instance.Board.BoosterSequencFollowThroughDuration;
        playAnimation(AnimalConfig.instance.BreakerJumpFollowThrough, duration);

        Vector3 rotationTarget = new Vector3(0.0f, 230.0f, 0.0f);
        LeanTween.rotateLocal(AnimalRoot, rotationTarget, duration);

        // Position booster sprite at target position
        if (BoosterSprite != null)
        {
            // position sprite at animal's target position
            BoosterSprite.transform.position = new Vector3(_targetTile.transform.position.x, _targetTile.transform.position.y, -20);
            BoosterSprite.gameObject.SetActive(true);

            // tween scale boster sprite from zero to 1
            Vector3 boosterSpriteScaleTarget = BoosterSprite.transform.localScale;
            BoosterSprite.transform.localScale = Vector3.zero;
            LeanTween.scale(BoosterSprite.gameObject, boosterSpriteScaleTarget, 0.3f).setEase(LeanTweenType.easeOutBack);
        }

        CreateLandingImpactEffect(ParticleManager.instance.BoosterSingleLandEffect, _targetPosition, 1f, 1f);

        // Wait for duration then move to next sequence
        LeanTween.delayedCall(gameObject, duration, _actionSequence.Next);
    }

    /// <summary>
    /// intensityFactor scales light and warp intensity, and durationFactor scales their durations.
    /// Ranges are not scaled. Example: intensity 2 with factor 0.5 gives 1.
    /// </summary>
    protected void CreateLandingImpactEffect(EffectData landingEffectData, Vector3 destination, float intensityFactor = 1f, float durationFactor = 1f)
    {
        ParticleManager.instance.CreateEffect(landingEffectData, destination, new Quaternion(), -1f);

        float lightIntensity = GameConfig.instance.Board.LineBreakerLightIntensity * intensityFactor;
        float lightRange = GameConfig.instance.Board.LineBreakerLightRange;
        float lightDuration = GameConfig.instance.Board.LineBreakerLightDuration * durationFactor;
        ParticleManager.instance.SetUpLightFX(destination, lightIntensity, lightRange, lightDuration, 0f, false, 1f);

        float warpIntensity = GameConfig.instance.Board.LineBreakerWarpIntensity * intensityFactor;
        float warpRange = GameConfig.instance.Board.LineBreakerWarpRange;
        float warpDuration = GameConfig.instance.Board.LineBreakerWarpDuration * durationFactor;
        ParticleManager.instance.SetUpWarpFX(destination, warpIntensity, warpRange, warpDuration, 0f, false);
    }

    protected virtual void celebrate()
    {
        SoundManager.PlaySFX("animal_footsteps");

        float duration = GameConfig.instance.Board.BoosterSingleCelebrateDuration;
        playAnimation(AnimalConfig.instance.BreakerCelebrate, duration);

        // Wait for duration then move to next sequence
        LeanTween.delayedCall(gameObject, duration, _actionSequence.Next);
    }

    protected virtual void jumpAway()
    {
        if (AnimalRoot != null)
        {
            float duration = GameConfig.instance.Board.BoosterSequenceJumpAwayDuration;
            playAnimation(AnimalConfig.instance.BreakerJumpLoop, duration);

            // Tween to target position
            Vector3 startPos = _targetPosition;

            Vector3 endPosXYOffset = Vector3.zero;
            // Only targets left of X = 0 shift the end X, by 20% of the target X. Only targets
            // above Y = 0 shift the end Y, by half the target Y. Example: target (-3, 4) gives an
            // offset of (-0.6, 2).
            if (startPos.x < 0.0f)
            {
                endPosXYOffset.x = startPos.x * 0.2f;
            }

            if (startPos.y > 0.0f)
            {
                endPosXYOffset.y = startPos.y * 0.5f;
            }

            // The target Z is added to the off-screen position's Z.
            Vector3 endPos = GameConfig.instance.Board.BoosterJumpOffScreenPosition + new Vector3(endPosXYOffset.x, endPosXYOffset.y, _targetPosition.z);

            LeanTween.value(AnimalRoot, 0.0f, 1.0f, duration).setOnUpdate((float value) =>
            {
                Vector3 newPos = AnimalRoot.transform.position;

                // Linear motion in X direction
                newPos.x = startPos.x + (endPos.x - startPos.x) * value;

                // Simulate jump motion in Y direction with an inverse parabola
                float linearTranslationY = startPos.y + (endPos.y - startPos.y) * (1.0f - Mathf.Pow((value - 1.0f), 2));
                newPos.y = linearTranslationY;

                AnimalRoot.transform.localPosition = newPos;
            });

            // Tween scale to low scale
            Vector3 one = Vector3.one;
            Vector3 toScale = one * GameConfig.instance.Board.BoosterSequenceJumpAwayAnimalScale;
            LeanTween.scale(AnimalRoot, toScale, duration);

            // Wait for duration then move to next sequence
            LeanTween.delayedCall(gameObject, duration, _actionSequence.Next);
        }
    }

    protected virtual void main()
    {

    }

    /// <summary>
    /// Clearing _animal after handing it back keeps OnDestroy from despawning it.
    /// </summary>
    protected virtual void end()
    {
        // Return animal to map
        if(_animal != null && _inGameMenu != null)
        {
            _inGameMenu.LoadMapAnimal(_animal, 0.0f);
            _animal = null;
        }
    }

    /// <summary>
    /// Speed is clip length over duration. Example: a 1.5 s clip in 0.5 s plays at speed 3. Speed
    /// is not reset, so a later call without a duration keeps the last speed set for that clip.
    /// </summary>
    protected void playAnimation(string animationName, float duration = 0.0f)
    {    
        if(_thisAnimation != null)
        {
            AnimationClip anim = _thisAnimation.GetClip(animationName);

            if (anim != null)
            {
                // Stopping and rewinding makes the clip start from its first frame even if it was
                // already playing.
                _thisAnimation.Stop();

                // Reset time back to zero
                _thisAnimation[animationName].time = 0.0f;

                // Play animation to meet a specific time duration
                if (duration > 0.0f)
                {
                    // Speed = distance / time
                    float rawClipLength = anim.length;

                    float controlledPlaybackLength = (rawClipLength);
                    float speed = controlledPlaybackLength / duration;

                    _thisAnimation[animationName].speed = speed;
                    _thisAnimation.Play(animationName);               
                }
                else
                {
                    _thisAnimation.Play(animationName);
                }
            }
        }
    }

    /// <summary>
    /// Cancelling both tween owners keeps pending callbacks from calling Next or moving the root
    /// after destruction.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (gameObject != null)
        {
            LeanTween.cancel(gameObject);
        }

        if (AnimalRoot != null)
        {
            LeanTween.cancel(AnimalRoot);
        }

        // Remove animal from the scene
        if (_animal != null)
        {
            // _animal is still set here only if end() never ran.
            AssetLoader.DespawnAll(gameObject);
        }
    }
}
