using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pie block. Its model's Breaks at init is the slice count. Each later break fills one slice with
/// a colour, and Explode cycles the colours and then bursts the pie.
/// </summary>
public class ColoredPieView : LayeredBlockView
{
    [System.Serializable]
    public struct VariationSprites
    {
        public Sprite[] BaseSprites;
        public Sprite[] ShadingSprites;
        public Sprite[] HighlightSprites;
    }

    public ColoredPieModel MyColoredPieModel;
    /// <summary>
    /// Must hold exactly SLICES_MAX (6) entries. Otherwise hiding and sprite assignment are skipped
    /// with a warning.
    /// </summary>
    public ColoredPieSliceView[] Slices;
    // One base sprite per slice count variation: 3, 4, 5 and 6 slices
    public Sprite[] BaseSprites;
    /// <summary>
    /// Indexed the same way as BaseSprites. Each variation needs one base, shading and highlight
    /// sprite per slice of that variation.
    /// </summary>
    public VariationSprites[] SliceSpriteArray;
    public Transform EffectLocatorRoot;
    private const int SLICES_MAX = 6;
    private const int VARIATION_COUNT = 4;
    private List<Transform> _effectLocators;
    private int _slices;

    public override BlockModel Model
    {
        get
        {
            return MyColoredPieModel;
        }
        set
        {
            MyColoredPieModel = value as ColoredPieModel;
        }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get
        {
            return MyColoredPieModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyColoredPieModel = bm as ColoredPieModel;
        // The typed model is set before base init, because base init calls the overridden
        // SetSpriteForBreaks, which reads it.
        base.InitFromBlockModel(bm);
        // Read once at init, before any break. Later breaks lower Breaks, but _slices stays fixed
        // as the slice count.
        _slices = MyColoredPieModel.Breaks;
        HideAllSlices();
        SetSpriteForBreaks();
        SetBaseSprite();
        SetSliceSprites();
        // Locators depend on _slices, so they must be built after it is set.
        SetEffectLocators();
    }

    /// <summary>
    /// Hides all slice objects of the block.  Only hides slice objects, does not assign
    /// null slice sprites or colors.
    /// </summary>
    private void HideAllSlices()
    {
        if (Slices != null && Slices.Length == SLICES_MAX)
        {
            foreach (ColoredPieSliceView slice in Slices)
            {
                if (slice != null)
                {
                    slice.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            Log.Warning(this, "Invalid number of color pie slices on " + gameObject.name);
        }
    }

    /// <summary>
    /// Basesprites array should have a total of 4 different sprite slice variations.
    /// based off the number of breaks or number of slices.  Example: 6 slices, 5 slices,
    /// 4 slices and 3 slices.
    /// </summary>
    private void SetBaseSprite()
    {
        // Slice counts 3, 4, 5 and 6 map to variation indexes 0 to 3
        int variationIndex = _slices - 3;
        if (BaseSprites.Length == VARIATION_COUNT && variationIndex < BaseSprites.Length && variationIndex >= 0)
        {
            if (_childSprite != null)
            {
                _childSprite.sprite = BaseSprites[variationIndex];
            }
        }
        else
        {
            Log.Warning(this, "Invalid number of color pie base sprites on " + gameObject.name);
        }
    }

    /// <summary>
    /// SliceSpriteArray should have a total of 4 different sprite slice arrays.
    /// based off the number of breaks or number of slices.  Example: 6 slices, 5 slices,
    /// 4 slices and 3 slices.  Each element in array holds the sprite arrays for a slice
    /// variation, with one sprite per slice of that variation.
    /// </summary>
    private void SetSliceSprites()
    {
        // Slice counts 3, 4, 5 and 6 map to variation indexes 0 to 3
        int variationIndex = _slices - 3;
        if (SliceSpriteArray.Length == VARIATION_COUNT && variationIndex < SliceSpriteArray.Length && variationIndex >= 0)
        {
            VariationSprites spriteVariations = SliceSpriteArray[variationIndex];
            if (spriteVariations.BaseSprites != null &&
                spriteVariations.ShadingSprites != null &&
                spriteVariations.HighlightSprites != null &&
                spriteVariations.BaseSprites.Length == _slices &&
                spriteVariations.ShadingSprites.Length == _slices &&
                spriteVariations.HighlightSprites.Length == _slices)
            {
                AssignSliceSprites(spriteVariations.BaseSprites, spriteVariations.ShadingSprites, spriteVariations.HighlightSprites);
            }
            else
            {
                Log.Warning(this, "Invalid number of color pie slice sprites for variation " + _slices + " on " + gameObject.name);
            }
        }
        else
        {
            Log.Warning(this, "Invalid number of color pie slice sprite varitions on " + gameObject.name);
        }
    }

    /// <summary>
    /// Assigns the base, shading and highlight sprites to each slice.  Any slices not being
    /// used for the current variation or slice count for the block are assigned a null
    /// sprite.
    /// </summary>
    /// <param name="baseSprites">The base sprites assigned to the slices.</param>
    /// <param name="shadingSprites">The shading sprites assigned to the slices.</param>
    /// <param name="highlightSprites">The highlight sprites assigned to the slices.</param>
    private void AssignSliceSprites(Sprite[] baseSprites, Sprite[] shadingSprites, Sprite[] highlightSprites)
    {
        if (Slices != null && Slices.Length == SLICES_MAX)
        {
            for (int i = 0; i < SLICES_MAX; ++i)
            {
                if (Slices[i] != null)
                {
                    if (i < _slices)
                    {
                        Slices[i].SetBaseSprite(baseSprites[i]);
                        Slices[i].SetShadingSprite(shadingSprites[i]);
                        Slices[i].SetHighlightSprite(highlightSprites[i]);
                    }
                    else
                    {
                        Slices[i].SetBaseSprite(null);
                        Slices[i].SetShadingSprite(null);
                        Slices[i].SetHighlightSprite(null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds out the transform locators that are used for the projectile effect
    /// list used in the break animation.  They are all evenly positioned out from
    /// each other in a circle based on the number of slices for the block.  One
    /// effect will be used for each slice based on the list and transform locator
    /// in question.
    /// </summary>
    private void SetEffectLocators()
    {
        if (EffectLocatorRoot != null)
        {
            float angle = 360f;
            // With zero slices no locators are built, so the 360 fallback only avoids a division
            // by zero.
            if (_slices != 0)
            {
                angle = 360.0f / _slices;
            }

            _effectLocators = new List<Transform>();
            for (int i = 0; i < _slices; ++i)
            {
                GameObject newLocator = new GameObject();
                newLocator.name = "locator" + i;
                newLocator.transform.SetParent(EffectLocatorRoot);
                // Each locator starts 0.25 units above the root and is swung clockwise by angle *
                // i. With 5 slices, they sit at 0, 72, 144, 216 and 288 degrees.
                newLocator.transform.localPosition = new Vector3(0f, 0.25f, 0f);
                newLocator.transform.RotateAround(EffectLocatorRoot.position, Vector3.back, angle * i);
                _effectLocators.Add(newLocator.transform);
            }
        }
        else
        {
            Log.Warning(this, "No effect locator root defined in" + gameObject.name);
        }
    }

    /// <summary>
    /// Override for setting the sprites on the block.  For pies we may have
    /// to assign sprites to different child slices.
    /// </summary>
    public override void SetSpriteForBreaks()
    {
        if (MyColoredPieModel != null && MyColoredPieModel.FilledColors != null)
        {
            List<BlockColors> filledColors = MyColoredPieModel.FilledColors;
            for (int i = 0; i < filledColors.Count; ++i)
            {
                // Tint the slice, model filled colors has the list of colors that
                // have already been assigned to slices that may need to be assigned
                // at this point especially when block originally spawns with colors.
                FillColor(filledColors[i], i);
            }
        }
    }

    /// <summary>
    /// Creates a projectile break effect for a slice from its last break
    /// source and its color using light trail effect to travel from last
    /// break source to slice.  Then another effect is used to light up the
    /// slice with some color.
    /// </summary>
    public void CreateBreakEffect()
    {
        if (MyColoredPieModel != null)
        {
            // The slice filled by this break. With 6 slices and Breaks now 4, the index is 6 - 4 -
            // 1 = 1, the second slice.
            int sliceLocatorIndex = _slices - MyColoredPieModel.Breaks - 1;
            Vector2Int breakSource = MyColoredPieModel.GetLasBreakSource();
            TileView breakSourceView = BoardUtil.BoardView.GetTile(breakSource.x, breakSource.y, false);
            Vector3 startPos = Vector3.zero;
            Vector3 endPos = Vector3.zero;
            Quaternion endRot = Quaternion.identity;
            if (breakSourceView != null)
            {
                startPos = breakSourceView.gameObject.transform.position;
            }
            Color newColor = Color.white;
            if (_effectLocators != null && sliceLocatorIndex >= 0 && sliceLocatorIndex < _effectLocators.Count)
            {
                Transform sliceLocatorTransform = _effectLocators[sliceLocatorIndex];
                if (sliceLocatorTransform != null)
                {
                    endPos = sliceLocatorTransform.position;
                    endRot = sliceLocatorTransform.rotation;
                }

                // The projectile is tinted only when the model's newest filled colour belongs to
                // this slice. Otherwise it stays white.
                if (MyColoredPieModel.FilledColors != null &&
                    MyColoredPieModel.FilledColors.Count - 1 == sliceLocatorIndex) // FilledColors array entries match up with the LocatorIndexes
                {
                    // Grab the last entry in the FilledColors array as the tinting colors for the projectile.
                    BlockColors colorType = MyColoredPieModel.FilledColors[MyColoredPieModel.FilledColors.Count - 1];

                    newColor = Slices[sliceLocatorIndex].GetAdditiveTintColor(colorType);
                }
            }

            // Send off projectile effect
            EffectController effectController = ParticleManager.instance.CreateEffect(ParticleManager.instance.ColorPieSliceLightTrailEffect, startPos);
            if (effectController != null)
            {
                // The trail starts at the break source tile and is parented to it when the tile
                // exists, then pulled toward the slice locator.
                if (breakSourceView != null)
                {
                    effectController.transform.SetParent(breakSourceView.gameObject.transform);
                }
                ParticleSystem[] particleSystems = effectController.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particleSys in particleSystems)
                {
                    var main = particleSys.main;
                    main.startColor = newColor;
                }

                ParticleGravitateToPoint3D particleGravitate = effectController.GetComponent<ParticleGravitateToPoint3D>();
                if (particleGravitate != null)
                {
                    particleGravitate.setDestination(endPos);
                }
                effectController.PlayEffect();
            }

            // Send off slice lighting effect after a short delay
            LeanTween.delayedCall(this.gameObject, 0.25f, () =>
            {
                EffectController lightup = ParticleManager.instance.CreateEffect(ParticleManager.instance.ColorPieSliceLightUpEffect, endPos, endRot);
                if (lightup != null)
                {
                    ParticleSystem[] particleSystems = lightup.GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem particleSys in particleSystems)
                    {
                        var main = particleSys.main;
                        main.startColor = newColor;
                    }
                }
                lightup.PlayEffect();
            });
        }
    }

    public override void RegisterForEvents()
    {
        if (MyColoredPieModel != null)
        {
            MyColoredPieModel.BreakEvent.Register(Break);
            MyColoredPieModel.RegisterForExplodeEvent(Explode);
        }
    }

    public override void UnregisterForEvents()
    {
        if (MyColoredPieModel != null)
        {
            MyColoredPieModel.BreakEvent.UnRegister(Break);
            MyColoredPieModel.UnregisterForExplodeEvent(Explode);
        }
    }

    public override void Break(float delay)
    {
        // Breaks of zero means this break fills the last slice. The tile slot is cleared at once,
        // while the effects wait for the delay.
        if (LayeredBlock.Breaks == 0 && MyTileView != null)
        {
            // Set Tile block to null to prevent collector from targeting this block
            MyTileView.Blocks[LayeredBlock.TileLayer] = null;
        }

        LeanTween.delayedCall(this.gameObject, delay, () =>
        {
            CreateBreakEffect();

            // Only assign sprites after slice effect is finished.
            LeanTween.delayedCall(this.gameObject, 0.4f, SetSpriteForBreaks);
        });
    }

    /// <summary>
    /// Creates the particles that move out from each slices evenly spaced effect
    /// locator point, tinted with the slice's current color.
    /// </summary>
    public void CreateColorPieSliceExplosionEffect()
    {
        // Needs exactly one locator per slice. Otherwise no slice bursts play.
        if (_effectLocators != null && Slices != null && _effectLocators.Count == _slices)
        {
            for (int i = 0; i < _slices; ++i)
            {
                ColoredPieSliceView slice = Slices[i];
                Transform locatorTransform = _effectLocators[i];
                // Lifts the burst to the booster sprite layer, plus the configured extra Z offset.
                Vector3 spriteLayerOffset = new Vector3(0f, 0f, BoardUtil.GetSpriteLayerOffset("Booster") + GameConfig.instance.Board.ColorPieSliceExplosionOffsetZ);
                ColorPieSliceEffectController effectController = ParticleManager.instance.CreateEffect(ParticleManager.instance.ColorPieExplodeEffect, locatorTransform.position + spriteLayerOffset, locatorTransform.rotation) as ColorPieSliceEffectController;
                if (effectController != null && slice != null)
                {
                    Color tintColor = slice.GetCurrentBlockTintColor();
                    effectController.TintColor(tintColor);
                    // Only pies with more than 3 slices rescale the burst: 4 slices gives 1, 5
                    // gives 0.5, 6 gives about 0.33. A 3-slice pie keeps the default size and
                    // never divides by zero.
                    if (_slices - 3 > 0)
                    {
                        // Scale the slice effect based on the current number of slices, at least 3.
                        effectController.SetStartSize(1.0f / (_slices - 3), 1.0f, 1.0f);
                    }
                    effectController.PlayEffect();
                }
            }
        }
    }

    /// <summary>
    /// Creates the base explosion effect.
    /// </summary>
    public void CreateColorPieBaseExpolosionEffect()
    {
        ParticleManager.instance.CreateEffect(ParticleManager.instance.BlockBreakColoredPieEffect, this.transform.position);
    }

    /// <summary>
    /// Fills a particular slice of the pie with a color and enables the slice if its not already 
    /// enabled from a previous call/setup.
    /// </summary>
    /// <param name="color">The color type to assign to the slice.</param>
    /// <param name="sliceNumber">The index of the slice to fill.</param>
    public void FillColor(BlockColors color, int sliceNumber)
    {
        // The colour must index both the base and the shading tables, and the slice number must be
        // below the slice count.
        if ((int)color < GameConfig.instance.Board.ColorPieBaseColors.Length &&
            (int)color < GameConfig.instance.Board.ColorPieShadingColors.Length)
        {
            // Enable specific slice and tint it with the base and shading colors for the color type.
            if (sliceNumber >= 0 && sliceNumber < _slices)
            {
                if (Slices != null && sliceNumber < Slices.Length && Slices[sliceNumber] != null)
                {
                    Slices[sliceNumber].gameObject.SetActive(true);
                    Slices[sliceNumber].SetSpriteColors(color);
                }
            }
            else
            {
                Log.Warning(this, "Invalid color pie slice number " + sliceNumber + " on " + gameObject.name);
            }
        }
        else
        {
            Log.Warning(this, "Invalid number of color pie base or shading colors in GameConfig.");
        }
    }

    /// <summary>
    /// Plays the build up animation for the pie.  The pie wobbles, slices light up and colors
    /// cycle through each other quickly, then the pie is destroyed.
    /// </summary>
    public void Explode()
    {
        // Prevent collector powerup from targeting during move up.
        if (MyTileView != null)
        {
            MyTileView.Blocks[LayeredBlock.TileLayer] = null;
        }
        // The build-up effect is parented to the pie, so it follows the wobble.
        EffectController pieBuildUpEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.ColorPieBuildUpEffect, gameObject.transform.position);
        pieBuildUpEffect.transform.SetParent(gameObject.transform);
        if (_effectLocators != null)
        {
            // Effect locator points play each a light up effect specific to its position
            foreach (Transform effectPoint in _effectLocators)
            {
                if (effectPoint != null)
                {
                    ParticleManager.instance.CreateEffect(ParticleManager.instance.colorPieSliceBuildUpEffect, effectPoint.position);
                }
            }
        }

        // Rotate whole pie animation
        LeanTween.rotateZ(gameObject, -8.0f, 0.05f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
        {
            // After the first tilt to -8 degrees, the pie swings between -8 and 8 degrees without
            // end until its tweens are cancelled.
            LeanTween.rotateZ(gameObject, 8.0f, 0.05f).setRepeat(-1).setLoopPingPong().setEase(LeanTweenType.easeOutQuad);
        });

        // For every slice, force colors through ColorPieBuildupColorCycles cycles over ColorPieBuildupDuration time.
        if (Slices != null && Slices.Length == SLICES_MAX)
        {
            // All six slices cycle colour, including the ones unused by this variation.
            for (int i = 0; i < SLICES_MAX; ++i)
            {
                ColoredPieSliceView slice = Slices[i];
                if (slice != null)
                {
                    slice.PlayColorChangeAnimation(GameConfig.instance.Board.ColorPieBuildupColorCycles, GameConfig.instance.Board.ColorPieBuildupDuration);
                }
            }
        }

        // After ColorPieBuildupDuration time destroy pie and play explosion effects.
        LeanTween.delayedCall(this.gameObject, GameConfig.instance.Board.ColorPieBuildupDuration, DestroyBlock);
    }

    public override void DestroyBlock()
    {
        // Unregistering first stops further break or explode events from reaching this view while
        // it despawns.
        UnregisterForEvents();
        // The bursts are created before despawning, while the locators and slice colours still
        // exist.
        CreateColorPieBaseExpolosionEffect();
        CreateColorPieSliceExplosionEffect();
        DespawnBlock();
    }
}
