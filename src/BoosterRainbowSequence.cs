/*
 * Plays the rainbow booster animation: an animal hops across a chain of board tiles described by
 * jump data, charges effects on the tiles each landing affects, then bursts those effects and
 * leaps off screen. Init stores the jump list and lifts the involved blocks into the "Booster"
 * sorting layer; start then runs a seven-step ActionSequence in which each step advances with
 * _actionSequence.Next. Timing is built by adding up the durations returned by PlayJumping,
 * PlayOffscreenJump and PlayGamePieceBreakEffects and passing them as delays to LeanTween calls. A
 * black overlay fades in during followThrough and fades out once the jumps finish. end restores
 * the changed blocks' sorting layers and destroys this object, and OnDestroy cleans up the trails.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extends BoosterSequence and uses its inherited state (_animal, AnimalRoot, _thisAnimation,
/// _actionSequence, _targetTile) together with the jump-specific state below.
/// </summary>
public class BoosterRainbowSequence : BoosterSequence
{
    /// <summary>
    /// Pivot that main reparents the animal under; its local rotation is tweened between
    /// LeftRotation and RightRotation so the animal faces each jump's direction.
    /// </summary>
    [SerializeField]
    GameObject AnimalRotation;
    [SerializeField]
    Vector3 LeftRotation;
    [SerializeField]
    Vector3 RightRotation;
    [SerializeField]
    Canvas BoosterCanvas;
    [SerializeField]
    GameObject BlackOverlayImage;

    /// <summary>
    /// Overlay colour read in Awake before its alpha is zeroed; its alpha is the full opacity that
    /// the overlay fades to and from.
    /// </summary>
    Color _blackOverlayColor;

    /// <summary>
    /// Trails are reparented to this object on landing, so they are kept here for OnDestroy to
    /// destroy.
    /// </summary>
    List<EffectController> _trailEffects = new List<EffectController>();
    /// <summary>
    /// Charge and stomp effects from every landing; PlayGamePieceBreakEffects later replaces each
    /// one with an explosion and destroys it.
    /// </summary>
    List<EffectController> _chargeEffects = new List<EffectController>();
    List<BoardModel.BoosterRainbowJumpData> _jumpDataList;
    /// <summary>
    /// Blocks whose sprite sorting layer was changed by SetTileSortingLayer, so end can reset them.
    /// </summary>
    List<BlockView> _affectedBlocks = new List<BlockView>();

    /// <summary>
    /// Z offsets added on top of the Booster layer: blocks move by -75, cages by -76, and the
    /// animal sits at the layer offset minus 80, which keeps them at distinct depths.
    /// </summary>
    const float BOOSTER_OFFSET = -75f;
    const float CAGE_OFFSET = -1f;
    const float ANIMAL_OFFSET = -5f;

    float _endAnimalKillDelay;
    /// <summary>
    /// Landing counter that picks the landing sound; it starts at 1 and is reset by Init.
    /// </summary>
    int _jumpCounter = 1;

    /// <summary>
    /// Points the booster canvas at the board camera and hides the overlay by setting its alpha to
    /// zero while keeping the original colour for the fades.
    /// </summary>
    public void Awake()
    {
        if(BoosterCanvas != null)
        {
            BoosterCanvas.worldCamera = BoardUtil.BoardCamera;
        }

        if(BlackOverlayImage != null)
        {
            CanvasRenderer canvasRenderer = BlackOverlayImage.GetComponent<CanvasRenderer>();
            if(canvasRenderer != null)
            {
                _blackOverlayColor = canvasRenderer.GetColor();
                canvasRenderer.SetColor(new Color(_blackOverlayColor.r, _blackOverlayColor.g, _blackOverlayColor.b, 0f));
            }
        }
    }

    /// <summary>
    /// Does nothing when sourceTile is null; in that case the jump list is never stored and
    /// PlayJumping later only logs a warning.
    /// </summary>
    public void Init(TileView sourceTile, List<BoardModel.BoosterRainbowJumpData> jumpDataList)
    {
        if(sourceTile != null){
            
            BlockView blockView = sourceTile.GetSwappableBlock();
            if(blockView != null)
            {
                // Moves the booster's own block into the Booster layer and pushes it 75 units
                // along local z, like the activation blocks.
                blockView.SetSpriteSortingLayer("Booster");
                Transform child = blockView.GetChildTransform();
                if(child != null)
                {
                    Vector3 pos = child.localPosition;
                    pos.z += BOOSTER_OFFSET;
                    child.localPosition = pos;
                }
            }

            _jumpDataList = jumpDataList;
            // Resets the landing-sound counter so a reused sequence starts again at the first
            // landing sound.
            _jumpCounter = 1;
            SetBlockSortingLayers();
            _targetTile = sourceTile;
            setTargetPosition(sourceTile.transform.position);
            // Target position and tile are set before initAnimal runs.
            initAnimal();
        }
    }

    /// <summary>
    /// Fetches the on-screen icon location for the rainbow booster and builds the fixed step order;
    /// calling Next once starts boosterToAnimal, and each later step depends on the step before it
    /// calling Next.
    /// </summary>
    protected override void start()
    {
        _boosterIcon = _inGameMenu.GetBoosterFXLoc(BoosterType.RAINBOW, false);

        _actionSequence = new ActionSequence(new List<System.Action>
        {
            boosterToAnimal,
            anticipateJump,
            jumpTo,
            followThrough,
            celebrate,
            main,
            end
        });

        _actionSequence.Next();
    }

    protected override void followThrough()
    {
        // Fades the overlay in from transparent to its stored alpha over one second, starting at
        // once, before the base follow-through runs.
        FadeBlackOverlay(0f, _blackOverlayColor.a, 1f, 0f);

        base.followThrough();
    }

    /// <summary>
    /// Puts the animal at jump depth and under the rotation pivot, then schedules every jump, the
    /// exit jump, the overlay fade-out and the explosions against one shared timeline, and advances
    /// the sequence after all of them.
    /// </summary>
    protected override void main()
    {
        if (AnimalRoot != null)
        {
            float offset = BoardUtil.GetSpriteLayerOffset("Booster") + BOOSTER_OFFSET + ANIMAL_OFFSET;
            AnimalRoot.transform.position = new Vector3(AnimalRoot.transform.position.x, AnimalRoot.transform.position.y, offset);
        }

        if(_animal != null && AnimalRotation != null){
            Util.SetLayerAll(_animal, LayerMask.NameToLayer("Board"));

            // The animal is turned 180 degrees about Y before being parented to AnimalRotation, so
            // later pivot rotations turn it as a whole.
            _animal.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
            _animal.transform.SetParent(AnimalRotation.transform);
        }

        // delay is the summed duration of every jump actually scheduled, i.e. the time of the last
        // landing.
        float delay = PlayJumping();

        // Only half of the exit jump is waited for: with an exit duration of 1.2 s, end waits 0.6
        // s before destroying this object.
        _endAnimalKillDelay = PlayOffscreenJump(delay) * 0.5f;

        FadeBlackOverlay(_blackOverlayColor.a, 0f, 1f, delay);

        // Explosions start at the last landing; the returned value is how long their stagger
        // lasts.
        float gamePieceEffectsDuration = PlayGamePieceBreakEffects(delay);

        //Adding a pause at the end of the sequence
        LeanTween.delayedCall(gameObject, delay + gamePieceEffectsDuration + 0.4f, _actionSequence.Next);
    }
    
    /// <summary>
    /// Schedules the hops back to back by accumulating each jump's duration into the next one's
    /// start delay, and returns the total scheduled time, which is 0 when the animal, pivot, list
    /// or animation clip is missing.
    /// </summary>
    float PlayJumping(float delay = 0f)
    {
        float duration = 0f;

        if(_animal != null && AnimalRotation != null)
        {

            if(_jumpDataList != null && _jumpDataList.Count > 0){

                float totalJumpDuration = 0f;
                foreach(BoardModel.BoosterRainbowJumpData jumpData in _jumpDataList)
                {
                    totalJumpDuration += jumpData.jumpDuration;
                }
                
                if(_thisAnimation != null)
                {
                    _thisAnimation.Stop();
                }
                // Starts every run from the left-facing pose and stops any playing animation
                // before the first hop.
                AnimalRotation.transform.localRotation = Quaternion.Euler(LeftRotation);

                float delayCounter = 0f;

                for(int index = 0; index < _jumpDataList.Count; index++)
                {
                    TileModel sourceTile = _jumpDataList[index].sourceTile;
                    TileModel destinationTile = _jumpDataList[index].destinationTile;

                    // Entries with a missing tile model or view are skipped and add no time, so
                    // the following jumps move earlier.
                    if(sourceTile != null && destinationTile != null)
                    {
                        TileView sourceTileView = BoardUtil.BoardView.GetTile(sourceTile.X, sourceTile.Y);
                        TileView destinationTileView = BoardUtil.BoardView.GetTile(destinationTile.X, destinationTile.Y);

                        if(sourceTileView != null && destinationTileView != null)
                        {
                            Vector3 sourcePosition = sourceTileView.transform.position;
                            Vector3 destPosition = destinationTileView.transform.position;

                            Vector3 jumpRotation = new Vector3();
                            // Faces right only when the destination is strictly to the right; a
                            // jump straight up or down uses LeftRotation.
                            if(sourcePosition.x < destPosition.x)
                            {
                                jumpRotation = RightRotation;
                            }
                            else
                            {
                                jumpRotation = LeftRotation;
                            }

                            float jumpDuration = _jumpDataList[index].jumpDuration;
                            float jumpHeight = _jumpDataList[index].jumpHeight;

                            if(_thisAnimation != null)
                            {
                                if(_thisAnimation[AnimalConfig.instance.BreakerJumpLoop] != null)
                                {
                                    float animationOffsetPosition = GameConfig.instance.Board.BoosterRainbowAnticipationOffset;
                                    // Converts the anticipation offset, measured in clip time,
                                    // into jump time: with offset 0.2, clip length 1.0 and a 0.5 s
                                    // jump, the lead-in is 0.1 s and the turn takes 0.2 s.
                                    float animationOffsetRatio = (animationOffsetPosition / _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].length);
                                    float animationOffsetDuration = jumpDuration * animationOffsetRatio;

                                    LeanTween.rotateLocal(AnimalRotation, jumpRotation, animationOffsetDuration * 2f).setDelay(delay + duration);

                                    float offset = BoardUtil.GetSpriteLayerOffset("Booster") + BOOSTER_OFFSET + ANIMAL_OFFSET;

                                    Vector3 post = new Vector3(destPosition.x, destPosition.y, offset);

                                    // Hops to the destination tile's x and y at animal depth
                                    // without a trail, starting at this jump's slot in the
                                    // timeline.
                                    JumpAnimal(post, jumpDuration, jumpHeight, delay + duration, false);

                                    duration += jumpDuration;

                                    // duration has already been advanced, so the effects on this
                                    // landing's tiles start playing at the landing time.
                                    ActivateChargeEffects(_jumpDataList[index].destinationTile, _jumpDataList[index].activationTiles, delay + duration);

                                    delayCounter += 0.1f;
                                }
                                else
                                {
                                    Log.Error(this, "Animation not found " + AnimalConfig.instance.BreakerJumpLoop);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Log.Warning(this, "Jump data list is null or empty.");
            }
        }

        return duration;
    }

    /// <summary>
    /// Staggers one explosion every 0.05 s per charge effect, starting at delay, and returns the
    /// total stagger: four effects fire at +0, +0.05, +0.10 and +0.15 and return 0.2; an empty list
    /// returns 0.
    /// </summary>
    float PlayGamePieceBreakEffects(float delay)
    {
        float duration = 0f;
        float delayInterval = 0.05f;

        foreach(EffectController effect in _chargeEffects)
        {
            EffectController currentEffect = effect; // I think this is necessary to ensure the correct instance of EffectController is passed to lambda func...

            LeanTween.delayedCall(gameObject, delay + duration, () =>
            {
                SoundManager.PlaySFX("rainbow_booster_end");

                // Each charge effect is replaced by an explosion at its position and then
                // destroyed.
                ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterRainbowExplodeEffect, currentEffect.transform.position);

                Destroy(currentEffect.gameObject);
            });

            duration += delayInterval;
        }

        return duration;
    }

    /// <summary>
    /// Schedules the exit leap from the last landing to a configured off-screen point and returns
    /// the configured exit duration, which is returned even when nothing could be scheduled.
    /// </summary>
    float PlayOffscreenJump(float delay)
    {
        float duration = GameConfig.instance.Board.BoosterRainbowEndingJumpDuration;
        float height = 2f;

        if(_jumpDataList != null && _jumpDataList.Count > 0)
        {
            // The exit starts from the last entry's destination tile, so it is skipped if that
            // entry has no destination or view.
            TileModel lastTileMode = _jumpDataList[_jumpDataList.Count - 1].destinationTile;
            if(lastTileMode != null)
            {
                TileView lastTileView = BoardUtil.BoardView.GetTile(lastTileMode.X, lastTileMode.Y);
                if(lastTileView != null && _thisAnimation != null)
                {
                    if(_thisAnimation[AnimalConfig.instance.BreakerJumpLoop] != null)
                    {
                        float animationOffsetPosition = GameConfig.instance.Board.BoosterRainbowAnticipationOffset;
                        float animationOffsetRatio = (animationOffsetPosition / _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].length);
                        float animationOffsetDuration = duration * animationOffsetRatio;

                        // Turns back to LeftRotation over the lead-in time, starting at delay.
                        LeanTween.rotateLocal(AnimalRotation, LeftRotation, animationOffsetDuration).setDelay(delay);

                        // JumpAnimal delays the movement by its lead-in, so starting the jump one
                        // lead-in earlier makes the animal actually leave the tile at delay.
                        float jumpDelay = delay - animationOffsetDuration;

                        Vector3 additionalOffset = Vector3.zero;
                        
                        if(lastTileView.transform.position.x < 0)
                        {
                            additionalOffset.x = lastTileView.transform.position.x * 0.2f;
                        }

                        if(lastTileView.transform.position.y > 0)
                        {
                            additionalOffset.y = lastTileView.transform.position.y * 0.2f;
                        }

                        // Off-screen point from config, moved to the animal's depth within the
                        // Booster layer.
                        Vector3 removeDestination = GameConfig.instance.Board.BoosterJumpOffScreenPosition + new Vector3(0,0, BoardUtil.GetSpriteLayerOffset("Booster") + BOOSTER_OFFSET + ANIMAL_OFFSET);
                        // Only the exit jump draws a trail, and that trail lasts as long as the
                        // jump.
                        JumpAnimal(removeDestination, duration, height, jumpDelay, true, duration);

                        Vector3 scale = Vector3.one * GameConfig.instance.Board.BoosterSequenceJumpAwayAnimalScale;
                        // Scales the animal root to the configured exit scale over the same time
                        // as the leap.
                        LeanTween.scale(AnimalRoot, scale, duration).setDelay(delay);
                    }
                    else
                    {
                        Log.Error(this, "Animation not found" + AnimalConfig.instance.BreakerJumpLoop);
                    }
                }
            }
        }

        return duration;
    }

    /// <summary>
    /// Splits duration into a lead-in, a movement phase and a tail: lead = duration times
    /// anticipation offset over clip length, movement = duration minus two leads. With a 0.5 s jump
    /// and a 0.1 s lead, the animal moves from delay+0.1 to delay+0.4, leaving 0.1 s before the
    /// next jump starts.
    /// </summary>
    void JumpAnimal(Vector3 destination, float duration, float height, float delay, bool renderTrail = false, float trailDuration = 0f, int trailIndex = 0)
    {
        if(_thisAnimation != null && _animal != null)
        {

            if(_thisAnimation != null && _thisAnimation[AnimalConfig.instance.BreakerJumpLoop] != null)
            {
                float animationOffsetPosition = GameConfig.instance.Board.BoosterRainbowAnticipationOffset;
                float animationOffsetRatio = (animationOffsetPosition / _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].length);
                float animationOffsetDuration = duration * animationOffsetRatio;

                float animDuration = duration - animationOffsetDuration * 2;

                // Shared by the trail and landing callbacks; the landing callback sees it only if
                // the trail was created before the landing fired.
                EffectController trailEffect = null;

                LeanTween.delayedCall(_animal, delay, () =>
                {
                    SoundManager.PlaySFX("rainbow_booster_jump");
                
                    // Sound and jump loop start at delay, during the lead-in and before the body
                    // moves.
                    playAnimation(AnimalConfig.instance.BreakerJumpLoop, duration);

                    if(renderTrail)
                    {
                        // The trail is created after the lead-in, when movement begins, and
                        // attached 0.25 units above the animal's origin so it follows the hop.
                        LeanTween.delayedCall(gameObject, animationOffsetDuration, () =>
                        {
                            trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterRainbowTrailEffect, _animal.transform.position);
                            if(trailEffect != null && _animal != null)
                            {
                                trailEffect.transform.SetParent(_animal.transform);
                                trailEffect.transform.localPosition = Vector3.zero + new Vector3(0f, 0.25f, 0f);

                                TrailRenderer[] trails = trailEffect.GetComponentsInChildren<TrailRenderer>();
                                foreach (TrailRenderer trail in trails)
                                {
                                    // Trail length in seconds is set to trailDuration, and sorting
                                    // order is raised by trailIndex so stacked trails can be
                                    // ordered.
                                    trail.time = trailDuration;

                                    RendererSortingSettings srs = trail.GetComponent<RendererSortingSettings>();

                                    if(srs != null)
                                    {
                                        srs.SortingOrder += trailIndex;
                                        srs.SetSorting(srs.LayerName, srs.SortingOrder);
                                    }
                                }

                                // Kept so OnDestroy can remove it after it has been detached from
                                // the animal.
                                _trailEffects.Add(trailEffect);
                            }
                        });
                    }
                });

                if(AnimalRoot != null)
                {
                    // Root moves linearly to the destination while the animal's local Y below
                    // plays the vertical arc.
                    LeanTween.move(AnimalRoot, destination, animDuration).setDelay(delay + animationOffsetDuration);
                }

                if(_animal != null)
                {
                    // Arc: rises to height in half the movement time with easeOutQuart, then falls
                    // back to 0 in the other half with easeInQuad, so it touches down as the root
                    // arrives.
                    LeanTween.moveLocalY(_animal, height, animDuration * 0.5f)
                    .setDelay(delay + animationOffsetDuration)
                    .setEase(LeanTweenType.easeOutQuart)
                        .setOnComplete(() =>
                        {
                            if (_animal != null)
                            {
                                LeanTween.moveLocalY(_animal, 0f, animDuration * 0.5f)
                                .setEase(LeanTweenType.easeInQuad);
                            }
                        });
                }

                //Custom landing sounds for booster, unique to this
                LeanTween.delayedCall(gameObject, delay + animationOffsetDuration + animDuration, () =>
                {
                    // Landing sounds run from 1 to 7; the seventh and every later landing reuse
                    // the seventh sound.
                    SoundManager.PlaySFX("rainbow_booster_land" + Mathf.Clamp(_jumpCounter, 1, 7));
                    _jumpCounter++;
                    
                    CreateLandingImpactEffect(ParticleManager.instance.BoosterRainbowLandEffect, destination, 1f, 1f);

                    if(trailEffect != null)
                    {
                        // Detaches the trail from the animal on landing so it stays in place
                        // instead of following further movement.
                        trailEffect.transform.SetParent(gameObject.transform);
                    }
                
                });
            }
            else
            {
                Log.Error(this, "Animation not found " + AnimalConfig.instance.BreakerJumpLoop);
            }
        }
    }

    /// <summary>
    /// Creates an effect at each activation tile straight away, a stomp on the landing tile and a
    /// charge on the others, records it for the explosion pass, and starts playing it only at
    /// delay.
    /// </summary>
    void ActivateChargeEffects(TileModel destinationTile, List<TileModel> tiles, float delay)
    {
        foreach(TileModel sourceTile in tiles)
        {
            TileView sourceTileView = BoardUtil.BoardView.GetTile(sourceTile.X, sourceTile.Y);
            if(sourceTileView != null)
            {
                Vector3 position = sourceTileView.transform.position;
                EffectController effect = null;

                if(sourceTile == destinationTile)
                {
                    effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterRainbowStompEffect, position);
                }
                else
                {
                    effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterRainbowChargeEffect, position);
                }

                if(effect != null)
                {
                    _chargeEffects.Add(effect);

                    // Each closure captures its own effect variable declared inside the loop, so
                    // each delayed call plays its own effect.
                    LeanTween.delayedCall(gameObject, delay, () =>
                    {
                        effect.PlayEffect();
                    });
                }
            }
        }
    }

    /// <summary>
    /// Tweens only the alpha of the overlay's CanvasRenderer from from to to, keeping its RGB,
    /// starting after delay; it does nothing if the image or renderer is missing.
    /// </summary>
    void FadeBlackOverlay(float from, float to, float duration, float delay)
    {
        if(BlackOverlayImage)
        {
            CanvasRenderer canvasRenderer = BlackOverlayImage.GetComponent<CanvasRenderer>();
            if(canvasRenderer != null)
            {
                LeanTween.value(gameObject, from, to, duration)
                .setOnUpdate( (float val) =>
                    {
                        Color color = canvasRenderer.GetColor();
                        color.a = val;
                        canvasRenderer.SetColor(color);

                    }
                ).setDelay(delay);
            }
        }
    }

    /// <summary>
    /// Raises every activation tile across all jumps into the Booster layer so the affected pieces
    /// draw above the overlay's surroundings with the animal.
    /// </summary>
    void SetBlockSortingLayers()
    {
        if(_jumpDataList != null)
        {

            foreach(BoardModel.BoosterRainbowJumpData jumpData in _jumpDataList)
            {
                foreach(TileModel tileModel in jumpData.activationTiles)
                {
                    TileView tileView = BoardUtil.BoardView.GetTile(tileModel.X, tileModel.Y);
                    if(tileView != null)
                    {
                        SetTileSortingLayer(tileView);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Moves the tile's swappable block and its container-layer block into the Booster layer,
    /// offsets the cage one unit further than the block so the two keep a fixed depth order, and
    /// records both for reset.
    /// </summary>
    void SetTileSortingLayer(TileView tileView)
    {
        if(tileView != null)
        {
            BlockView swappableBlockView = tileView.GetSwappableBlock();

            if(swappableBlockView != null)
            {
                swappableBlockView.SetSpriteSortingLayer("Booster");
                Transform child = swappableBlockView.GetChildTransform();
                if(child != null)
                {
                    Vector3 pos = child.localPosition;
                    pos.z += BOOSTER_OFFSET;
                    child.localPosition = pos;
                }

                _affectedBlocks.Add(swappableBlockView);
            }

            BlockView cageBlockView = tileView.GetBlockForLayer(TileModel.CONTAINER_LAYER);
            if(cageBlockView != null)
            {
                cageBlockView.SetSpriteSortingLayer("Booster");
                Transform child = cageBlockView.GetChildTransform();
                if(child != null)
                {
                    Vector3 pos = child.localPosition;
                    pos.z += BOOSTER_OFFSET + CAGE_OFFSET;
                    child.localPosition = pos;
                }

                _affectedBlocks.Add(cageBlockView);
            }
        }
    }

    /// <summary>
    /// Calls ResetSpriteSortingLayer on each recorded block, skipping any that have been destroyed.
    /// </summary>
    void ResetBlockSortingLayers()
    {
        if(_affectedBlocks != null)
        {
            foreach(BlockView blockView in _affectedBlocks)
            {
                if(blockView != null)
                {
                    blockView.ResetSpriteSortingLayer();
                }
            }
        }
    }

    /// <summary>
    /// Shows the completion effect at the booster's target, hides the booster sprite, then after
    /// half the exit jump runs the base end, restores sorting layers and destroys this object,
    /// which triggers OnDestroy.
    /// </summary>
    protected override void end()
    {

        ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterCompleteEffect, _targetPosition);

        //Hide the Icon otherwise it will hang around for a bit
        if(BoosterSprite != null)
        {
            BoosterSprite.gameObject.SetActive(false);
        }

        LeanTween.delayedCall(gameObject, _endAnimalKillDelay, () =>
        {
            base.end();

            ResetBlockSortingLayers();

            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Destroys the detached trails still alive and cancels pending tweens on the rotation pivot
    /// before the base cleanup.
    /// </summary>
    public override void OnDestroy()
    {
        if(_trailEffects != null)
        {
            foreach(EffectController trailEffect in _trailEffects)
            {
                if(trailEffect != null)
                {
                    Destroy(trailEffect.gameObject);
                }
            }
            _trailEffects.Clear();
        }

        if(AnimalRotation != null)
        {
            LeanTween.cancel(AnimalRotation);
        }

        base.OnDestroy();
    }
}
