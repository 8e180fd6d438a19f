/*
 * Draws an adjacent-builder obstacle whose cloud sprites, active effect, oscillation and scale
 * follow the model's tick count. InitFromBlockModel stores the model, sets its ticks from
 * GameConfig and subscribes two handlers, then hides the state effects, applies the light look and
 * sorts effect depth. A tick change reaches onTicksChanged, which picks the light, medium or dark
 * look for 3, 2 or 1 ticks. When the model builds adjacent ice, OnBuildAdjacentIce spawns blizzard
 * particles on the neighbouring tiles, shows the activation effect, and later restores the look
 * for the current tick count. OnDestry removes both handlers from the model.
 */
using UnityEngine;
using Match3;

public class AdjacentBuilderView : ObstacleBuilderView
{
    public AdjacentBuilderModel MyAdjacentBuilder;
    /// <summary>
    /// Setting a model that is not an AdjacentBuilderModel leaves MyAdjacentBuilder null, because
    /// the cast uses "as".
    /// </summary>
    override public BlockModel Model
    {
        get
        {
            return this.MyAdjacentBuilder;
        }
        set
        {
            this.MyAdjacentBuilder = value as AdjacentBuilderModel;
        }
    }
    /// <summary>
    /// Gives the base class the same model object, seen through its layered-block type.
    /// </summary>
    override protected LayeredBlockModel LayeredBlock
    {
        get
        {
            return MyAdjacentBuilder;
        }
    }

    /// <summary>
    /// One sprite set for each cloud layer and state: light for 3 ticks, medium for 2 and dark for
    /// 1.
    /// </summary>
    public Sprite lightFront;
    public Sprite lightMid;
    public Sprite lightBack;

    public Sprite mediumFront;
    public Sprite mediumMid;
    public Sprite mediumBack;

    public Sprite darkFront;
    public Sprite darkMid;
    public Sprite darkBack;

    public EffectController MediumEffect;
    public EffectController DarkEffect;
    public EffectController TransitionEffect;
    public EffectController ActivateEffect;

    /// <summary>
    /// Passed to OscilateClouds for the medium and dark states. The light state uses the base
    /// class's CloudCascadeDelay, CloudOscilateFrequency and CloudOscilateAmp instead.
    /// </summary>
    public float CloudOscilateAmpMedium = 0.1f;
    public float CloudOscilateFrequencyMedium = 1f;
    public float CloudCascadeDelayMedium = 0.1f;

    public float CloudOscilateAmpDark = 0.1f;
    public float CloudOscilateFrequencyDark = 1f;
    public float CloudCascadeDelayDark = 0.1f;

    /// <summary>
    /// Target uniform scales for the three states, tweened over 0.3 seconds in onTicksChanged.
    /// </summary>
    public float ScaleLight = 1f;
    public float ScaleMedium = 1.25f;
    public float ScaleDark = 1.5f;

    public override void InitFromBlockModel(BlockModel model)
    {
        // The field is set before the base call, so the Model and LayeredBlock getters already
        // return this model while the base initialises.
        MyAdjacentBuilder = model as AdjacentBuilderModel;

        base.InitFromBlockModel(model);
        // Set tick count from game config
        MyAdjacentBuilder.Ticks = GameConfig.instance.NUM_TICKS_FOR_ADJACENT_BUILDER;
        // These subscriptions are removed only in OnDestry, and only while MyAdjacentBuilder is
        // still non-null.
        MyAdjacentBuilder.RegisterForTicksChangedEvent(onTicksChanged);
        MyAdjacentBuilder.RegisterForBuildAdjacentIceEvent(OnBuildAdjacentIce);

        // Order matters: every state effect is hidden first, and then SetDefaultState turns the
        // light sprites and DefaultEffect back on.
        ResetStateEffects();
        SetDefaultState();
        SetEffectsZValue();
    }

    /// <summary>
    /// Works only when all three cloud layers are assigned. Unlike the 3-tick case in
    /// onTicksChanged, it starts no oscillation and no scale tween.
    /// </summary>
    void SetDefaultState()
    {
        if (CloudLayerFront != null && CloudLayerMid != null && CloudLayerBack != null)
        {
            CloudLayerFront.sprite = lightFront;
            CloudLayerMid.sprite = lightMid;
            CloudLayerBack.sprite = lightBack;

            if(DefaultEffect != null)
            {
                DefaultEffect.gameObject.SetActive(true);
            }
        }
    }

