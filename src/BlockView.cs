/*
 * Drives the on-screen side of one board block: InitFromBlockModel binds a BlockModel, restores
 * its sprites, material and attachments, subscribes to the model's events and creates an idle
 * particle effect. Model events then drive the view: breaks schedule DestroyBlock, type changes
 * swap the sprite set, and rainbow impacts play tweens. DestroyBlock either plays a break effect
 * and despawns the view, or flies the piece into a power-up combo before despawning. DespawnBlock
 * releases effects, the attachment and child objects, then drops the event subscriptions, which
 * OnDisable and OnDestroy also drop. Hint, intro and swap animations run as LeanTween tweens on
 * the child sprite or child transform.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BlockView : FallingBlock
{
    // Provide access to the specific model type, as C# doesn't allow us to return a subtype in an overridden method
    [HideInSubClass]
    public BlockModel MyBlockModel;

    //This is a temporary field - shouldn't need it once we stop dynamically loading things from folders.
    public UnityEngine.Object[] SpritesFromAtlas;

    private Transform _tileTransform;
    private PoolObject _attachment;    // Set when we've added a plus 2 to the block.
    /// <summary>
    /// Holds the sprite set that was current before the first ChangeType, so InitFromBlockModel can
    /// restore it when a pooled view is reused.
    /// </summary>
    private UnityEngine.Object[] _defaultSprites;
    [HideInInspector]
    public bool HasMoved = false;
    /// <summary>
    /// Created by InitBlockIdleEffect under the child sprite; the sorting methods keep its particle
    /// renderers in step with the sprite, and DestroyEffects destroys it.
    /// </summary>
    private EffectController _blockIdleEffect;
    private TileView _myTileView;

    /// <summary>
    /// Makes PlaySwappingAnimation ignore calls while a swap rotation runs; a delayed call clears
    /// it after the swap duration.
    /// </summary>
    private bool IsSwapAnimationPlaying;

    /// <summary>
    /// Only takes effect together with the board's UseSpecularGamePieces setting, in
    /// UpdateMaterial.
    /// </summary>
    public bool HasSpecular = false;

    /// <summary>
    /// Maps an index in the model's Properties array to the name of the prefab that AddAttachment
    /// spawns; for example Properties[1] being true spawns "stun", and indices missing from the map
    /// are ignored.
    /// </summary>
    public static Dictionary<int, string> VisualProperties = new Dictionary<int, string>()
    {
        {
            0,
            "plus2"
        },
        {
            1,
            "stun"
        },
    };

    public enum StrainDirection
    {
        UP,
        DOWN,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Virtual so a subclass can keep a more specific model field; base code reads the model only
    /// through this property.
    /// </summary>
    public virtual BlockModel Model
    {
        get { return MyBlockModel; }
        set { MyBlockModel = value; }
    }

    /// <summary>
    /// The setter first clears this block from the old tile's slot when the tile changes; assigning
    /// the same tile leaves the slot alone.
    /// </summary>
    public TileView MyTileView
    {
        get
        {
            return _myTileView;
        }
        set
        {
            if (_myTileView != value)
            {
                removeSelfFromTileView();
            }
            _myTileView = value;
        }
    }

    /// <summary>
    /// Returns -1 while no model is bound, so callers get a sentinel instead of a null dereference;
    /// Y follows the same rule.
    /// </summary>
    public int X
    {
        get
        {
            int x = -1;
            if (Model != null)
            {
                x = Model.X;
            }
            return x;
        }
    }

    public int Y
    {
        get
        {
            int y = -1;
            if (Model != null)
            {
                y = Model.Y;
            }
            return y;
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Disposes the model when the view goes back to the pool, tying the model's lifetime to the
    /// view's.
    /// </summary>
    protected override void OnDespawned()
    {
        if (MyBlockModel != null)
        {
            MyBlockModel.Dispose();
        }
        base.OnDespawned();
    }

    /// <summary>
    /// Requires a non-null bm whose sprite set has at least one entry. Subclasses that override
    /// Model must set their own field before calling this, because UpdateMaterial,
    /// RegisterForEvents and InitBlockIdleEffect all read the model through Model.
    /// </summary>
    public virtual void InitFromBlockModel(BlockModel bm)
    {
        this.MyBlockModel = bm;

        this.gameObject.tag = "block";
        this.HasMoved = false;
        // Clears the inherited despawn flag so a view reused from the pool is treated as live
        // again.
        this._despawned = false;

        // Set properties (plus2)
        for (int i = 0; i < bm.Properties.Length; ++i)
        {
            // Each true entry spawns the attachment mapped to its index in VisualProperties.
            if (bm.Properties[i])
            {
                AddAttachment(i);
            }
        }

        // set default sprite
        if (_defaultSprites != null)
        {
            // Undoes an earlier ChangeType on a reused view by making the saved original sprites
            // current again.
            SpritesFromAtlas = _defaultSprites;
        }
        // Index 0 must exist; a non-Sprite entry gives null.
        SetSprite(SpritesFromAtlas[0] as Sprite);

        // A freshly bound block is treated as outside goo.
        UpdateMaterial(false);

        // Paired with UnregisterForEvents, which DespawnBlock, OnDisable and OnDestroy call.
        RegisterForEvents();

        // Reset the local transform of child in case they are changed at the prefab level
        if (_childTransform != null)
        {
            _childTransform.localRotation = Quaternion.identity;
            _childTransform.localScale = Vector3.one;
            _childTransform.localPosition = Vector3.zero;
        }

        RefreshZDepth();

        InitBlockIdleEffect();
    }

    public override void SetSpriteSortingOrder(int order)
    {
        // Must run before base: SetEffectSortingOrder reads the sprite's current order to work out
        // each particle's offset, and after base that order would already be the new one.
        SetEffectSortingOrder(order);
        base.SetSpriteSortingOrder(order);
    }

    public override void SetSpriteSortingLayer(string layer)
    {
        SetEffectSortingLayer(layer);
        base.SetSpriteSortingLayer(layer);
    }

    public override void ResetSpriteSortingLayer()
    {
        // Does nothing without a parent sprite; otherwise the effects take the parent sprite's
        // current layer.
        if (_parentSprite != null)
        {
            string layer = _parentSprite.sortingLayerName;
            SetEffectSortingLayer(layer);
            base.ResetSpriteSortingLayer();
        }
    }

    /// <summary>
    /// Falling goo blocks and views with no model keep their material. Otherwise goo wins, then
    /// specular (which needs both flags), then the plain sprite material.
    /// </summary>
    public void UpdateMaterial(bool inGoo)
    {
        if (Model != null && Model.Type != BlockTypes.FALLING_GOO)
        {
            if (inGoo)
            {
                SetSpriteMaterial(GameResourceManager.instance.SpriteMaterialGoo);
            }
            else
            {
                if (HasSpecular && GameConfig.instance.Board.UseSpecularGamePieces)
                {
                    SetSpriteMaterial(GameResourceManager.instance.SpriteMaterialSpecular);
                }
                else
                {
                    SetSpriteMaterial(GameResourceManager.instance.SpriteMaterial);
                }
            }
        }
    }

    public void SetEffectSortingOrder(int order)
    {
        if (_blockIdleEffect != null)
        {
            int oldOrder = GetSpriteSortingOrder();
            ParticleSystem[] ps = _blockIdleEffect.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in ps)
            {
                ParticleSystemRenderer pr = p.GetComponent<ParticleSystemRenderer>();
                if (pr != null)
                {
                    // Keeps each particle's offset from the sprite: with sprite order 10, a
                    // particle at 12 and a new order 20, the particle moves to 22.
                    pr.sortingOrder = order + (pr.sortingOrder - oldOrder);
                }
            }
        }
    }

    public void SetEffectSortingLayer(string layer)
    {
        if (_blockIdleEffect != null)
        {
            ParticleSystem[] ps = _blockIdleEffect.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in ps)
            {
                ParticleSystemRenderer pr = p.GetComponent<ParticleSystemRenderer>();
                if (pr != null)
                {
                    pr.sortingLayerName = layer;
                }
            }
        }
    }

    public void SetIdleEffectsActive(bool value)
    {
        if (_blockIdleEffect != null)
        {
            _blockIdleEffect.gameObject.SetActive(value);
        }
    }

    public virtual void RegisterForEvents()
    {
        if (Model != null)
        {
            Model.BreakEvent.Register(Break);
            Model.BreakFromButterflyEvent.Register(BreakFromButterfly);
            Model.ClearPathEvent.Register(ClearPath);
            Model.ChangeTypeEvent.Register(ChangeType);
            Model.RainbowImpactEvent.Register(OnRainbowImpact);
            Model.BoosterRainbowImpactEvent.Register(OnBoosterRainbowImpact);
        }
    }

    public void ChangeType()
    {
        // Nothing happens without a resource manager or a table entry for the model's block name.
        if ((GameResourceManager.instance != null) && GameResourceManager.instance.BlockTable.ContainsKey(Model.BlockName()))
        {
            // Saved only once, so a chain of type changes still restores the very first set.
            if (_defaultSprites == null)
            {
                _defaultSprites = SpritesFromAtlas;
            }
            SpritesFromAtlas = GameResourceManager.instance.BlockTable[Model.BlockName()].SpritesFromAtlas;

            // The new set becomes current even when it is empty; the visible sprite changes only
            // when the set has an entry.
            if (SpritesFromAtlas != null && SpritesFromAtlas.Length > 0)
            {
                SetSprite(SpritesFromAtlas[0] as Sprite);
            }
        }
    }

    public virtual void Break(float delay)
    {
        // Tied to this gameObject, so LeanTween.cancel on it (as in DestroyFromPowerupCombo) also
        // cancels the pending destroy.
        LeanTween.delayedCall(gameObject, delay, DestroyBlock);

        // The tile slot clears at once, so the tile stops referencing the block during the delay.
        removeSelfFromTileView();
    }

    /// <summary>
    /// Only rebinds the view to the tile at (x, y), which clears the old slot through the
    /// MyTileView setter; subclasses add effects.
    /// </summary>
    public virtual void BreakFromButterfly(float delay, int x, int y)
    {
        if (BoardUtil.BoardView != null)
        {
            MyTileView = BoardUtil.BoardView.GetTile(x, y);
        }
    }

    protected virtual void OnRainbowImpact(float delay, bool spawnPowerUp, Vector3 impactVector)
    {
        float flickTime = GameConfig.instance.Board.RainbowTendrilIdleAnimLength;
        // Nudges the block 0.25 units along the impact direction over 0.5 seconds; a zero impact
        // vector normalizes to zero, so there is no move.
        LeanTween.moveLocal(gameObject, transform.localPosition + impactVector.normalized * 0.25f, 0.5f).setDelay(delay).setEase(GameConfig.instance.Board.BlockRainbowImpactTranslateAnimationCurve);
        LeanTween.delayedCall(gameObject, delay, () =>
            {
                Quaternion rotation = Quaternion.identity;
                // A zero vector has no look direction, so the effect keeps the identity rotation.
                if (impactVector != Vector3.zero)
                {
                    rotation = Quaternion.LookRotation(impactVector);
                }
                ParticleManager.instance.CreateEffect(ParticleManager.instance.RainbowTendrilEnergyEffect, transform.position, rotation);
            });

        // The squash and tilt play only when no power-up spawns here.
        if (!spawnPowerUp && _childTransform != null)
        {
            float r = 20f;

            // An angle of 45 degrees or less from up, or 135 or more, means a mostly vertical
            // impact, which squashes to 0.75; any other impact stretches to 1.3. Both spring back
            // to 1 over 0.75 seconds once the flick time has passed.
            float angle = Vector3.Angle(impactVector, Vector3.up);

            // if angle is less than 45 deg from the top or bottom, collapse in on this block
            if (angle <= 45 || angle >= 135)
            {
                // collapse in on this block
                ScaleSquashAndStretch(0.75f, flickTime, delay, false, LeanTweenType.easeOutQuad);
                ScaleSquashAndStretch(1, 0.75f, delay + flickTime, false, LeanTweenType.notUsed, GameConfig.instance.Board.EaseInQuadOutElastic);
            }
            else
            {
                // expand wide from this block
                ScaleSquashAndStretch(1.3f, flickTime, delay, false, LeanTweenType.easeOutQuad);
                ScaleSquashAndStretch(1, 0.75f, delay + flickTime, false, LeanTweenType.notUsed, GameConfig.instance.Board.EaseInQuadOutElastic);
            }

            // Random.Range(0, 2) on ints returns 0 or 1, so the target tilt is -20 or +20 degrees.
            LeanTween.rotateZ(gameObject, 2 * r * UnityEngine.Random.Range(0, 2) - r, 0.75f).setDelay(delay).setEase(GameConfig.instance.Board.BlockRainbowImpactRotateAnimationCurve);
        }
    }

    private void OnBoosterRainbowImpact(float delay)
    {
        // Squashes to 0.6 in 0.1 seconds, then springs back to 1 with the elastic curve over 0.6
        // seconds, starting exactly when the squash ends.
        ScaleSquashAndStretch(0.6f, 0.1f, delay, false, LeanTweenType.easeOutQuad);
        ScaleSquashAndStretch(1, 0.6f, delay + 0.1f, false, LeanTweenType.notUsed, GameConfig.instance.Board.EaseInQuadOutElastic);
    }

    protected void removeSelfFromTileView()
    {
        // Clears the slot at the model's layer only while it still holds this view, so a block
        // that has since taken the slot is left alone.
        if (_myTileView != null && _myTileView.Blocks != null && _myTileView.Blocks[MyBlockModel.TileLayer] == this)
        {
            _myTileView.Blocks[MyBlockModel.TileLayer] = null;
        }
    }

    public void ClearPath()
    {
        // Resets the moved flag, which InitFromBlockModel also clears.
        HasMoved = false;
    }

    protected override void BlockLanded(float speed)
    {
        base.BlockLanded(speed);

        SoundManager.PlaySFX("piece_drop");
        float fallSpeed = FallingBlock.GetFallSpeed(BoardUtil.GetGravity() * 20f, 6f);

        // Landing speed relative to a reference fall speed, clamped to 0..1, scales the bounce;
        // with BounceAmount 0.2 and half the reference speed the strength is 0.1.
        float ratio = Mathf.Clamp(speed / fallSpeed, 0, 1f);
        float strength = GameConfig.instance.Board.BounceAmount * ratio;
        int bounces = GameConfig.instance.Board.BounceCount;

        // A quick squash from 0.9 back to full height over 0.25 seconds plays whatever the bounce
        // settings are.
        LeanTween.value(gameObject, _squashCB, 0.9f, 1f, 0.25f).setEase(LeanTweenType.easeOutCubic);
        if (bounces > 0)
        {
            float gravity = GameConfig.instance.Board.BounceGravity * BoardUtil.GetGameBoardSpeed();
            float bounceTime = BounceTo(strength, gravity);
            // At most three bounces chain, each waiting for the previous bounce time and needing
            // it to be positive. The lambdas share strength, so with a dampen of 0.5 the strengths
            // run 0.1, 0.05, 0.025, and a BounceCount above 3 still gives three.
            if (bounceTime > 0 && bounces > 1)
            {
                LeanTween.delayedCall(gameObject, bounceTime, () =>
                {
                    strength *= GameConfig.instance.Board.BounceAmountDampen;
                    bounceTime = BounceTo(strength, gravity);

                    if (bounceTime > 0 && bounces > 2)
                    {
                        LeanTween.delayedCall(gameObject, bounceTime, () =>
                        {
                            strength *= GameConfig.instance.Board.BounceAmountDampen;
                            BounceTo(strength, gravity);
                        });
                    }
                });
            }
        }
    }

    private void _squashCB(float value)
    {
        if (_localTransform != null)
        {
            // Shrinks height to value and shifts down by half the lost height to keep the bottom
            // fixed; value 0.9 gives a y offset of -0.05.
            _localTransform.transform.localScale = new Vector3(1f, value, 1f);

            Vector3 vec = new Vector3(0f, -(1f - value) * 0.5f, 0f);
            _localTransform.transform.localPosition = vec;
        }
    }

    public virtual void DestroyFromPowerupCombo()
    {
        // The target adds the grid difference to the match piece directly to the world position,
        // one unit per cell: a block at (3,5) with the match piece at (4,5) targets x + 1.
        Vector3 comboPos = transform.position;
        comboPos.x += Model.DestroyCombo.matchPiece.X - Model.X;
        comboPos.y += Model.DestroyCombo.matchPiece.Y - Model.Y;

        // Stops running tweens on both objects so bounce or impact animations don't fight the
        // flight; this also cancels any pending delayed calls on gameObject.
        LeanTween.cancel(gameObject);
        LeanTween.cancel(_childTransform.gameObject);

        // Raised by one so the flying piece draws above its neighbours.
        SetSpriteSortingOrder(GetSpriteSortingOrder() + 1);

        LeanTween.scale(_childTransform.gameObject, Vector3.zero, GameConfig.instance.Board.PowerupCreationMoveTime).animationCurve = GameResourceManager.instance.PowerupCreationScaleCurve;
        // Shrinks and flies together over PowerupCreationMoveTime, and despawns when the move
        // completes.
        LeanTween.move(_childTransform.gameObject, comboPos, GameConfig.instance.Board.PowerupCreationMoveTime).setOnComplete(DespawnBlock).animationCurve = GameResourceManager.instance.PowerupCreationMoveCurve;
    }

    protected virtual void destroySFX()
    {
        SoundManager.PlaySFX("break_piece");
    }

    /// <summary>
    /// Does nothing without a model. A combo whose type value is 0, or a SHOE block, gets the
    /// normal break; other combos fly into the combo piece with no break effect. Without a combo it
    /// shows its score and breaks normally. The break sound plays in every case.
    /// </summary>
    public virtual void DestroyBlock()
    {
        if (Model != null)
        {
            destroySFX();

            bool destroyVisualPiece = false;

            if (Model.DestroyCombo != null)
            {
                if ((int)Model.DestroyCombo.type == 0 || Model.Type == BlockTypes.SHOE)
                {
                    destroyVisualPiece = true;
                }
                else
                {
                    DestroyFromPowerupCombo();
                }
            }
            else
            {
                // particle for score
                AddPointEffect();

                destroyVisualPiece = true;
            }

            if (destroyVisualPiece)
            {
                collectionEventEffect();

                string sortingLayer = GetSpriteSortingLayer();

                // The break particles take the sprite's sorting layer so they draw at the block's
                // depth.
                if (MyBlockModel != null && !MyBlockModel.IgnoreBreakEffect)
                {
                    EffectController effectController = ParticleManager.instance.CreateBlockBreakEffect(_childTransform.position, Model.Color, Model.Type);
                    if (effectController != null)
                    {
                        Renderer[] renderers = effectController.GetComponentsInChildren<Renderer>();
                        foreach (Renderer renderer in renderers)
                        {
                            renderer.sortingLayerName = sortingLayer;
                        }
                    }
                }

                DespawnBlock();
            }
        }
    }

    private void collectionEventEffect()
    {
        CollectionEvent collectionEvent = ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>();
        // Shows a "1" score text only when the active collection event's active goal matches the
        // goal derived from this block's string form.
        if (collectionEvent != null && collectionEvent.GetActiveGoal() != null && (collectionEvent.GetActiveGoal().Name == SocialEvent.GoalNameFromBlockName(Model.ToString())))
        {
            ParticleManager.instance.CreateScoreTextEffect(transform.position, 1, BlockColors.NONE);
        }
    }

    public void Hint()
    {
        // Fades to half alpha over 3 seconds, then back to full over another 3.
        LeanTween.alpha(gameObject, 0.5f, 3).setOnComplete(() =>
            {
                LeanTween.alpha(gameObject, 1, 3);
            });
    }

    /// <summary>
    /// Unsubscribes from whichever model Model returns now, mirroring RegisterForEvents handler for
    /// handler.
    /// </summary>
    public virtual void UnregisterForEvents()
    {
        if (Model != null)
        {
            Model.BreakEvent.UnRegister(Break);
            Model.BreakFromButterflyEvent.UnRegister(BreakFromButterfly);
            Model.ClearPathEvent.UnRegister(ClearPath);
            Model.ChangeTypeEvent.UnRegister(ChangeType);
            Model.RainbowImpactEvent.UnRegister(OnRainbowImpact);
            Model.BoosterRainbowImpactEvent.UnRegister(OnBoosterRainbowImpact);
        }
    }

    public override void DespawnBlock()
    {
        // kill off the particles
        DestroyEffects();

        // Despawn all children
        if (_attachment != null)
        {
            // The attachment is parented to this gameObject rather than the child sprite, so it is
            // returned to its pool here.
            _attachment.DespawnBlock();
            _attachment = null;
        }

        if (_childSprite != null && _childSprite.transform.childCount > 0)
        {
            // Destroys every remaining child of the child sprite, walking from the last index
            // down.
            for (int i = _childSprite.transform.childCount - 1; i >= 0; --i)
            {
                Transform tf = _childSprite.transform.GetChild(i);
                if (tf != null)
                {
                    Destroy(tf.gameObject);
                }
            }
        }

        base.DespawnBlock();

        // Unregister from events when the GameObject is disabled. At this
        // point, the Model will either be disabled or null. If the GameObject is
        // reenabled, the model will be have called RegisterForEvents() again.
        UnregisterForEvents();
    }

    public void DestroyEffects()
    {
        if (_blockIdleEffect != null)
        {
            Destroy(_blockIdleEffect.gameObject);
        }
    }

    protected override void OnDisable()
    {
        // Unregisters again here so a disabled view gets no model events even when DespawnBlock
        // never ran.
        base.OnDisable();

        // Unregister from events when the GameObject is disabled. At this
        // point, the Model will either be disabled or null. If the GameObject is
        // reenabled, the model will be have called RegisterForEvents() again.
        UnregisterForEvents();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Drops the model subscriptions when the object is destroyed.
        UnregisterForEvents();
    }

    public void AddAttachment(int id)
    {
        // Ids missing from VisualProperties are ignored. Nothing spawns when the named property is
        // already attached, when there is no parent sprite or when the spawn fails.
        if (VisualProperties.ContainsKey(id))
        {
            string attachment = VisualProperties[id];
            GameObject obj = this.gameObject;

            // Don't create duplicate attachments
            if (!Util.HasPropertyAttached(this.gameObject, attachment))
            {
                SpriteRenderer sprite = _parentSprite;
                if (sprite != null)
                {
                    GameObject go = GameResourceManager.instance.SpawnGameObject(attachment);
                    if (go != null)
                    {
                        // Stored so DespawnBlock can return it to its pool.
                        _attachment = go.GetComponent<PoolObject>();

                        go.transform.SetParent(obj.transform);

                        SpriteRenderer srGo = go.GetComponent<SpriteRenderer>();

                        Sprite sp = sprite.sprite;
                        Sprite s = srGo.sprite;

                        // Adjust the position of the plus2 so it aligns with bottom right of the block
                        go.transform.localPosition = new Vector3(0.25f, 0.25f, 0.0f);

                        // Only plus2 is scaled to 0.4; any other attachment keeps unit scale.
                        if (attachment == "plus2")
                        {
                            // Make the plus 2 a smaller than the game block
                            go.transform.localScale = Vector3.one * 0.4f;
                        }
                        else
                        {
                            go.transform.localScale = Vector3.one;
                        }
                    }
                }
            }
        }
    }

    public virtual void InitBlockIdleEffect()
    {
        // Needs the child transform, a model and a particle manager; the effect chosen depends on
        // the model's type and may be null.
        if ((_childTransform != null) && (Model != null) && (ParticleManager.instance != null))
        {
            _blockIdleEffect = ParticleManager.instance.CreateBlockIdleEffect(_childTransform.position, Model.Type);
            if (_blockIdleEffect != null)
            {
                // Parented under the child sprite at zero offset and unit scale, so it follows the
                // sprite's tweens and is removed with it.
                _blockIdleEffect.transform.SetParent(_childSprite.transform);
                _blockIdleEffect.transform.localPosition = Vector3.zero;
                _blockIdleEffect.transform.localScale = Vector3.one;
            }
        }
    }

    public void AddPointEffect()
    {
        // Shows the model's points in the model's colour at the block's position.
        ParticleManager.instance.CreateScoreTextEffect(transform.position, Model.Points, Model.Color);
    }

    public void Highlight()
    {
        BlockView cage = null;
        if (_myTileView != null)
        {
            // A block on layer 11 of the same tile selects the smaller cage animation below.
            cage = _myTileView.GetBlockForLayer(11);
        }

        if (cage != null)
        {
            PlayTokenCageIntroAnimation();
        }
        else
        {
            PlayTokenIntroAnimation();
        }
    }

    private void PlayTokenIntroAnimation()
    {
        // We need to change the sorting layer to show the token over the objective (token goal)
        string originalLayer = GetSpriteSortingLayer();
        // Foreground lets the token draw over the objective while it animates; the original layer
        // returns after duration.
        SetSpriteSortingLayer("Foreground");

        float duration = GameConfig.instance.Board.TokenIntroDuration;
        // Works out to TokenIntroScale itself.
        float scaleAmount = 1 + (GameConfig.instance.Board.TokenIntroScale - 1);
        AnimationCurve rotationCurve = GameConfig.instance.Board.TokenIntroShakeCurve;
        float rotationAmount = GameConfig.instance.Board.TokenIntroRotationAmount;

        if (_childTransform != null)
        {
            // Each leg takes half the duration, so with ping-pong over two loops the grow and
            // return fit within duration.
            LeanTween.scale(_childTransform.gameObject, Vector3.one * scaleAmount, duration * 0.5f).setLoopPingPong().setLoopCount(2).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateZ(_childTransform.gameObject, rotationAmount, duration).animationCurve = rotationCurve;
        }

        // Remove the "Foreground" sorting layer after the intro animation has completed so it will cover the token goal
        LeanTween.delayedCall(gameObject, duration, () =>
        {
            SetSpriteSortingLayer(originalLayer);
        });
    }

    private void PlayTokenCageIntroAnimation()
    {
        // Three quarters of the intro duration and half its rotation, with no scaling or layer
        // change; it assumes a child transform exists.
        float duration = GameConfig.instance.Board.TokenIntroDuration * 0.75f;
        float rotationAmount = GameConfig.instance.Board.TokenIntroRotationAmount * 0.5f;
        AnimationCurve rotationCurve = GameConfig.instance.Board.TokenIntroShakeCurve;

        LeanTween.rotateZ(_childTransform.gameObject, rotationAmount, duration).animationCurve = rotationCurve;
    }

    public void Pulse(float duration, float size = 1.5f, float delay = 0)
    {
        if (_childSprite != null)
        {
            // Ping-pongs the child sprite to size and back; the 1.5 default gives a 50% swell.
            LeanTween.scale(_childSprite.gameObject, Vector3.one * size, duration).setLoopPingPong().setLoopCount(2).setDelay(delay).setEase(LeanTweenType.easeInOutSine);
        }
    }

    public void Jiggle(float scaleMultiplier = 1.2f, float pulseDuration = 0.2f, float recoverDuration = 0.8f, float delay = 0)
    {
        if (_childSprite != null)
        {
            // Grows quickly, then the completion callback settles back to unit scale with an
            // elastic ease over recoverDuration.
            LeanTween.scale(_childSprite.gameObject, Vector3.one * scaleMultiplier, pulseDuration).setEase(LeanTweenType.easeOutQuad).setDelay(delay).setOnComplete(
                () =>
                {
                    LeanTween.scale(_childSprite.gameObject, Vector3.one, recoverDuration).setEase(LeanTweenType.easeOutElastic);
                }
            );
        }

    }

    public void Shake(float totalDuration, float amount, AnimationCurve curve, float delay = 0)
    {
        if (_childSprite != null)
        {
            // The curve replaces any ease and shapes the rotation toward amount over
            // totalDuration.
            LeanTween.rotateZ(_childSprite.gameObject, amount, totalDuration).setDelay(delay).animationCurve = curve;
        }
    }

    public void PlaySwappingAnimation(bool vertical = false)
    {
        if (_childSprite != null && !IsSwapAnimationPlaying)
        {
            // Set before starting so calls during the swap are ignored until the delayed reset
            // below.
            IsSwapAnimationPlaying = true;

            // Zeroed first so each swap starts from a flat sprite.
            _childSprite.transform.localRotation = Quaternion.Euler(0, 0, 0);
            float amount = GameConfig.instance.Board.SwapRotationAmount;
            float duration = GameConfig.instance.Board.SwapRotationDuration;

            // Vertical swaps flip around X and horizontal swaps around Y, both along the shared
            // SwapCurve.
            if (vertical == true)
            {
                LeanTween.rotateX(_childSprite.gameObject, amount, duration).animationCurve = GameResourceManager.instance.SwapCurve;
            }
            else
            {
                LeanTween.rotateY(_childSprite.gameObject, amount, duration).animationCurve = GameResourceManager.instance.SwapCurve;
            }

            LeanTween.delayedCall(gameObject, duration, () => 
                {
                    IsSwapAnimationPlaying = false;
                });
        }
    }

    public void PlayShakingAnimation(float duration, float frequency, float amp)
    {
        LeanTween.value(gameObject, 0, 1, duration).setOnUpdate((float val) =>
        {
            // The amplitude grows linearly with progress; with frequency 20 and amp 10, val 0.5
            // gives sin(10) * 5, about -2.72 degrees.
            float angle = Mathf.Sin(val * frequency) * amp * val;
            Quaternion rot = Quaternion.Euler(new Vector3(0, 0, angle));
            _childTransform.localRotation = rot;
        }).setOnComplete(() =>
        {
            // Leaves the piece upright when the shake ends.
            _childTransform.localRotation = Quaternion.identity;
        });
    }

    public void PlayBobbingAnimation(float speed, float height, float delay)
    {
        // Each upward leg takes half of 1/speed and ping-pongs; with speed 2 a leg lasts 0.25
        // seconds while the rotation pass below lasts 1 second.
        LeanTween.moveLocalY(_childTransform.gameObject, height, (1 / speed) * 0.5f).setRepeat(3).setLoopPingPong().setEase(LeanTweenType.easeInOutSine).setDelay(delay);
        LeanTween.value(_childTransform.gameObject, 0, 1, ((1 / speed) * 2)).setRepeat(3).setOnUpdate((float val) =>
        {
            // The curve output is scaled to at most 15 degrees for curve values within 0..1.
            float angle = GameConfig.instance.Board.GamePieceBobRotationAnimationCurve.Evaluate(val) * 15;
            _childTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        });
    }

    // Squash & stretch
    public void ScaleSquashAndStretch(float scaleTo, float duration, float delay, bool stayGrounded = true, LeanTweenType ease = LeanTweenType.notUsed, AnimationCurve animationCurve = null)
    {
        // The start scale is read only after the delay, so chained calls (squash, then recover)
        // continue from wherever the previous tween left the piece.
        LeanTween.delayedCall(gameObject, delay, () =>
            {
                if (_childTransform != null)
                {
                    float fromScale;
                    fromScale = _childTransform.transform.localScale.y;
                    LTDescr tween = LeanTween.value(gameObject, fromScale, scaleTo, duration).setOnUpdate((float value) =>
                    {
                        Vector3 xyzScale = Vector3.one;
                        xyzScale.y = value;
                        if (value > 0)
                        {
                            // Keeps the volume constant: x and z become sqrt(1/y), so y 0.75 gives
                            // x about 1.155; a y of 0 or below gives 0 instead of dividing by
                            // zero.
                            xyzScale.x = Mathf.Sqrt(1 / value);
                        }
                        else
                        {
                            xyzScale.x = 0;
                        }
                        xyzScale.z = xyzScale.x;

                        if (_childTransform != null)
                        {
                            _childTransform.localScale = xyzScale;
                        }

                        // When grounded, shifts down by half the lost height so the bottom edge
                        // stays put, as in _squashCB.
                        if (stayGrounded)
                        {
                            Vector3 vec = new Vector3(0f, -(1f - value) * 0.5f, 0f);
                            _childTransform.transform.localPosition = vec;
                        }
                    });

                    if (tween != null)
                    {
                        // A supplied curve overrides the ease type.
                        if (animationCurve != null)
                        {
                            tween.setEase(animationCurve);
                        }
                        else
                        {
                            tween.setEase(ease);
                        }
                    }
                }
            });
    }

    public void Strain(StrainDirection direction)
    {
        if (_childSprite != null)
        {
            string defaultSortingLayer = GetSpriteSortingLayer();
            // GamePieceOver keeps the straining piece above its neighbours; the layer is restored
            // after the fixed 3-second strain.
            SetSpriteSortingLayer("GamePieceOver");
            float distance = GameConfig.instance.Board.HintStrainDistance;
            AnimationCurve curve = GameConfig.instance.Board.HintStrainCurve;

            switch (direction)
            {
                case StrainDirection.UP:
                    // Each direction moves the child sprite HintStrainDistance along one local
                    // axis over 3 seconds, shaped by HintStrainCurve.
                    LeanTween.moveLocalY(_childSprite.gameObject, distance, 3).animationCurve = curve;
                    break;
                case StrainDirection.DOWN:
                    LeanTween.moveLocalY(_childSprite.gameObject, -distance, 3).animationCurve = curve;
                    break;
                case StrainDirection.LEFT:
                    LeanTween.moveLocalX(_childSprite.gameObject, -distance, 3).animationCurve = curve;
                    break;
                case StrainDirection.RIGHT:
                    LeanTween.moveLocalX(_childSprite.gameObject, distance, 3).animationCurve = curve;
                    break;
                default:
                    // Reached only by a value outside the four enum members, for example a cast
                    // int.
                    Log.Error(this, "Invalid strain direction " + direction.ToString());
                    break;
            }

            // Reset to the default sorting layer after the strain animation has completed.
            LeanTween.delayedCall(gameObject, 3f, () =>
            {
                SetSpriteSortingLayer(defaultSortingLayer);
            });
        }
    }

    // For hints
    public void MoveTo(Vector3 dest, float time, LeanTweenType ease = LeanTweenType.linear, Action complete = null)
    {
        if (_childSprite != null)
        {
            // An empty action stands in for null so the completion callback is always safe to
            // invoke.
            if (complete == null)
                complete = () => { };

            LeanTween.move(_childSprite.gameObject, dest, time).setEase(ease).setOnComplete(complete);
        }
    }

    public void CancelStrain()
    {
        if (_childSprite != null)
        {
            // Cancels every tween on the child sprite, including pulse, jiggle, swap and shake,
            // then resets local x and y (keeping z), scale and world rotation.
            LeanTween.cancel(_childSprite.gameObject);
            _childSprite.transform.localPosition = new Vector3(0, 0, _childSprite.transform.localPosition.z);
            _childSprite.transform.localScale = Vector3.one;
            _childSprite.transform.rotation = Quaternion.identity;
        }
    }
}