    void onTicksChanged(float delay = 0f)
    {
        // The delayed call is tied to this gameObject. With a delay of 0 the callback still goes
        // through LeanTween rather than running inline.
        LeanTween.delayedCall(this.gameObject, delay, (System.Action)(() =>
        {
            if(MyAdjacentBuilder != null && CloudLayerBack != null && CloudLayerFront != null && CloudLayerMid != null)
            {
                this.ResetStateEffects();
                if(TransitionEffect != null)
                {
                    TransitionEffect.PlayEffect();
                }

                // Example: Ticks 2 shows the medium sprites and MediumEffect and scales to 1.25.
                // Ticks 0, or any value above 3, hits default: the effects stay hidden after the
                // reset and the sprites keep their last look.
                switch (MyAdjacentBuilder.Ticks)
                {
                    case 3:
                        CloudLayerFront.sprite = lightFront;
                        CloudLayerMid.sprite = lightMid;
                        CloudLayerBack.sprite = lightBack;

                        if (DefaultEffect != null)
                        {
                            DefaultEffect.gameObject.SetActive(true);
                        }
                        this.OscilateClouds(CloudCascadeDelay, CloudOscilateFrequency, CloudOscilateAmp);
                        LeanTween.scale(this.gameObject, Vector3.one * ScaleLight, 0.3f);
                        break;
                    case 2:
                        CloudLayerFront.sprite = mediumFront;
                        CloudLayerMid.sprite = mediumMid;
                        CloudLayerBack.sprite = mediumBack;

                        if (MediumEffect != null)
                        {
                            MediumEffect.gameObject.SetActive(true);
                        }
                        OscilateClouds(CloudCascadeDelayMedium, CloudOscilateFrequencyMedium, CloudOscilateAmpMedium);
                        LeanTween.scale(this.gameObject, Vector3.one * ScaleMedium, 0.3f);
                        break;
                    case 1:
                        CloudLayerFront.sprite = darkFront;
                        CloudLayerMid.sprite = darkMid;
                        CloudLayerBack.sprite = darkBack;

                        if (DarkEffect != null)
                        {
                            DarkEffect.gameObject.SetActive(true);
                        }
                        this.OscilateClouds(CloudCascadeDelayDark, CloudOscilateFrequencyDark, CloudOscilateAmpDark);
                        LeanTween.scale(this.gameObject, Vector3.one * ScaleDark, 0.3f);
                        break;
                    default:
                        break;
                }

            }
         }));
    }

    /// <summary>
    /// The activation effect replaces whatever state effect was showing, because the reset runs
    /// before it is enabled.
    /// </summary>
    void OnBuildAdjacentIce()
    {
        this.ResetStateEffects();

        // Get the tiles to apply the effect to
        CreateAdjacentTileEffects();

        if(ActivateEffect != null)
        {
            ActivateEffect.gameObject.SetActive(true);
        }
        if(TransitionEffect != null)
        {
            TransitionEffect.PlayEffect();
        }
        
        // Waits for the build-up and the revert delay together. onTicksChanged(0) then re-applies
        // the look for whatever Ticks holds at that moment.
        float time = GameConfig.instance.Board.AdjacentBuilderBuildupDuration + GameConfig.instance.Board.AdjacentBuilderRevertDelay;
        LeanTween.delayedCall(this.gameObject, time, (System.Action)(() =>
        {
            this.onTicksChanged(0f);
        }));

    }

    void CreateAdjacentTileEffects()
    {
        if(MyAdjacentBuilder != null && MyAdjacentBuilder.MyTileModel != null)
        {
            // A neighbour that has no TileView on the board is skipped, so it gets no particle.
            TileModel[] adjacentTiles = MyAdjacentBuilder.MyTileModel.GetAdjacentTiles();

            foreach (TileModel tileModel in adjacentTiles)
            {
                // Get the tile position
                TileView tile = BoardUtil.BoardView.GetTile(tileModel.X,tileModel.Y);

                if (tile != null)
                {
                    Vector3 tilePosition = tile.transform.position;
                    // Do the particles
                    EffectController flakeEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.AdjacentBuilderBlizzardEffect, tilePosition);
                    if(flakeEffect != null)
                    {
                        //Move each particle effect up above the tile
                        Vector3 newPostion = flakeEffect.transform.position;
                        // Only z changes, so the particle keeps the tile's x and y.
                        newPostion.z = BoardUtil.GetSpriteLayerOffset("GamePieceOver");
                        flakeEffect.transform.position = newPostion;
                    }
                    
                }

            }
        }
    }

    /// <summary>
    /// Runs all-or-nothing: if any of the four effects is unassigned, none is hidden.
    /// TransitionEffect is never touched here.
    /// </summary>
    void ResetStateEffects()
    {
        if(MediumEffect != null && DarkEffect != null && DefaultEffect != null && ActivateEffect != null)
        {
            DefaultEffect.gameObject.SetActive(false);
            MediumEffect.gameObject.SetActive(false);
            DarkEffect.gameObject.SetActive(false);
            ActivateEffect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// DefaultEffect is required by the guard but is not sorted itself. TransitionEffect is
    /// optional.
    /// </summary>
    void SetEffectsZValue()
    {
        if (MediumEffect != null && DarkEffect != null && DefaultEffect != null && ActivateEffect != null)
        {
            SortEffectZDepth(MediumEffect.gameObject);
            SortEffectZDepth(DarkEffect.gameObject);
            SortEffectZDepth(ActivateEffect.gameObject);
            if (TransitionEffect != null)
            {
                SortEffectZDepth(TransitionEffect.gameObject);
            }
        }
    }

    public override void SetAlpha(float alpha)
    {
        base.SetAlpha(alpha);

        // White keeps the sprite colours and changes only their alpha. Unlike the other methods,
        // this one does not check the cloud layers for null.
        Color color = new Color(1f, 1f, 1f, alpha);
        CloudLayerMid.color = color;
        CloudLayerFront.color = color;
        CloudLayerBack.color = color;
    }

    public void OnDestry()
    {
        if(MyAdjacentBuilder != null)
        {
            // Uses the same delegates that were registered in InitFromBlockModel.
            MyAdjacentBuilder.UnregisterForTicksChangedEvent(onTicksChanged);
            MyAdjacentBuilder.UnregisterForBuildAdjacentIceEvent(OnBuildAdjacentIce);
        }
    }
}
