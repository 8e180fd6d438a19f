/*
 * Mirrors a BoardModel on screen and turns its events into animation. InitFromBoardModel
 * subscribes to the model's events and sizes the Tiles grid. SetupTiles then builds one TileView
 * per model tile and draws borders, and PopulateBoard fills those tiles with blocks, gathers large
 * obstacles and draws the companion and rival paths. Setting IsPopulated at the end of
 * PopulateBoard advances the startup sequence. From then on, model events drive LeanTween tweens
 * and ParticleManager effects for swaps, falls, breaks, boosters, rainbows, loot and trophies,
 * while hint state sits in fields between OnHintSwap and StopHintAnimation. OnDestroy cancels this
 * object's tweens, destroys the trophy and rainbow effects and unsubscribes.
 */
using UnityEngine;
using Match3;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// A MonoBehaviour, so most delayed calls below are keyed on its gameObject; the single
/// LeanTween.cancel(gameObject) in OnDestroy then drops every pending callback that was keyed that
/// way.
/// </summary>
public class BoardView : MonoBehaviour
{
	/// <summary>
	/// Set by InitFromBoardModel and read by nearly every handler, so it must be assigned before
	/// RegisterForEvents runs and before any model event can arrive.
	/// </summary>
	public BoardModel MyBoardModel;

	/// <summary>
	/// Indexed [x, y] and sized TileWidth by TileHeight in InitFromBoardModel; SetupTiles fills
	/// every cell, and GetTile returns null for an index outside the range it checks instead of
	/// throwing.
	/// </summary>
	public TileView[,] Tiles; // 2d Array

    /// <summary>
    /// The hint tiles and blocks are set by OnHintSwap and read by DoHintAnimation and
    /// StopHintAnimation; nothing resets them to null, so they keep pointing at the last hint's
    /// views.
    /// </summary>
    private TileView HintTile1;
    private TileView HintTile2;
    private BlockView HintBlock1;
    private BlockView HintBlock2;

    private List<GameObject> CompanionTiles;

    /// <summary>
    /// Created in InitFromBoardModel; OnHintSwap clears and refills it, StopHintHighlightAnimation
    /// clears it, and BrightnessTween and DoHintHighlight iterate it.
    /// </summary>
    private List<TileView> HintHighlightTiles;
    /// <summary>
    /// Edge and tile glow effects that DoHintHighlight appends; StopHintHighlightAnimation destroys
    /// each non-null entry.
    /// </summary>
    private List<EffectController> HintHighlightEffects;

    public const float HINT_SCALE_AMOUNT = 1.1f;

    /// <summary>
    /// True when the current hint has POWERUP_COMBINE priority; DoHintAnimation then makes the
    /// second block strain toward the first as well, not only the first toward the second.
    /// </summary>
    private bool _isPowerupCombineHint = false;

	/// <summary>
	/// Copied from the model in InitFromBoardModel; PopulateBoard, UpdateTileMaterials and
	/// OnCleanUpBoard loop over 0.._width-1 and 0.._height-1 with these.
	/// </summary>
	private int _width;
	private int _height;
    /// <summary>
    /// Debug layer-visibility step read by UpdateVisibleLayers; ToggleVisibleLayers clamps it to
    /// 0..9, but SetVisibleLayerIndex stores any value unchanged.
    /// </summary>
    private int _visibleLayerIndex;
    /// <summary>
    /// Backing field for IsPopulated; only the private setter writes it, which keeps the
    /// false-to-true edge detection in one place.
    /// </summary>
    private bool _isPopulated;

    /// <summary>
    /// Created lazily by AddLargeObstacles and appended to on each call to that method.
    /// </summary>
    private List<LargeObstacleView> LargeObstacles;
    /// <summary>
    /// Trophy instances are created by DrawCompanionPath at the finish tile of a non-infinite path;
    /// _trophyObject drives HighlightTrophy and TrophyCelebration, and onTrophyMove lifts either
    /// one.
    /// </summary>
    private GameObject _trophyObject;
    private GameObject _rivalTrophy;
    /// <summary>
    /// Created by onTrophyMove and parented to the lifted trophy; TrophyCelebration destroys it
    /// before the trophy flies to the goal panel, and a second onTrophyMove overwrites the
    /// reference.
    /// </summary>
    private EffectController _trophyLiftEffect;

    /// <summary>
    /// Every tendril and impact effect from CreateRainbowTendrils is recorded here so that
    /// OnDestroy can destroy any that are still alive; the lists are never emptied otherwise.
    /// </summary>
    private List<EffectController> _rainbowTendrils = new List<EffectController>();
    private List<EffectController> _rainibowImpactEffects = new List<EffectController>();

    /// <summary>
    /// Rebuilt from scratch by each HideActiveClouds call; HasActiveClouds scans it, and
    /// HighlightClouds removes the entries it has just revealed.
    /// </summary>
    private List<GameObject> _cloudObstacles;

    /// <summary>
    /// Backing value for the BrightnessTween property, whose setter pushes the value into tile
    /// materials.
    /// </summary>
    private float _brightnessTween;

    /// <summary>
    /// Depth in front of the camera that TrophyCelebration uses both for the centre pose and for
    /// the final goal-panel destination.
    /// </summary>
    public const float TROPHY_DEST_Z_OFFSET = 47.5f;

    /// <summary>
    /// The setter calls OnBoardPopulated only on a false-to-true change, so assigning true twice
    /// advances the startup state once; setting false and then true again would advance it a second
    /// time.
    /// </summary>
    public bool IsPopulated
    {
        get
        {
            return _isPopulated;
        }

        private set
        {
            // Read before the store so the transition can be detected after the assignment.
            bool wasPopulated = _isPopulated;

            _isPopulated = value;

            if (!wasPopulated && _isPopulated)
            {
                OnBoardPopulated();
            }
        }
    }

    public delegate void HintAnimDoneHandler();

    /// <summary>
    /// Callback the fly helpers run after a flying object reaches its destination, after any
    /// despawn they perform.
    /// </summary>
    public delegate void _flyingBlockCB();

    /// <summary>
    /// Starts with an empty delegate, so the event holds a non-null invocation list even when no
    /// handler is registered.
    /// </summary>
    private event HintAnimDoneHandler _hintAnimDoneEvent = delegate { };

    public void RegisterForHintAnimDoneEvent(HintAnimDoneHandler handler)
    {
        _hintAnimDoneEvent += handler;
    }

    public void UnregisterForHintAnimDoneEvent(HintAnimDoneHandler handler)
    {
        _hintAnimDoneEvent -= handler;
    }

    /// <summary>
    /// World offsets added to both start and end positions of flying pieces, so the pieces travel
    /// 15 units along negative z from the board plane, the plus-moves sprite 30 units, and shoe
    /// impact effects 5 units.
    /// </summary>
    private static readonly Vector3 FlyingBlockOffset = new Vector3(0f, 0f, -15f);
    private static readonly Vector3 PlusMovesOffset = new Vector3(0f, 0f, -30f);
    private static readonly Vector3 FlyingBlockImpactEffectOffset = new Vector3(0f, 0f, -5f);

    /// <summary>
    /// Must run before SetupTiles, because it allocates Tiles; SetupTiles, PopulateBoard and the
    /// handlers all index that array.
    /// </summary>
    public void InitFromBoardModel(BoardModel bm)
    {
        MyBoardModel = bm;

        // Subscribes before Tiles exists, so the model should not raise events until SetupTiles
        // has filled the grid.
        RegisterForEvents();

        gameObject.name = "Board";

        Tiles = new TileView[MyBoardModel.TileWidth, MyBoardModel.TileHeight];

        HintHighlightTiles = new List<TileView>();
        HintHighlightEffects = new List<EffectController>();

        _width = MyBoardModel.TileWidth;
        _height = MyBoardModel.TileHeight;
        // Resets the static moving-block counter so WaitForFallingBlocks does not wait on blocks
        // left over from an earlier board.
        FallingBlock.MovingBlockCount = 0;
    }

	/// <summary>
	/// Every subscription here has a matching removal in UnregisterForEvents; adding an event needs
	/// both, or OnDestroy leaves a handler pointing at a destroyed view.
	/// </summary>
	public void RegisterForEvents()
	{
		MyBoardModel.RegisterForSwapEvent(OnSwap);
		MyBoardModel.RegisterForInvalidSwapEvent(OnInvalidSwap);
		MyBoardModel.RegisterForSpawnBlockFromMatchEvent(OnSpawnBlockFromMatch);
		MyBoardModel.RegisterForBlocksFallingEvent(OnBlocksFalling);

        MyBoardModel.AsteriskBreakEvent.Register(OnAsteriskBreak);
        MyBoardModel.CrossBreakEvent.Register(OnCrossBreak);
        MyBoardModel.SpecialComboSoundEvent.Register(OnSpecialSounds);

        MyBoardModel.RegisterForBlockBreakEvent(OnBlockBreak);
        MyBoardModel.RegisterForFireRocketEvent(OnFireRocket);
        MyBoardModel.RegisterForMatchComboEvent(OnMatchCombo);
        MyBoardModel.SpecialComboFusionEvent.Register(OnSpecialComboFusion);
        MyBoardModel.PlusMovesBreakEvent.Register(OnPlusMove);

        MyBoardModel.SingleBoosterAppliedEvent.Register(OnBoosterSingleBlockApplied);
        MyBoardModel.CrossBoosterAppliedEvent.Register(OnBoosterCrossApplied);
        MyBoardModel.RainbowBoosterAppliedEvent.Register(OnBoosterRainbowApplied);
        MyBoardModel.DoubleRainbowBoosterAppliedEvent.Register(OnBoosterDoubleRainbowApplied);
        MyBoardModel.IllegalBoosterAppliedEvent.Register(OnIllegalBoosterApplied);

        MyBoardModel.RainbowActivatedEvent.Register(OnRainbowActivated);
        MyBoardModel.MiniAmuletActivateEvent.Register(OnMiniAmuletActivated);
        MyBoardModel.DoubleBombActivatedEvent.Register(OnDoubleBombBreak);
        MyBoardModel.CrossBombBreakEvent.Register(OnCrossBombBreak);
        MyBoardModel.XBombBreakEvent.Register(OnXBombBreak);
        MyBoardModel.DoubleRainbowActivatedEvent.Register(OnDoubleRainbowActivated);
        MyBoardModel.BoosterDoubleRainbowActivatedEvent.Register(OnBoosterDoubleRainbowActivated);
        MyBoardModel.ColorPieActivatedEvent.Register(OnColorPieActivated);

        MyBoardModel.RegisterForConveyorShiftEvent(OnShiftBlockTo);
        MyBoardModel.RegisterForShuffleBoardEventEvent(OnShuffle);
        MyBoardModel.RegisterForStunRivalEvent(OnStunRival);
        MyBoardModel.RegisterForDestroyLargeBlockEvent(OnDestroyLargeBlock);
        MyBoardModel.HippoBreakEvent.Register(OnHippoBreak);

        MyBoardModel.RegisterForSpawnLoots(OnSpawnLoots);
		MyBoardModel.RegisterForCarrierMoveEvent(onObstacleCarrierMove);
		MyBoardModel.RegisterForCarrierHatchEvent(onObstacleCarrierHatch);
		MyBoardModel.RegisterForContainerMoveEvent(onContainerMove);
        MyBoardModel.RegisterForAdjacentBuildEvent(onAdjacentBuild);
        MyBoardModel.RegisterForTrophyMoveEvent(onTrophyMove);
        MyBoardModel.WinStreakBoosterUsedEvent.Register(onWinStreakBoosterUsed);
        MyBoardModel.OutOfMovesBoosterUsedEvent.Register(onOutOfMovesBoosterUsed);
        MyBoardModel.VineSpreadEvent.Register(onVineSpread);

        // The hint handler is attached only when hints are enabled in GameConfig, while
        // UnregisterForEvents removes it unconditionally.
        if (GameConfig.instance.HINT_ON)
		{
			MyBoardModel.RegisterForHintSwapEvent(OnHintSwap);
		}

	}

	/// <summary>
	/// Called from OnDestroy so the model stops invoking handlers on this destroyed view.
	/// </summary>
	public void UnregisterForEvents()
	{
		MyBoardModel.UnregisterForSwapEvent(OnSwap);
		MyBoardModel.UnregisterForInvalidSwapEvent(OnInvalidSwap);
		MyBoardModel.UnregisterForSpawnBlockFromMatchEvent(OnSpawnBlockFromMatch);
		MyBoardModel.UnregisterForBlocksFallingEvent(OnBlocksFalling);

        MyBoardModel.AsteriskBreakEvent.UnRegister(OnAsteriskBreak);
        MyBoardModel.CrossBreakEvent.UnRegister(OnCrossBreak);
        MyBoardModel.SpecialComboSoundEvent.UnRegister(OnSpecialSounds);

        MyBoardModel.UnregisterForBlockBreakEvent(OnBlockBreak);
		MyBoardModel.UnregisterForHintSwapEvent(OnHintSwap);
		MyBoardModel.UnregisterForFireRocketEvent(OnFireRocket);
		MyBoardModel.UnregisterForMatchComboEvent(OnMatchCombo);
        MyBoardModel.SpecialComboFusionEvent.UnRegister(OnSpecialComboFusion);
        MyBoardModel.PlusMovesBreakEvent.UnRegister(OnPlusMove);

        MyBoardModel.SingleBoosterAppliedEvent.UnRegister(OnBoosterSingleBlockApplied);
        MyBoardModel.CrossBoosterAppliedEvent.UnRegister(OnBoosterCrossApplied);
        MyBoardModel.RainbowBoosterAppliedEvent.UnRegister(OnBoosterRainbowApplied);
        MyBoardModel.DoubleRainbowBoosterAppliedEvent.UnRegister(OnBoosterDoubleRainbowApplied);
        MyBoardModel.IllegalBoosterAppliedEvent.UnRegister(OnIllegalBoosterApplied);

        MyBoardModel.RainbowActivatedEvent.UnRegister(OnRainbowActivated);
        MyBoardModel.MiniAmuletActivateEvent.UnRegister(OnMiniAmuletActivated);
        MyBoardModel.DoubleBombActivatedEvent.UnRegister(OnDoubleBombBreak);
        MyBoardModel.CrossBombBreakEvent.UnRegister(OnCrossBombBreak);
        MyBoardModel.XBombBreakEvent.UnRegister(OnXBombBreak);
        MyBoardModel.DoubleRainbowActivatedEvent.UnRegister(OnDoubleRainbowActivated);
        MyBoardModel.BoosterDoubleRainbowActivatedEvent.UnRegister(OnBoosterDoubleRainbowActivated);
        MyBoardModel.ColorPieActivatedEvent.UnRegister(OnColorPieActivated);

        MyBoardModel.UnregisterForConveyorShiftEvent(OnShiftBlockTo);
		MyBoardModel.UnregisterForShuffleBoardEventEvent(OnShuffle);
		MyBoardModel.UnregisterForStunRivalEvent(OnStunRival);
        MyBoardModel.UnregisterForDestroyLargeBlockEvent(OnDestroyLargeBlock);
        MyBoardModel.HippoBreakEvent.UnRegister(OnHippoBreak);

        MyBoardModel.UnregisterForSpawnLoots(OnSpawnLoots);
		MyBoardModel.UnregisterForCarrierMoveEvent(onObstacleCarrierMove);
		MyBoardModel.UnregisterForCarrierHatchEvent(onObstacleCarrierHatch);
		MyBoardModel.UnregisterForContainerMoveEvent(onContainerMove);
        MyBoardModel.UnregisterForAdjacentBuildEvent(onAdjacentBuild);
        MyBoardModel.UnregisterForTrophyMoveEvent(onTrophyMove);
        MyBoardModel.WinStreakBoosterUsedEvent.UnRegister(onWinStreakBoosterUsed);
        MyBoardModel.OutOfMovesBoosterUsedEvent.UnRegister(onOutOfMovesBoosterUsed);
        MyBoardModel.VineSpreadEvent.UnRegister(onVineSpread);

    }

	/// <summary>
	/// Builds a TileView for every cell of the model grid, active or not, parents each to this
	/// board and initialises it from its model tile; borders are drawn only after the whole grid
	/// exists because each border depends on all eight neighbours.
	/// </summary>
	public void SetupTiles()
	{
		for (int y = 0; y < MyBoardModel.TileHeight; ++y)
		{
			for (int x = 0; x < MyBoardModel.TileWidth; ++x)
			{
				TileModel MyTileModel = MyBoardModel.Tiles[x, y];

				GameObject aTile = new GameObject();
                TileView tv = aTile.AddComponent<TileView>();

                aTile.transform.parent = transform;

                tv.InitFromTileModel(MyTileModel);
                Tiles[x, y] = tv;
			}
		}
        DrawBorders();
    }

    /// <summary>
    /// Gives borders only to tiles that are not empty spaces; inactive tiles get none, and no
    /// neighbour check is made for them.
    /// </summary>
    private void DrawBorders()
    {
        for(int y = 0; y < MyBoardModel.TileHeight; y++)
        {
            for(int x = 0; x < MyBoardModel.TileWidth; x++)
            {
                TileView tile = Tiles[x, y];
                if (!EmptySpace(tile))
                {
                    CheckBorders(tile, x, y);
                }
            }
        }
    }

    /// <summary>
    /// A missing tile and a tile whose model is inactive both count as empty, and GetTile returns
    /// null past the board edge, so edges read as empty too.
    /// </summary>
    private bool EmptySpace(TileView tile)
    {
        bool isEmpty = false;

        if(tile == null || !tile.MyTileModel.Active)
        {
            isEmpty = true;
        }
        
        return isEmpty;
    }

    /// <summary>
    /// Builds a sprite name for each of the four sides that faces an empty neighbour, as the side
    /// name followed by one suffix for each end of that side. For the top-left tile of a full
    /// rectangle, the top side gets "top", then "_left_corner" because the left and top-left are
    /// both empty, then "_top" because the right tile is present, giving "top_left_corner_top".
    /// Sides facing a filled neighbour keep an empty name.
    /// </summary>
    private void CheckBorders(TileView tile, int x, int y)
    {
        string topSprite = string.Empty;
        string rightSprite = string.Empty;
        string bottomSprite = string.Empty;
        string leftSprite = string.Empty;

        int topSortOrder = 0;
        int rightSortOrder = 0;
        int bottomSortOrder = 0;
        int leftSortOrder = 0;

        // Neighbours are fetched with isValid true, so bounds come from the whole grid and not
        // from the active window; a neighbour outside the active window still counts if its model
        // is active.
        TileView topTile = GetTile(x, y + 1, true);
        TileView topRightTile = GetTile(x + 1, y + 1, true);
        TileView rightTile = GetTile(x + 1, y, true);
        TileView bottomRightTile = GetTile(x + 1, y - 1, true);
        TileView bottomTile = GetTile(x, y - 1, true);
        TileView bottomLeftTile = GetTile(x - 1, y - 1, true);
        TileView leftTile = GetTile(x - 1, y, true);
        TileView topLeftTile = GetTile(x - 1, y + 1, true);

        if (EmptySpace(topTile))
        {
            topSprite += "top";

            // The diagonal check comes first, so a filled diagonal gives a bevel even when the
            // side neighbour is empty; a corner needs both the diagonal and the side empty, and
            // otherwise the end continues as a straight edge.
            if (!EmptySpace(topLeftTile))
            {
                topSprite += "_left_bevel";
            }
            else if(EmptySpace(leftTile))
            {
                topSprite += "_left_corner";
            }
            else
            {
                topSprite += "_top";
            }

            if (!EmptySpace(topRightTile))
            {
                topSprite += "_right_bevel";
            }
            else if (EmptySpace(rightTile))
            {
                topSprite += "_right_corner";
            }
            else
            {
                topSprite += "_top";
            }
        }

        // The right, bottom and left sides follow the same three-way rule; their straight suffix
        // repeats the side's own name, such as "_right" for the right side.
        if (EmptySpace(rightTile))
        {
            rightSprite += "right";

            if (!EmptySpace(topRightTile))
            {
                rightSprite += "_top_bevel";
            }
            else if (EmptySpace(topTile))
            {
                rightSprite += "_top_corner";
            }
            else
            {
                rightSprite += "_right";
            }

            if (!EmptySpace(bottomRightTile))
            {
                rightSprite += "_bottom_bevel";
            }
            else if (EmptySpace(bottomTile))
            {
                rightSprite += "_bottom_corner";
            }
            else
            {
                rightSprite += "_right";
            }
        }

        if (EmptySpace(bottomTile))
        {
            bottomSprite += "bottom";

            if (!EmptySpace(bottomLeftTile))
            {
                bottomSprite += "_left_bevel";
            }
            else if (EmptySpace(leftTile))
            {
                bottomSprite += "_left_corner";
            }
            else
            {
                bottomSprite += "_bottom";
            }

            if (!EmptySpace(bottomRightTile))
            {
                bottomSprite += "_right_bevel";
            }
            else if (EmptySpace(rightTile))
            {
                bottomSprite += "_right_corner";
            }
            else
            {
                bottomSprite += "_bottom";
            }
        }

        if (EmptySpace(leftTile))
        {
            leftSprite += "left";

            if (!EmptySpace(topLeftTile))
            {
                leftSprite += "_top_bevel";
            }
            else if (EmptySpace(topTile))
            {
                leftSprite += "_top_corner";
            }
            else
            {
                leftSprite += "_left";
            }

            if (!EmptySpace(bottomLeftTile))
            {
                leftSprite += "_bottom_bevel";
            }
            else if (EmptySpace(bottomTile))
            {
                leftSprite += "_bottom_corner";
            }
            else
            {
                leftSprite += "_left";
            }
        }

        // All four sort orders are still 0 when passed; only the sprite names vary from tile to
        // tile.
        tile.SetBorders(
            topSprite, rightSprite, bottomSprite, leftSprite, 
            topSortOrder, rightSortOrder, bottomSortOrder, leftSortOrder);
    }

    /// <summary>
    /// Two lookup modes: with isValid true, any cell of the grid is returned; by default, only
    /// cells inside the model's active window are returned. With ActiveMinX = 2, GetTile(0, 0)
    /// gives null while GetTile(0, 0, true) gives the tile, so handlers that use the default ignore
    /// events outside the visible play area.
    /// </summary>
    public TileView GetTile(int x, int y, bool isValid=false)
    {
        TileView tile = null;

        if (isValid)
        {
            if (IsValidTile(x, y))
            {
                tile = Tiles[x, y];
            }
        }
        else if(IsActiveTile(x, y))
        {
            tile = Tiles[x, y];
        }

        return tile;
    }

    /// <summary>
    /// Uses the model's width and height, which equal the array dimensions because
    /// InitFromBoardModel sizes Tiles from them.
    /// </summary>
    public bool IsValidTile(int x, int y)
    {
        return x >= 0 && x < MyBoardModel.TileWidth &&
            y >= 0 && y < MyBoardModel.TileHeight &&
            Tiles[x, y] != null;
    }

    /// <summary>
    /// The active window is half-open: the Min values are inside and the Max values are outside.
    /// The extra InTileRange check keeps the array index legal even if the window reaches past the
    /// grid.
    /// </summary>
    public bool IsActiveTile(int x, int y)
    {
        return x >= MyBoardModel.ActiveMinX && x < MyBoardModel.ActiveMaxX &&
            y >= MyBoardModel.ActiveMinY && y < MyBoardModel.ActiveMaxY &&
            InTileRange(x, y) &&
            Tiles[x, y] != null;
    }

    /// <summary>
    /// Checks against the array's real lengths rather than the model's sizes.
    /// </summary>
    public bool InTileRange(int x, int y)
	{
		bool inRange = false;
		if(x >= 0 && x < Tiles.GetLength(0) && y >= 0 && y < Tiles.GetLength(1))
		{
			inRange = true;
		}
		return inRange;
	}

    /// <summary>
    /// Both tiles must be inside the active window, or nothing animates. Each block that exists
    /// tweens to the other tile over 0.13 s and is reassigned at once, so later lookups find the
    /// swapped view before the tween ends; when one side has no block, only the other moves.
    /// </summary>
    public void OnSwap(int x1, int y1, int x2, int y2)
    {
        TileView tile1 = GetTile(x1, y1);
        TileView tile2 = GetTile(x2, y2);
        
        if (tile1 != null && tile2 != null)
        {
            BlockView block1 = tile1.GetSwappableBlock();
            BlockView block2 = tile2.GetSwappableBlock();

            if (block1 != null)
            {
                LeanTween.move(block1.gameObject, tile2.transform.position, 0.13f).setEase(LeanTweenType.easeOutExpo);
				tile2.SetSwappableBlock(block1);
            }
            if (block2 != null)
            {
                LeanTween.move(block2.gameObject, tile1.transform.position, 0.13f).setEase(LeanTweenType.easeOutExpo);
				tile1.SetSwappableBlock(block2);
            }

            // Any real swap ends the current hint: the model's hint state is paused and the strain
            // and highlight are removed.
            StopHintAnimation();

            SoundManager.PlaySFX("swap");

            // The swap effect starts on the first tile and slides linearly to the second over the
            // same 0.13 s as the blocks.
            EffectController swapEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.SwapEffect, tile1.transform.position);
            if (swapEffect != null)
            {
                LeanTween.move(swapEffect.gameObject, tile2.transform.position, 0.13f).setEase(LeanTweenType.linear);
            }
        }
    }

    /// <summary>
    /// The tile and its block view are captured when the event arrives, before the delay, so the
    /// shoe flight uses the view that sat on the tile at break time even if the tile changes during
    /// the delay.
    /// </summary>
    public void OnBlockBreak(TileModel tm, BlockModel bm, bool ignoreEffect = false, float delay = 0f)
    {
        TileView tv = GetTile(tm.X, tm.Y);
        BlockView bv = tv.GetSwappableBlock();

        LeanTween.delayedCall(gameObject, delay, () =>
        {
            if (tv != null && !ignoreEffect && bm.Type == BlockTypes.SHOE)
            {
                BreakShoeAndFlyToCharacter(tv, bv, bm);
            }

            // CompanionMode: Play scared when a blocker breaks
            if (MyBoardModel.CompanionPath.Count > 0 && !MyBoardModel.CompanionGoalComplete &&
                (bm._type.ToString().Contains("BREAKER")))
            {
                MyBoardModel.PlayCompanionAnimation("Scared");
            }
        });
    }

    /// <summary>
    /// After the delay it plays the break sound and clears slot 6 of Blocks on every location of
    /// the obstacle that lies in the active window; locations outside the window keep their entry.
    /// </summary>
    private void OnDestroyLargeBlock(LargeObstacleModel obstacle, float delay = 0f)
    {
        LeanTween.delayedCall(gameObject, delay, () =>
        {
            SoundManager.PlaySFX("break_stone");

            // Look for a LargeObstacleView that matches the model that we were passed in.
            if (obstacle.Locations != null)
            {
                for (int i = 0; i < obstacle.Locations.Count; i++)
                {
                    Vector2Int loc = obstacle.Locations[i];
                    TileView tileView = GetTile(loc.x, loc.y);
                    if (tileView != null && tileView.Blocks[6] != null)
                    {
                        // Just stomp it to null...  The BlockView Despawn causes issues.
                        tileView.Blocks[6] = null;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Staggers a bobbing animation across the given tiles at 0.1 s steps. Only tiles that hold a
    /// block advance the delay, so three blocks with an empty tile between them start at 0, 0.1 and
    /// 0.2 s.
    /// </summary>
    public void OnHippoBreak(List<TileModel> tileModels)
    {
        float delay = 0f;
        foreach (TileModel tileModel in tileModels)
        {
            TileView tile = GetTile(tileModel.X, tileModel.Y);
            if (tile != null)
            {
                BlockView block = tile.GetSwappableBlock();
                if (block != null)
                {
                    block.PlayBobbingAnimation(2.0f, 0.1f, delay);
                    delay += 0.1f;
                }
            }
        }
    }

    /// <summary>
    /// The shoe flies to the tile at CompanionIndex on CurrentPathForFocalPoint; the index is
    /// checked against the list bounds first, so an index at or past the path end skips the flight.
    /// The board block's sprite is passed on so the trail effect can show the same image.
    /// </summary>
    private void BreakShoeAndFlyToCharacter(TileView tv, BlockView bv, BlockModel bm)
    {
        if (tv != null && bm != null && MyBoardModel.CompanionModeActive &&
            MyBoardModel.CompanionIndex >= 0 &&
            MyBoardModel.CompanionIndex < MyBoardModel.CurrentPathForFocalPoint.Count)
        {
            Vector2Int nextPathPos = MyBoardModel.CurrentPathForFocalPoint[MyBoardModel.CompanionIndex];
            TileView nextTile = GetTile(nextPathPos.x, nextPathPos.y);
            if (nextTile != null)
            {
                Sprite boardBlockSprite = null;
                if (bv != null && bv.GetSpriteRenderer() != null)
                {
                    boardBlockSprite = bv.GetSpriteRenderer().sprite;
                }
                FlyShoeOnBoard(bm.BlockName(), boardBlockSprite, tv.transform.position, nextTile.transform.position);
            }
        }
    }

    /// <summary>
    /// Spawns a pooled object by name and hands it to the private overload. It returns the object,
    /// or null when the name is empty, no resource manager exists or the spawn fails, so a caller
    /// can initialise the object further; with destroyOnArrival left true, the object is despawned
    /// once it arrives.
    /// </summary>
    public static GameObject FlyBlockOnBoard(string blockName, Vector3 startPos, Vector3 endPos, float endScale = 1.0f, float duration = 1.0f, 
        LeanTweenType ease = LeanTweenType.easeOutQuad, _flyingBlockCB cb = null, bool destroyOnArrival = true)
    {
        GameObject flyingBlock = null;

        if (!string.IsNullOrEmpty(blockName) && GameResourceManager.instance != null)
        {
            flyingBlock = GameResourceManager.instance.SpawnGameObject(blockName);

            if (flyingBlock != null)
            {

                FlyBlockOnBoard(flyingBlock, startPos, endPos, endScale, duration, ease, cb, destroyOnArrival);

            }
        }

        return flyingBlock;
    }

    /// <summary>
    /// Shared flight routine. It lifts the object to the Foreground sorting layer for the flight
    /// and restores the saved layer on arrival, then either despawns, destroys or keeps the object
    /// and finally runs the callback.
    /// </summary>
    private static void FlyBlockOnBoard(GameObject flyingBlock, Vector3 startPos, Vector3 endPos, float endScale = 1.0f, float duration = 1.0f,
        LeanTweenType ease = LeanTweenType.easeInOutQuad, _flyingBlockCB cb = null, bool destroyOnArrival = true)
    {
        if (flyingBlock != null)
        {
            BlockView bv = flyingBlock.GetComponent<BlockView>();
            String savedSortingLayer = "GamePiece";
            if (bv != null)
            {
                savedSortingLayer = bv.GetSpriteSortingLayer();

                bv.SetSpriteSortingLayer("Foreground");
                // Animal blocks other than ROCKET do not travel: endPos becomes startPos, scale
                // goes to 0 and the duration to 0.5 s, so they shrink in place whatever target was
                // given.
                if (bv.Model != null && BlockModel.IsAnimalType(bv.Model.Type) && bv.Model.Type != BlockTypes.ROCKET)
                {
                    endScale = 0f;
                    duration = 0.5f;
                    endPos = startPos;
                }
            }
            else
            {
                SpriteRenderer spriteRenderer = flyingBlock.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.sortingLayerName = "Foreground";
                }
            }
            // Reparenting to the board root detaches the object from its former tile; the world
            // position is then set with the depth offset.
            flyingBlock.transform.SetParent(BoardUtil.BoardRoot.transform);
            flyingBlock.transform.position = startPos + FlyingBlockOffset;
            // The scale tween runs only for a non-unit end scale, so a default flight keeps its
            // current size.
            if (endScale != 1.0f)
            {
                LeanTween.scale(flyingBlock, new Vector3(endScale, endScale, endScale), duration)
                    .setEase(LeanTweenType.easeInBack);
            }
            LeanTween.move(flyingBlock, endPos + FlyingBlockOffset, duration)
                .setOnComplete(() =>
                {
                    if (bv != null)
                    {
                        bv.SetSpriteSortingLayer(savedSortingLayer);
                    }
                    // With destroyOnArrival false the object survives the flight; onContainerMove
                    // relies on this and moves the container into its new tile in the callback.
                    if (destroyOnArrival)
                    {
                        if (bv != null)
                        {
                            bv.DespawnBlock();
                        }
                        else
                        {
                            Destroy(flyingBlock);
                            flyingBlock = null;
                        }
                    }
                    if (cb != null)
                    {
                        cb();
                    }
                }
                ).setEase(ease);
        }
    }

    /// <summary>
    /// Flies a loot block on an arc. The root moves in a straight line while the child sprite rises
    /// and falls and grows then shrinks, and on arrival the trail is detached, the block despawned,
    /// the callback run, an impact shown and ShoeReceivedEvent raised.
    /// </summary>
    void FlyLootOnBoard(GameObject flyingBlock, Vector3 startPos, Vector3 endPos, float delay, _flyingBlockCB cb = null)
    {
        BlockView bv = flyingBlock.GetComponent<BlockView>();
        if (bv != null)
        {
            bv.SetSpriteSortingLayer("Foreground");

            var trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.GeneratorLootTrailEffect, bv.GetChildTransform().position);
            if (trailEffect != null)
            {
                trailEffect.transform.parent = bv.GetChildTransform();
                trailEffect.transform.localPosition = Vector3.zero;
            }

            flyingBlock.transform.SetParent(BoardUtil.BoardRoot.transform);
            flyingBlock.transform.position = startPos + FlyingBlockOffset;

            if (bv.Model != null)
            {
                Transform childTransform = bv.GetChildTransform();
                if (childTransform != null)
                {
                    var arcHeight = GameConfig.instance.Board.GeneratorLootArcHeight;
                    // Ping-pong with two repeats gives one upward leg and one return leg, each
                    // half the flight time, so the highest point of the arc falls at the middle of
                    // the straight move.
                    LeanTween.moveLocalY(childTransform.gameObject, arcHeight, GameConfig.instance.Board.GeneratorLootFlyDuration * 0.5f)
                        .setDelay(delay)
                        .setLoopPingPong()
                        .setRepeat(2)
                        .setEase(LeanTweenType.easeOutSine);

                    var maxScale = GameConfig.instance.Board.GeneratorLootMaxScale;
                    childTransform.localScale = Vector3.one * GameConfig.instance.Board.GeneratorStartScale;
                    // The scale also splits the flight in half: from GeneratorStartScale to the
                    // max over the first half, then back to 1 over the second, so the peak size
                    // and the peak height coincide.
                    LeanTween.scale(childTransform.gameObject, Vector3.one * maxScale,
                                        GameConfig.instance.Board.GeneratorLootFlyDuration * 0.5f)
                                        .setDelay(delay)
                                        .setEase(LeanTweenType.easeOutSine)
                                        .setOnComplete(() => {

                                            LeanTween.scale(childTransform.gameObject, Vector3.one,
                                            GameConfig.instance.Board.GeneratorLootFlyDuration * 0.5f)
                                            .setEase(LeanTweenType.easeInSine);
                                        });

                    LeanTween.move(flyingBlock, endPos + FlyingBlockOffset, GameConfig.instance.Board.GeneratorLootFlyDuration)
                        .setOnComplete(() =>
                        {
                            if (trailEffect != null)
                            {
                                trailEffect.StopEffect();
                                // Moving the trail under ParticleManager keeps it alive after the
                                // block despawns; it is destroyed 0.5 s later.
                                trailEffect.transform.SetParent(ParticleManager.instance.transform);
                            }

                            LeanTween.delayedCall(gameObject, 0.5f, () =>
                            {
                                if (trailEffect != null)
                                {
                                    Destroy(trailEffect.gameObject);
                                }
                            });

                            bv.SetSpriteSortingLayer("GamePiece");
                            bv.DespawnBlock();

                            if (cb != null)
                            {
                                cb();
                            }

                            ParticleManager.instance.CreateEffect(ParticleManager.instance.GeneratorLootImpactEffect, bv.GetChildTransform().position);

                            // Loot arrival raises the same ShoeReceivedEvent as a shoe flight.
                            MyBoardModel.ShoeReceivedEvent.Invoke();
                        }
                        ).setEase(LeanTweenType.linear).setDelay(delay);
                }
            }
        }
        else
        {
            Log.Warning(typeof(BoardView), "BlockView not found on " + flyingBlock.name);
        }
    }

    /// <summary>
    /// Spawns the plus-moves sprite, grows and spins it in, flies it to the moves label, then
    /// pulses the panel and cleans up. The object is put on the UI layer and the trail is forced to
    /// the Foreground sorting layer so both draw along the flight to the UI.
    /// </summary>
    private static void FlyPlusMovesOnBoard(string blockName, Vector3 startPos, GameObject movesPanel)
    {
        GameObject flyingBlock = null;

        if (!string.IsNullOrEmpty(blockName) && GameResourceManager.instance != null)
        {
            SoundManager.PlaySFX("popup_close", 0.25f);
            flyingBlock = GameResourceManager.instance.SpawnGameObject(blockName);

            if (flyingBlock != null && movesPanel != null)
            {
                // Required for camera to render effect
                flyingBlock.layer = LayerMask.NameToLayer("UI");

                SpriteRenderer sr = flyingBlock.GetComponent<SpriteRenderer>();
                if (sr != null)
                {
                    sr.sortingLayerName = "Foreground";
                }

                // Create trail effect
                var trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.GeneratorLootTrailEffect, flyingBlock.transform.position);
                if (trailEffect != null)
                {
                    trailEffect.transform.parent = flyingBlock.transform;
                    trailEffect.transform.localPosition = Vector3.zero;
                    trailEffect.ForceSorting("Foreground", true, 10);
                }

                flyingBlock.transform.SetParent(BoardUtil.BoardRoot.transform);
                flyingBlock.transform.position = startPos + PlusMovesOffset;
                // Starts at zero scale so the intro tween grows it from nothing.
                flyingBlock.transform.localScale = Vector3.zero;

                float duration = GameConfig.instance.Board.PlusMovesFlyDuration;
                float introTimeFraction = GameConfig.instance.Board.PlusMovesIntroTimeFraction;

                // Scale and rotate
                LeanTween.rotateAroundLocal(flyingBlock, Vector3.forward, GameConfig.instance.Board.PlusMovesRotationAmount, duration * introTimeFraction);
                // The intro takes duration × introTimeFraction; with a duration of 1 and a
                // fraction of 0.4 the sprite reaches max scale at 0.4 s, then settles elastically
                // to 1 over a further 0.2 s.
                LeanTween.scale(flyingBlock, Vector3.one * GameConfig.instance.Board.PlusMovesMaxScale, duration * introTimeFraction)
                        .setOnComplete(() =>
                        {
                            if (flyingBlock != null)
                            {
                                LeanTween.scale(flyingBlock, Vector3.one, duration * introTimeFraction * 0.5f).setEase(LeanTweenType.easeOutElastic);
                            }
                        });

                // The label's RectTransform position is taken as a world point; its z is then
                // zeroed so the flight stays in the same depth band as its start.
                Vector3 destPos = movesPanel.GetComponent<RectTransform>().position;
                destPos.z = 0f; // Convert from UI layer to match flying block z position

                // Fly toward moves ui
                LeanTween.move(flyingBlock, destPos + PlusMovesOffset, duration)
                        .setOnComplete(() =>
                        {
                            // Arrival work runs only while both the sprite and the trail exist; a
                            // flight whose trail failed to create shows no pulse, impact or sound.
                            if (flyingBlock != null && trailEffect != null)
                            {
                                // Scale up moves panel
                                if (movesPanel != null)
                                {
                                    // Two ping-pong repeats scale the panel up to
                                    // movesPanelMaxScale and back again.
                                    LeanTween.scale(movesPanel, GameConfig.instance.Board.movesPanelMaxScale * Vector3.one, GameConfig.instance.Board.movesPanelScaleDuration)
                                              .setRepeat(2).setLoopPingPong();
                                }

                                ParticleManager.instance.CreateEffect(ParticleManager.instance.PlusMovesImpactEffect, flyingBlock.transform.position);
                                SoundManager.PlaySFX("add_move");

                                // Orphan trail effect so it doesn't follow flying block
                                trailEffect.transform.SetParent(ParticleManager.instance.transform);

                                // Deactivate flying block (effects will remain active until complete for clean up)
                                flyingBlock.SetActive(false);

                                // The sprite is only deactivated at arrival; it and the detached
                                // trail are destroyed 1 s later, which gives the trail time to
                                // finish.
                                LeanTween.delayedCall(flyingBlock, 1f, () =>
                                {
                                    if (trailEffect != null)
                                    {
                                        Destroy(trailEffect.gameObject);
                                    }

                                    if (flyingBlock != null)
                                    {
                                        Destroy(flyingBlock);
                                        flyingBlock = null;
                                    }
                                });
                            }
                        }
                        ).setEase(LeanTweenType.easeInExpo);

            }
        }
    }

    /// <summary>
    /// Flies a rocket sprite along a wobbling line; the trail effect is chosen by mixType and falls
    /// back to the plain trail for any other type. Movement is driven by a 0-to-1 value tween
    /// rather than a move tween, so position and scale are computed each frame.
    /// </summary>
    private static void FlyRocketOnBoard(string blockName, Vector3 startPos, Vector3 endPos, BlockTypes mixType)
    {
        if (!string.IsNullOrEmpty(blockName) && GameResourceManager.instance != null)
        {
            GameObject flyingBlock = GameResourceManager.instance.SpawnGameObject(blockName);
            if (flyingBlock != null)
            {
                BlockView bv = flyingBlock.GetComponent<BlockView>();
                if (bv != null)
                {
                    bv.SetSpriteSortingLayer("Foreground");
                    EffectController trailEffect = null;
                    switch (mixType)
                    {
                        case BlockTypes.ROCKET:
                            trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.ButterflyTrailEffect, bv.GetChildTransform().position);
                            break;
                        case BlockTypes.COLUMN_BREAKER:
                            trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.ButterflyColumnEffect, bv.GetChildTransform().position);
                            break;
                        case BlockTypes.ROW_BREAKER:
                            trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.ButterflyRowEffect, bv.GetChildTransform().position);
                            break;
                        case BlockTypes.X_BREAKER:
                            trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.ButterflyXEffect, bv.GetChildTransform().position);
                            break;
                        case BlockTypes.BOMB_BREAKER:
                            trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.ButterflyBombEffect, bv.GetChildTransform().position);
                            break;
                        default:
                            trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.ButterflyTrailEffect, bv.GetChildTransform().position);
                            break;
                    }

                    if (trailEffect != null)
                    {
                        trailEffect.transform.parent = bv.GetChildTransform();
                    }

                    flyingBlock.transform.SetParent(BoardUtil.BoardRoot.transform);
                    flyingBlock.transform.position = startPos + FlyingBlockOffset;

                    if (bv.Model != null)
                    {
                        // ButterflySpeed is used directly as the tween's duration in seconds.
                        LeanTween.value(flyingBlock, 0f, 1.0f, GameConfig.instance.Board.ButterflySpeed)
                                .setOnUpdate((float val) =>
                                    {
                                        // A triangle that is 0 at both ends and 1 in the middle:
                                        // at val 0.25 it is (0.5 − 0.25) × 2 = 0.5, and at val 0.5
                                        // it is 1.
                                        float scaleAmount = ((0.5f - Mathf.Abs(val - 0.5f)) * 2f);

                                        // Update position
                                        Vector3 targetPos = (startPos + FlyingBlockOffset) + ((endPos + FlyingBlockOffset) - (startPos + FlyingBlockOffset)) * val;
                                        // The sine and cosine wobble is scaled by the triangle, so
                                        // it fades to nothing at both ends and the rocket lands
                                        // exactly on endPos; because it is driven by Time.time,
                                        // its phase depends on when the flight starts.
                                        targetPos.x += Mathf.Sin(Time.time * GameConfig.instance.Board.ButterflyCurveFrequency) * GameConfig.instance.Board.ButterflyCurveAmp * scaleAmount;
                                        targetPos.y += Mathf.Cos(Time.time * GameConfig.instance.Board.ButterflyCurveFrequency) * GameConfig.instance.Board.ButterflyCurveAmp * scaleAmount;
                                        flyingBlock.transform.position = targetPos;

                                        // Update scale
                                        float scale = (1f + (scaleAmount * (GameConfig.instance.Board.ButterflyPeakScale - 1f)));
                                        // Size peaks at ButterflyPeakScale mid-flight and is 1 at
                                        // both ends.
                                        Vector3 downScale = new Vector3(scale, scale, scale);
                                        // The x scale alone swings between 0.2 and 1.2 times the
                                        // size, giving a flapping look.
                                        downScale.x *= 0.7f + (Mathf.Sin(Time.time * GameConfig.instance.Board.ButterflyFlappingFrequency) * 0.5f);
                                        flyingBlock.transform.localScale = downScale;
                                    })
                                .setOnComplete(() =>
                                    {
                                        if (trailEffect != null)
                                        {
                                            trailEffect.StopEffect();
                                            trailEffect.transform.SetParent(ParticleManager.instance.transform);
                                            LeanTween.delayedCall(flyingBlock, 0.5f, () =>
                                            {
                                                Destroy(trailEffect.gameObject);
                                            });
                                        }

                                        SoundManager.PlaySFX("butterfly_land");
                                        ParticleManager.instance.CreateEffect(ParticleManager.instance.ButterflyImpactEffect, bv.GetChildTransform().position);
                                        bv.SetSpriteSortingLayer("GamePiece");
                                        bv.DespawnBlock();
                                    })
                                .setEase(LeanTweenType.easeOutSine);
                    }

                }
                else
                {
                    Log.Warning(typeof(BoardView), "BlockView not found on " + flyingBlock.name);
                }
            }
        }
    }

    /// <summary>
    /// A timed sequence: the sprite grows over ShoeGrowDuration, bobs up and back over grow plus
    /// spin, then moves over ShoeFlyDuration starting after grow plus spin. A spinning mesh inside
    /// the trail stands in for the sprite. Everything after the spawn depends on the effect being a
    /// GamePieceEffectController.
    /// </summary>
    private void FlyShoeOnBoard(string blockName, Sprite sprite, Vector3 startPos, Vector3 endPos)
    {
        if (!string.IsNullOrEmpty(blockName) && GameResourceManager.instance != null)
        {
            GameObject flyingBlock = GameResourceManager.instance.SpawnGameObject(blockName);
            if (flyingBlock != null)
            {
                BlockView bv = flyingBlock.GetComponent<BlockView>();
                if (bv != null)
                {
                    bv.SetSpriteSortingLayer("Foreground");
                    GamePieceEffectController trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.ShoeTrailEffect, bv.GetChildTransform().position) as GamePieceEffectController;
                    if (trailEffect != null)
                    {
                        trailEffect.transform.parent = bv.GetChildTransform();
                        trailEffect.transform.localPosition = Vector3.zero;

                        flyingBlock.transform.SetParent(BoardUtil.BoardRoot.transform);
                        flyingBlock.transform.position = startPos + FlyingBlockOffset;

                        trailEffect.SetGamePieceSprite(sprite);

                        if (bv.Model != null)
                        {
                            Transform childTransform = bv.GetChildTransform();
                            if (childTransform != null)
                            {
                                var maxScale = GameConfig.instance.Board.ShoeScaleMax;
                                var minScale = GameConfig.instance.Board.ShoeScaleMin;

                                SoundManager.PlaySFX("turtle_icon_fly");
                                // Assigning animationCurve makes the config curve shape the growth
                                // instead of an ease type.
                                LeanTween.scale(childTransform.gameObject, Vector3.one * maxScale, GameConfig.instance.Board.ShoeGrowDuration).animationCurve = GameConfig.instance.Board.ShoeScaleCurve;

                                // Each bob leg lasts half of grow plus spin, so the return ends
                                // exactly as the move starts; only then is the trail renderer
                                // turned on.
                                LeanTween.moveLocalY(childTransform.gameObject, 0.5f, (GameConfig.instance.Board.ShoeGrowDuration + GameConfig.instance.Board.ShoeSpinDuration) * 0.5f).setRepeat(2).setLoopPingPong().setEase(LeanTweenType.easeInOutQuad)
                                    .setOnComplete(() =>
                                    {
                                        if (trailEffect != null && trailEffect.TrailRenderer != null)
                                        {
                                            trailEffect.TrailRenderer.enabled = true;
                                        }
                                    });

                                // Arrival hides the mesh and sprite, shows an impact, raises
                                // ShoeReceivedEvent, and 0.5 s later destroys the trail and
                                // despawns the block.
                                LeanTween.move(flyingBlock, endPos + FlyingBlockOffset, GameConfig.instance.Board.ShoeFlyDuration)
                                    .setOnComplete(() =>
                                    {
                                        if (trailEffect != null && MyBoardModel != null)
                                        {
                                            trailEffect.StopEffect();

                                            if (trailEffect.GamePieceMesh != null)
                                            {
                                                trailEffect.GamePieceMesh.gameObject.SetActive(false);
                                            }

                                            if (bv != null)
                                            {
                                                bv.SetAlpha(0.0f);

                                                ParticleManager.instance.CreateEffect(ParticleManager.instance.ShoeImpactEffect, bv.GetChildTransform().position + FlyingBlockImpactEffectOffset);
                                            }
                                            MyBoardModel.ShoeReceivedEvent.Invoke();
                                            LeanTween.delayedCall(gameObject, 0.5f, () =>
                                            {
                                                if (trailEffect != null)
                                                {
                                                    Destroy(trailEffect.gameObject);
                                                }

                                                if (bv != null)
                                                {
                                                    bv.SetSpriteSortingLayer("GamePiece");
                                                    bv.DespawnBlock();
                                                }
                                            });
                                        }
                                    }
                                    ).setEase(LeanTweenType.easeInSine).setDelay(GameConfig.instance.Board.ShoeGrowDuration + GameConfig.instance.Board.ShoeSpinDuration);


                                // SPIN
                                Vector3 dir = Vector3.one;
                                // The spin axis (dy, −dx) lies in the board plane, perpendicular
                                // to the flight; flying right, (1, 0), gives the axis (0, −1), so
                                // the mesh tumbles forward along its path.
                                dir = new Vector3((endPos.y - startPos.y), (startPos.x - endPos.x), 0f);

                                if (trailEffect.GamePieceMesh != null)
                                {
                                    SpriteRenderer spriteRenderer = bv.GetSpriteRenderer();
                                    if (spriteRenderer != null)
                                    {
                                        // Make flying block invisible but not inactive, effects are using it
                                        spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
                                    }
                                    // 720 degrees means two full turns, spread over fly plus spin
                                    // time and starting once growth ends.
                                    LeanTween.rotateAroundLocal(trailEffect.GamePieceMesh.gameObject, dir, 720, GameConfig.instance.Board.ShoeFlyDuration + GameConfig.instance.Board.ShoeSpinDuration)
                                        .setEase(LeanTweenType.easeInSine)
                                        .setDelay(GameConfig.instance.Board.ShoeGrowDuration);
                                }

                                // SHRINK BACK TO NORMAL
                                LeanTween.scale(childTransform.gameObject, Vector3.one * minScale, GameConfig.instance.Board.ShoeFlyDuration)
                                    .setDelay(GameConfig.instance.Board.ShoeGrowDuration + 0.2f);

                            }
                        }
                    }
                }
                else
                {
                    Log.Warning(typeof(BoardView), "BlockView not found on " + flyingBlock.name);
                }
            }
        }
    }

    /// <summary>
    /// Flies a layered block. When the object has a WaffleView, its layer sprites are set from the
    /// health encoded in the name and its sorting order set to −1. The flight itself needs only a
    /// BlockView with a model: grow, move after the growth delay along the config curve while
    /// shrinking to the min scale, then hide and despawn.
    /// </summary>
    public static void FlyWaffleOnBoard(string blockName, Vector3 startPos, Vector3 endPos)
    {
        if (!string.IsNullOrEmpty(blockName) && GameResourceManager.instance != null)
        {
            GameObject flyingBlock = GameResourceManager.instance.SpawnGameObject(blockName);
            if (flyingBlock != null)
            {
                WaffleView waffleView = flyingBlock.GetComponent<WaffleView>();
                if (waffleView != null)
                {
                 
                    // Determine model health from block name
                    int blocksNeededToBreak = LayeredBlockModel.BreaksFromStringName(blockName);
                    // Show correct looks based on health
                    WaffleView waffleViewAlt = flyingBlock.GetComponent<WaffleView>();
                    if (waffleViewAlt != null)
                    {
                        waffleViewAlt.SetSpriteForLayers(blocksNeededToBreak);
                        waffleViewAlt.SetSpriteSortingOrder(-1);
                    }
                }


                BlockView bv = flyingBlock.GetComponent<BlockView>();
                if (bv != null)
                {

                    bv.SetSpriteSortingLayer("Foreground");

                    flyingBlock.transform.SetParent(BoardUtil.BoardRoot.transform);
                    flyingBlock.transform.position = startPos + FlyingBlockOffset;

                    if (bv.Model != null)
                    {
                        Transform childTransform = bv.GetChildTransform();
                        if (childTransform != null)
                        {
                            var maxScale = GameConfig.instance.Board.PandaBambooScaleMax;
                            var minScale = GameConfig.instance.Board.PandaBambooScaleMin;

                            LeanTween.scale(childTransform.gameObject, Vector3.one * maxScale, GameConfig.instance.Board.PandaBambooGrowDuration).animationCurve = GameConfig.instance.Board.PandaBambooScaleCurve;

                            LeanTween.move(flyingBlock, endPos + FlyingBlockOffset, GameConfig.instance.Board.PandaBambooFlyDuration)
                                .setOnComplete(() =>
                                {
                                    bv.SetAlpha(0.0f);

                                    bv.SetSpriteSortingLayer("GamePiece");
                                    bv.DespawnBlock();
                                    
                                }
                                ).setDelay(GameConfig.instance.Board.PandaBambooGrowDuration).animationCurve = GameConfig.instance.Board.PandaBambooMoveCurve;


                            // SHRINK BACK TO NORMAL
                            LeanTween.scale(childTransform.gameObject, Vector3.one * minScale, GameConfig.instance.Board.PandaBambooFlyDuration)
                                .setDelay(GameConfig.instance.Board.PandaBambooGrowDuration);


                        }
                    }
                }
                else
                {
                    Log.Warning(typeof(BoardView), "BlockView not found on " + flyingBlock.name);
                }
            }
        }
    }

    /// <summary>
    /// Maps a board-local point to world space through the GameBoard transform and gives
    /// Vector3.zero when no board exists; OnPlusMove passes tile coordinates straight in, treating
    /// one tile as one local unit.
    /// </summary>
    public static Vector3 BoardTransform(Vector3 inPos)
    {
        Vector3 outPos = Vector3.zero;
        if (BoardUtil.GameBoard != null)
        {
            outPos = BoardUtil.GameBoard.transform.TransformPoint(inPos);
        }

        return outPos;
    }

    /// <summary>
    /// Only delays the combo sound; the delayed call is keyed on BoardUtil.BoardRoot.
    /// </summary>
    public void OnSpecialSounds(MatchCombo.SpecialCombos specialType, float delay = 0f)
    {
        // offset the start of the SFX by delay
        LeanTween.delayedCall(BoardUtil.BoardRoot, delay, () =>
        {
            SoundManager.PlayMatchSFX(specialType);
        });
    }

    /// <summary>
    /// Expects exactly two arrays, row then column, and ignores any other count; Tiles is indexed
    /// directly, so the source tile must be inside the grid.
    /// </summary>
    public void OnCrossBreak(TileModel sourceTile, float[][] distances)
    {
        if (distances.Length == 2)
        {
            float[] row = distances[0];
            float[] column = distances[1];
            TileView tv = Tiles[sourceTile.X, sourceTile.Y];

            if (tv != null && row != null && column != null)
            {
                Vector3 tileBase = tv.transform.position;
                ParticleManager.instance.CreateComboCrossEffect(tileBase, row, column);
            }
        }
    }

    /// <summary>
    /// Same pattern as the cross break but with three distance arrays, passed in order.
    /// </summary>
    public void OnAsteriskBreak(TileModel sourceTile, float[][] distances)
    {
        if (distances.Length == 3)
        {
            float[] distance1 = distances[0];
            float[] distance2 = distances[1];
            float[] distance3 = distances[2];
            TileView tv = Tiles[sourceTile.X, sourceTile.Y];

            if (tv != null && distance1 != null && distance2 != null && distance3 != null)
            {
                Vector3 tileBase = tv.transform.position;
                ParticleManager.instance.CreateComboAsteriskEffect(tileBase, distance1, distance2, distance3);
            }
        }
    }

    /// <summary>
    /// Needs exactly two block models. The effect depth is the Foreground2 layer offset minus the
    /// combo offset, which is also used by the cross bomb, X bomb and double rainbow effects.
    /// </summary>
    public void OnDoubleBombBreak(TileModel tm, BlockModel[] blockModels)
    {
        if (blockModels != null && blockModels.Length == 2)
        {
            BlockModel bm1 = blockModels[0];
            BlockModel bm2 = blockModels[1];
            TileView tv = Tiles[tm.X, tm.Y];
            if (tv != null && bm1 != null && bm2 != null)
            {
                Vector3 tileBase = tv.transform.position;
                tileBase.z = BoardUtil.GetSpriteLayerOffset("Foreground2") - GameConst.COMBO_EFFECTS_OFFSET;
                ParticleManager.instance.CreateDoubleBombEffect(bm1, bm2, tileBase);
            }
        }
    }

    /// <summary>
    /// distances[0] holds the horizontal reach and distances[1] the vertical reach, and both are
    /// passed on with the two bomb models.
    /// </summary>
    public void OnCrossBombBreak(TileModel tm1, BlockModel[] blockModels, float[][] distances)
    {
        // 0 = horizontal, 1 = vertical
        if (distances.Length == 2 && blockModels != null && blockModels.Length == 2)
        {
            BlockModel bm1 = blockModels[0];
            BlockModel bm2 = blockModels[1];
            float[] distance = distances[0];
            float[] distance2 = distances[1];
            TileView tv = Tiles[tm1.X, tm1.Y];
            if (tv != null && bm1 != null && bm2 != null)
            {
                Vector3 tileBase = tv.transform.position;
                tileBase.z = BoardUtil.GetSpriteLayerOffset("Foreground2") - GameConst.COMBO_EFFECTS_OFFSET;
                ParticleManager.instance.CreateCrossBombEffect(bm1, bm2, tileBase, distance, distance2);
            }
        }
    }

    /// <summary>
    /// Checks both models but passes the whole array to the effect, together with the single
    /// distance list.
    /// </summary>
    public void OnXBombBreak(TileModel tm, BlockModel[] blockModels, float[] effectDistances)
    {
        if (blockModels != null && blockModels.Length == 2)
        {
            BlockModel bm1 = blockModels[0];
            BlockModel bm2 = blockModels[1];
            TileView tv = Tiles[tm.X, tm.Y];
            if (tv != null && bm1 != null && bm2 != null)
            {
                Vector3 tileBase = tv.transform.position;
                tileBase.z = BoardUtil.GetSpriteLayerOffset("Foreground2") - GameConst.COMBO_EFFECTS_OFFSET;
                ParticleManager.instance.CreateXBombEffect(blockModels, tileBase, effectDistances);
            }
        }
    }

    /// <summary>
    /// The source block view is captured now, but its position is read only when the delay ends, so
    /// a block still tweening launches from where it is at that moment. The sprite name is the
    /// lowercased colour plus "_rocket", such as "red_rocket" for a RED colour.
    /// </summary>
    public void OnFireRocket(TileModel start, TileModel destination, BlockModel bm, float delay = 0f)
    {
        TileView destinationTile = GetTile(destination.X, destination.Y);
        TileView sourceTile = GetTile(start.X, start.Y);
        Vector3 startPos = sourceTile.transform.position;
        BlockView startBlock = null;
        if(sourceTile != null)
        {
            startBlock = sourceTile.GetSwappableBlock();
        }

        // The delayed call is keyed on the destination tile's gameObject, not this board's.
        LeanTween.delayedCall(destinationTile.gameObject, delay, () =>
        {
            if (startBlock != null)
            {
                startPos = startBlock.transform.position;
            }
            string spriteName = bm.Color.ToString().ToLower() + "_rocket";
            FlyRocketOnBoard(spriteName, startPos, destinationTile.transform.position, bm.Type);
            SoundManager.PlaySFX("butterfly_fly");
        });
    }

    /// <summary>
    /// The blocks move to each other's tiles and back, 0.13 s each way with the return delayed 0.13
    /// s, so the bounce takes 0.26 s. Ownership is not changed because the model did not swap.
    /// </summary>
    public void OnInvalidSwap(int x1, int y1, int x2, int y2)
    {
        TileView tile1 = GetTile(x1, y1);
        TileView tile2 = GetTile(x2, y2);

        if (tile1 != null && tile2 != null)
        {
            BlockView block1 = tile1.GetSwappableBlock();
            BlockView block2 = tile2.GetSwappableBlock();

            if (block1 != null)
            {
                LeanTween.move(block1.gameObject, tile2.transform.position, 0.13f);
                LeanTween.move(block1.gameObject, tile1.transform.position, 0.13f).setDelay(0.13f);
            }

            if (block2 != null)
            {
                LeanTween.move(block2.gameObject, tile1.transform.position, 0.13f);
                LeanTween.move(block2.gameObject, tile2.transform.position, 0.13f).setDelay(0.13f);
            }

            StopHintAnimation();

            SoundManager.PlaySFX("invalid_swap");

            EffectController invalidSwapEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.InvalidSwapEffect, tile1.transform.position);
            if (invalidSwapEffect != null)
            {
                LeanTween.move(invalidSwapEffect.gameObject, tile2.transform.position, 0.13f).setEase(LeanTweenType.linear);
                LeanTween.move(invalidSwapEffect.gameObject, tile1.transform.position, 0.13f).setDelay(0.13f).setEase(LeanTweenType.linear);
            }

            // Shake strained...
            bool strainVertically = false;
            // The strain flag passed to both blocks is true only when the first block has a child
            // named "localPos" and the two tiles lie on different rows.
            bool isDiagonal = false;
            if (block1 != null)
            {
                Transform localPos = block1.transform.Find("localPos");
                if (localPos != null)
                {
                    strainVertically = true;
                    if (y1 != y2)
                    {
                        isDiagonal = true;
                    }
                }
                block1.PlaySwappingAnimation(strainVertically && isDiagonal);
            }
            if (block2 != null)
            {
                block2.PlaySwappingAnimation(strainVertically && isDiagonal);
            }
        }
    }

    /// <summary>
    /// Rotates transportable blocks one step along the cycle: the block on cycle[0] is lifted, each
    /// later tile receives the block carried from the previous tile, and the last carried block
    /// lands on cycle[0]. For a cycle A, B, C, A's block moves to B, B's to C and C's to A.
    /// </summary>
    void OnShiftBlockTo(List<Vector2Int> cycle)
    {
        if (cycle != null)
        {
            TileView newTile = GetTile(cycle[0].x, cycle[0].y);
            if (newTile != null)
            {
                int it = 1;
                BlockView transit = newTile.GetTransportable();
                newTile.SetTransportable(null);

                for (; it >= 0 && it < cycle.Count; it++)
                {
                    TileView currTile = GetTile(cycle[it].x, cycle[it].y);
                    if (currTile != null)
                    {
                        // An entry equal to the start is skipped, so a cycle that repeats its
                        // first tile at the end does not move anything twice.
                        if (currTile.X == cycle[0].x && currTile.Y == cycle[0].y)
                        {
                            continue;
                        }

                        BlockView currBlock = currTile.GetTransportable();
                        currTile.SetTransportable(null);
                        conveyorShiftAnim(transit, currTile);
                        currTile.SetTransportable(transit);
                        transit = currBlock;
                    }
                }
                // The block taken from the last tile closes the loop onto the start tile; tiles
                // that GetTile rejects are skipped while the carried block passes on to the next
                // tile.
                conveyorShiftAnim(transit, newTile);
                newTile.SetTransportable(transit);
            }
        }
    }

    /// <summary>
    /// A non-null list animates a shuffle. A null list means no shuffle is possible, so every block
    /// shakes and pulses, then a warning appears whose button ends the game as a loss.
    /// </summary>
    void OnShuffle(List<TileModel> tilesToShuffle)
    {
        float shuffleTime = GameConfig.instance.Board.ShuffleAnimationDuration;
        float baseDelay = GameConfig.instance.Board.ShuffleAnimationSequcneDelay;
        float cascadeDuration = GameConfig.instance.Board.ShuffleCascadeDuration;
        float anticipationDuration = GameConfig.instance.Board.ShuffleAnticipationDuration;
        // The sound is delayed until the anticipation ends, when the blocks start to move.
        SoundManager.PlaySFX("no_matches_in", baseDelay + anticipationDuration, gameObject);
        if (tilesToShuffle != null)
        {
            // Views are collected from the tiles they still sit on, while each destination comes
            // from the block's model, which already holds the shuffled coordinates.
            List<BlockView> blocksToShuffle = new List<BlockView>();
            for (int i = 0; i < tilesToShuffle.Count; i++)
            {
                TileView tile = GetTile(tilesToShuffle[i].X, tilesToShuffle[i].Y);
                if (tile != null)
                {
                    BlockView block = tile.GetSwappableBlock();
                    if(block != null)
                    {
                        blocksToShuffle.Add(block);
                    }
                }
            }

            // After some anticipation animation we shuffle the blocks
            for (int i = 0; i < blocksToShuffle.Count; i++)
            {
                BlockView bv = blocksToShuffle[i];
                if (bv != null)
                {
                    TileView newTile = GetTile(bv.Model.X, bv.Model.Y);
                    if (newTile != null)
                    {
                        // The start offset is cascade × (1 − 2^(−4(i+1)/n)). With n = 4 and a
                        // cascade of 1, the blocks start at 0.5, 0.75, 0.875 and 0.9375 s, so
                        // early blocks are spread out and later ones bunch together; the last is
                        // always at 0.9375 × cascade whatever n is.
                        float delta = cascadeDuration * (-Mathf.Pow(2, -4 * (((float)i + 1) / blocksToShuffle.Count) / 1) + 1);
                        float delay = baseDelay + delta;
                        float shuffleStartTime = delay + anticipationDuration;

                        Vector3 startPos = bv.transform.position;
                        Vector3 endPos = newTile.transform.position;
                        // Positions are taken in polar form around the world origin; each angle is
                        // turned into a fraction of a full turn in [0, 1), so (0, 1) gives 0.25
                        // and (0, −1) gives −0.25, which is lifted to 0.75.
                        float startRadius = startPos.magnitude;
                        float endRadius = endPos.magnitude;
                        // SignedAngle returns a value between -180 and 180
                        float normalizedstart = Vector3.SignedAngle(Vector3.right, startPos, Vector3.forward) / 360.0f;
                        if (normalizedstart < 0)
                        {
                            normalizedstart += 1f;
                        }
                        float normalizedend = Vector3.SignedAngle(Vector3.right, endPos, Vector3.forward) / 360.0f;
                        if (normalizedend < 0)
                        {
                            normalizedend += 1f;
                        }
                        Transform childSprite = bv.GetChildTransform();
                        bv.SetSpriteSortingLayer("Foreground");
                        if (childSprite != null)
                        {
                            // A 10-degree tilt of the child sprite during the anticipation; the
                            // completion handler eases it back to 0.
                            LeanTween.rotateAroundLocal(childSprite.gameObject, Vector3.forward, 10f, anticipationDuration)
                                     .setDelay(delay)
                                     .setEase(GameConfig.instance.Board.ShuffleAnticipationAnimationCurve);
                        }
                        LeanTween.value(bv.gameObject, 0f, 1f, shuffleTime)
                                 .setDelay(shuffleStartTime)
                                 .setEase(LeanTweenType.easeInOutCirc)
                                 .setOnUpdate((float value) =>
                                 {
                                     // The radius is |start − (start + end) × v|. With a start
                                     // radius of 2 and an end radius of 3 it is 2 at v = 0, 0 at v
                                     // = 0.4 and 3 at v = 1, so each block passes through the
                                     // origin and spirals back out to its end radius.
                                     float radius = Mathf.Abs(startRadius - (((endRadius + startRadius) * value)));

                                     // The angle sweeps from start to end + 1 turns, always in the
                                     // positive direction and between 0 and 2 turns in total;
                                     // start 0.25 and end 0.75 sweep 1.5 turns and finish at the
                                     // end angle.
                                     float angleRad = (2.0f * Mathf.PI) * (normalizedstart + (((normalizedend + 1f) - normalizedstart) * value));
                                     float x = (float)(radius * Mathf.Cos(angleRad));
                                     float y = (float)(radius * Mathf.Sin(angleRad));
                                     if (bv != null)
                                     {
                                         // The start z is kept through the whole spiral.
                                         bv.transform.position = new Vector3(x, y, startPos.z);
                                     }
                                 })
                                .setOnComplete(() =>
                                {
                                    // On completion the view is parented to and registered on its
                                    // new tile, and its local position and rotation are zeroed so
                                    // it sits exactly on the tile.
                                    if (bv != null)
                                    {
                                        // Restore some initial params
                                        bv.transform.SetParent(newTile.transform);
                                        newTile.SetSwappableBlock(bv);
                                        bv.ResetSpriteSortingLayer();
                                        bv.transform.localRotation = Quaternion.identity;
                                        bv.transform.localPosition = Vector3.zero;
                                        if (childSprite != null)
                                        {
                                            LeanTween.rotateZ(childSprite.gameObject,
                                                              0f,
                                                              0.35f).setEase(GameConfig.instance.Board.ShuffleRecoveryAnimationCurve);
                                        }
                                    }
                                });
                    }
                }
            }
        }
        else
        {
            // The game-ending warning waits until the shake and pulse have both finished: base
            // delay + anticipation + shuffle time + pulse duration.
            float timePunching = baseDelay + anticipationDuration + shuffleTime + GameConfig.instance.Board.BlockHighlightPulseDuration;

            // bloody luck...  All tiles have matches. We need to shake all the blocks to trigger the shuffle
            ForAllTiles((TileView t) =>
            {
                // ForAllTiles uses the active window here, so only visible blocks shake and pulse.
                BlockView bv = t.GetSwappableBlock();
                if (bv != null)
                {
                    // Shaking is needed as feedback that the user has finished this move.
                    bv.Shake(anticipationDuration + shuffleTime,
                             30f,
                             GameConfig.instance.Board.BlockHighlightAnimationCurve,
                             baseDelay);
                    // Also, lets pulse the blocks to make it more fun
                    bv.Pulse(GameConfig.instance.Board.BlockHighlightPulseDuration, GameConfig.instance.Board.BlockHighlightPulseScale, baseDelay);
                }
            });

            LeanTween.delayedCall(gameObject, timePunching, () => {
                MenuManager.ShowWarning("Oops!", "You have reached the max number of shuffles", WarningController.ButtonCategories.Okay, () => 
                {
                    BoardUtil.InGameView.CompleteGame(false, true);
                });
            });
        }
    }

    /// <summary>
    /// Animates one conveyor step. Offsets are rounded to whole units, and only a one-unit
    /// horizontal or vertical step animates; horizontal is tested first, so any one-unit x step
    /// takes that branch. Other distances log a warning and the block is not animated, though the
    /// caller still reassigns it.
    /// </summary>
    void conveyorShiftAnim(BlockView transit, TileView dest)
    {
        if (transit != null && dest != null)
        {
            float moveTime = GameConfig.instance.Board.ConveyorMoveDuration,
                  recoverTime = GameConfig.instance.Board.ConveyorRecoveryDuration,
                  jiggleRecoveryTime = GameConfig.instance.Board.ConveyorJiggleRecoveryDuration,
                  jiggleOvershootAmount = GameConfig.instance.Board.ConveyorJiggleOvershootAmount;


            AnimationCurve moveRecoveryCurve = GameConfig.instance.Board.ConveyorTranslateRecoveryCurve,
                           jiggleRecoveryCurve = GameConfig.instance.Board.ConveyorJiggleRecoveryCurve,
                           rotRecoveryCurve = GameConfig.instance.Board.ConveyorRotationRecoveryCurve;

            Vector3 destPos = dest.transform.position;
            Transform childPos = transit.GetChildTransform();
            // Rounding means an offset of 1.4 counts as one tile and 0.4 as none.
            float xDiff = Mathf.Round(destPos.x - transit.transform.position.x), yDiff = Mathf.Round(destPos.y - transit.transform.position.y);
            // Move left or right 1 tile
            if (Mathf.Abs(xDiff) > 0 && Mathf.Abs(xDiff) <= 1)
            {
                // The direction sign gives both the 5-degree lean and the overshoot side; the
                // block passes its target by jiggleOvershootAmount, then eases back along the
                // recovery curve.
                var dir = Mathf.Sign(xDiff);
                if (childPos != null)
                {
                    LeanTween.rotateAroundLocal(childPos.gameObject, Vector3.forward, 5.0f * dir, moveTime).setEase(LeanTweenType.easeInOutQuint);
                }

                LeanTween.move(transit.gameObject, destPos + Vector3.right * jiggleOvershootAmount * dir, moveTime)
                         .setEase(LeanTweenType.easeInOutQuad)
                         .setOnComplete(() =>
                         {
                             LeanTween.move(transit.gameObject, destPos, recoverTime).setEase(moveRecoveryCurve);
                             if (childPos != null)
                             {
                                 LeanTween.rotateZ(transit.GetChildTransform().gameObject, 0, recoverTime).setEase(rotRecoveryCurve);
                             }
                         });

                // A horizontal step stretches to 1.15 and then recovers to 1 along the jiggle
                // curve.
                transit.ScaleSquashAndStretch(1.15f, moveTime * 0.75f, 0.0f, true, LeanTweenType.easeOutQuad);
                transit.ScaleSquashAndStretch(1.0f, jiggleRecoveryTime, moveTime * 0.75f, true, LeanTweenType.notUsed, jiggleRecoveryCurve);

            }
            // Move up or down 1 tile
            else if (Mathf.Abs(yDiff) > 0 && Mathf.Abs(yDiff) <= 1)
            {
                // A vertical step squashes by 0.1 × direction: moving up gives 0.9, moving down
                // gives 1.1, then it recovers to 1.
                float dir = Mathf.Sign(yDiff);
                float deformationFactor = 0.1f;

                LeanTween.move(transit.gameObject, destPos + Vector3.up * jiggleOvershootAmount * dir, moveTime)
                    .setEase(LeanTweenType.easeInOutQuad)
                    .setOnComplete(() => { LeanTween.move(transit.gameObject, destPos, recoverTime).setEase(moveRecoveryCurve); });

                transit.ScaleSquashAndStretch(1.0f - (deformationFactor * dir), moveTime * 0.75f, 0.0f, true, LeanTweenType.easeInOutQuad);
                transit.ScaleSquashAndStretch(1.0f, jiggleRecoveryTime, moveTime * 0.75f, true, LeanTweenType.notUsed, jiggleRecoveryCurve);
            }
            else
                Log.Warning(typeof(BoardView), "transporting to a non-neighboring conveyor tile");
        }
        else
            Log.Warning(typeof(BoardView), "null transit or dest");
    }

    /// <summary>
    /// Moves the block on a tile to the tile its model now names, over the fall time of one step,
    /// and reassigns it there straight away.
    /// </summary>
    void OnUpdateBlockLocation(int x, int y)
    {
        TileView tile = GetTile(x, y);

        BlockView block = tile.GetSwappableBlock();
        if (block != null)
        {
            TileView newTile = GetTile(block.Model.X, block.Model.Y);
            LeanTween.move(block.gameObject, newTile.transform.position, FallingBlock.GetFallTime(0, BoardUtil.GetGravity(), 1));
			newTile.SetSwappableBlock(block);
        }
    }

    /// <summary>
    /// Creates the new block view on its tile, then jiggles it with a scale multiplier of 1.4.
    /// </summary>
    void OnSpawnBlockFromMatch(BlockModel bm)
    {
        TileView aSpawnTile = GetTile(bm.X, bm.Y);
        if (aSpawnTile != null)
        {
            aSpawnTile.SpawnBlockOnTile();
            JiggleGamePiece(aSpawnTile, 1.4f);
        }
    }

    /// <summary>
    /// loots and locations are parallel arrays; a length mismatch, or any null argument, skips the
    /// whole spawn. Loot i goes to locations[i].
    /// </summary>
    private void OnSpawnLoots(TileModel tile, BlockModel[] loots, TileModel[] locations, float delay = 0)
    {
        LeanTween.delayedCall(gameObject, delay, () =>
        {
            if (tile != null && loots != null && locations != null)
            {
                TileView origin = GetTile(tile.X, tile.Y);
                if (origin != null && loots.Length == locations.Length)
                {
                    GeneratorView generator = origin.GetGenerator();
                    if (generator != null)
                    {
                        generator.playTendrilHoverAnimation();
                    }

                    float tileDelay = 0;
                    for (int i = 0; i < loots.Length; ++i)
                    {
                        BlockModel loot = loots[i];
                        TileModel destination = locations[i];
                        if (destination != null)
                        {
                            TileView target = GetTile(destination.X, destination.Y);

                            if (target != null)
                            {
                                SpawnLootEffect(origin, target, loot, tileDelay);
                            }
                        }
                        // The cascade delay grows for every index, even one whose destination is
                        // skipped, so spacing follows the index; with a cascade of 0.1, the third
                        // loot leaves at 0.2 s.
                        tileDelay += GameConfig.instance.Board.GeneratorLootCascadeDelay;
                    }
                }
            }
        });
    }

    /// <summary>
    /// A tile with a generator view gets the tendril version, which shows no loot model and later
    /// refreshes the target from its model; otherwise a copy of the loot model flies across.
    /// </summary>
    void SpawnLootEffect(TileView origin, TileView target, BlockModel loot, float delay)
    {
        LeanTween.delayedCall(gameObject, delay, () =>
        {
            SoundManager.StopSFX("wishingwell_hover");
            SoundManager.PlaySFX("wishingwell_spread");

            GeneratorView generator = origin.GetGenerator();
            if (generator != null)
            {
                SpawnWishingWellLootEffect(origin, target);
            }
            else
            {
                SpawnGenericLootEffect(origin, target, loot);
            }
        });
    }

    /// <summary>
    /// The tendril is sized to the distance between the tiles and turned by LookRotation so its
    /// local up points along the offset. Its impact fires after TendrilAnimationDuration, and the
    /// target tile refreshes its block 0.3 s after that.
    /// </summary>
    void SpawnWishingWellLootEffect(TileView origin, TileView target)
    {
        Vector2 offset = new Vector2(target.transform.position.x, target.transform.position.y) - new Vector2(origin.transform.position.x, origin.transform.position.y);
        float offsetMagnitude = offset.magnitude;
        Quaternion hvOffsetRot = Quaternion.LookRotation(Vector3.back, new Vector3(offset.x, offset.y, 0f));
        float impactDelay = GameConfig.instance.Board.TendrilAnimationDuration;
        float EFFECT_Z = -30; // move the z to match the way effects are current

        Vector3 tendrilStart = new Vector3(origin.transform.position.x, origin.transform.position.y, EFFECT_Z);
        EffectController tendrilEffect = ParticleManager.instance.CreateWishingWellTendrilEffect(
            tendrilStart,
            offsetMagnitude,
            0, // repeatVOffset = 0 (single tendril)
            impactDelay,
            hvOffsetRot
            );

        // Create impact at target when tendril completes
        LeanTween.delayedCall(gameObject, impactDelay, () =>
        {
            if (tendrilEffect != null)
            {
                tendrilEffect.StopEffect();
            }

            if (target != null)
            {
                ParticleManager.instance.CreateEffect(
                    ParticleManager.instance.GeneratorLootImpactEffect,
                    target.transform.position
                );

                // Small delay to let visual effect finish, then update tile
                LeanTween.delayedCall(gameObject, 0.3f, () => {
                    target.UpdateTileWithSwappableBlock();
                });
            }
        });
    }

    /// <summary>
    /// Spawns a view of the loot model at the origin and flies it to the target; the target tile
    /// rebuilds its blocks only in the arrival callback.
    /// </summary>
    void SpawnGenericLootEffect(TileView origin, TileView target, BlockModel loot)
    {
        GameObject lootObj = GameResourceManager.instance.SpawnGameObjectWithModel(loot);
        if (lootObj != null)
        {
            lootObj.transform.position = origin.transform.position;
            BlockView lootView = lootObj.GetComponent<BlockView>();

            if (lootView != null)
            {
                lootView.InitFromBlockModel(loot);
            }

            ParticleManager.instance.CreateEffect(ParticleManager.instance.GeneratorFlashEffect, origin.transform.position);

            FlyLootOnBoard(lootObj, origin.transform.position, target.transform.position, 0f, () =>
            {
                target.UpdateTileWithBlocks();
            });

        }
    }

    void onContainerMove(TileModel origin, TileModel dest)
    {
        TileView from = GetTile(origin.X, origin.Y);
        TileView to = GetTile(dest.X, dest.Y);
        if (from != null && to != null)
        {
            // The container is taken from the VINE depth of the source but is stored on the
            // destination at its model's TileLayer.
            BlockView container = from.GetBlockForLayer((int)Depths.VINE);
            if (container != null)
            {
                _flyingBlockCB cb = () =>
                {
                    to.SetBlockAtLayer(container.Model.TileLayer, container);
                    container.transform.SetParent(to.transform);
                };
                // Flies for 1 s with destroyOnArrival false, so the same view is kept and moved
                // into the destination tile rather than despawned.
                FlyBlockOnBoard(container.gameObject, container.transform.position, to.transform.position,
                                    1.0f, 1.0f, LeanTweenType.easeInOutQuad, cb, false);
            }
        }

    }

    /// <summary>
    /// Rebuilds the container blocks of the spread target from its model; targets outside the
    /// active window are skipped.
    /// </summary>
    private void onVineSpread(TileModel dest)
    {
        TileView to = GetTile(dest.X, dest.Y);
        if (to != null)
        {
            to.UpdateTileWithContainers();
        }
    }

    /// <summary>
    /// After the build-up duration, every tile surrounding each builder rebuilds its containers;
    /// the sound plays once per batch and only when the batch is non-empty.
    /// </summary>
    private void onAdjacentBuild(List<AdjacentBuilderModel> adjacentBlocks)
    {
        LeanTween.delayedCall(gameObject, GameConfig.instance.Board.AdjacentBuilderBuildupDuration, ()=>
        {
            if (adjacentBlocks != null && adjacentBlocks.Count > 0)
            {
                for (int i = 0; i < adjacentBlocks.Count; ++i)
                {
                    TileView destination = GetTile(adjacentBlocks[i].X, adjacentBlocks[i].Y);

                    if (destination != null)
                    {
                        TileView[] direction = destination.GetSurroundingTiles();
                        if (direction != null)
                        {
                            for (int j = 0; j < direction.Length; j++)
                            {
                                direction[j].UpdateTileWithContainers();
                            }
                        }
                    }
                }
                SoundManager.PlaySFX("wishingwell_spread");
            }
        });
    }

    void onCoverCannonShot()
    {
    }

    /// <summary>
    /// Shrinks the obstacle-level block to zero child scale on each carrier, adjacent builder and
    /// zoom cloud position, and records it; the record is replaced on every call, and tile lookup
    /// uses the whole grid.
    /// </summary>
    public void HideActiveClouds()
    {
        _cloudObstacles = new List<GameObject>();

        if (MyBoardModel.ObstacleSources != null && MyBoardModel.ObstacleSources.Count > 0)
        {
            for (int i = 0; i < MyBoardModel.ObstacleSources.Count; ++i)
            {
                ObstacleCarrierModel carrier = MyBoardModel.ObstacleSources[i];
                if (carrier != null)
                {
                    BlockView obstacle = GetTile(carrier.X, carrier.Y, true).Blocks[(int)Depths.OBSTACLE_LEVEL];
                    if(obstacle != null)
                    {
                        obstacle.SetChildScale(Vector3.zero);
                        _cloudObstacles.Add(obstacle.gameObject);
                    }
                }
            }
        }
        if (MyBoardModel.AdjacentBuilders != null && MyBoardModel.AdjacentBuilders.Count > 0)
        {
            for (int i = 0; i < MyBoardModel.AdjacentBuilders.Count; ++i)
            {
                AdjacentBuilderModel specialBlock = MyBoardModel.AdjacentBuilders[i];
                if (specialBlock != null)
                {
                    BlockView obstacle = GetTile(specialBlock.X, specialBlock.Y, true).Blocks[(int)Depths.OBSTACLE_LEVEL];
                    if (obstacle != null)
                    {
                        obstacle.SetChildScale(Vector3.zero);
                        _cloudObstacles.Add(obstacle.gameObject);
                    }
                }
            }
        }
        if (MyBoardModel.ZoomClouds != null && MyBoardModel.ZoomClouds.Count > 0)
        {
            for (int i = 0; i < MyBoardModel.ZoomClouds.Count; ++i)
            {
                ZoomCloudModel cloudBlock = MyBoardModel.ZoomClouds[i];
                if (cloudBlock != null)
                {
                    BlockView obstacle = GetTile(cloudBlock.X, cloudBlock.Y, true).Blocks[(int)Depths.OBSTACLE_LEVEL];
                    if (obstacle != null)
                    {
                        obstacle.SetChildScale(Vector3.zero);
                        _cloudObstacles.Add(obstacle.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True as soon as one recorded cloud lies inside the model's active range; an empty or missing
    /// record gives false.
    /// </summary>
    public bool HasActiveClouds()
    {
        bool hasClouds = false;

        if (_cloudObstacles != null)
        {
            for (int i = 0; i < _cloudObstacles.Count; ++i)
            {
                BlockView obstacle = _cloudObstacles[i].GetComponent<BlockView>();
                if (obstacle != null && MyBoardModel.IsActiveRange(obstacle.X, obstacle.Y))
                {
                    hasClouds = true;
                    break;
                }
            }
        }
        return hasClouds;
    }

    /// <summary>
    /// Reveals the hidden clouds now in range and returns the animation length, 1 + 1 + 0.6 = 2.6
    /// s, or 0 when nothing is revealed. A builder prefab drops in, shrinks, and sends a flying
    /// copy to each cloud, after which the real clouds are scaled back up.
    /// </summary>
    public float HighlightClouds(bool isPregame)
    {
        float time = 0f;
        if (GameResourceManager.instance != null && HasActiveClouds())
        {
            int numThunderClouds = 0;
            int numAdjacentSpreaders = 0;
            List<GameObject> activeClouds = new List<GameObject>();
            for (int i = 0; i < _cloudObstacles.Count; ++i)
            {
                if (_cloudObstacles[i].GetComponent<AdjacentBuilderView>() != null)
                {
                    numAdjacentSpreaders++;
                }
                else
                {
                    numThunderClouds++;
                }
                BlockView obstacle = _cloudObstacles[i].GetComponent<BlockView>();
                if (obstacle != null && MyBoardModel.IsActiveRange(obstacle.X, obstacle.Y))
                {
                    activeClouds.Add(obstacle.gameObject);
                }
            }

            string specialCloudName;
            // Ties go to web_builder: two adjacent builders and two other clouds pick
            // "web_builder". The counts include recorded clouds outside the active range.
            if (numAdjacentSpreaders > numThunderClouds)
            {
                specialCloudName = "adjacent_builder";
            }
            else
            {
                specialCloudName = "web_builder";
            }
            GameObject go = GameResourceManager.instance.SpawnGameObject(specialCloudName);
            if (go != null)
            {
                InitBlockModelForCloudType(go, specialCloudName);
                // Move special gameObject into the center of te active board tiles
                float averageX = (MyBoardModel.ActiveMaxX - MyBoardModel.ActiveMinX) / 2 + MyBoardModel.ActiveMinX;
                // The midpoint of the active window in tile units, added to this board's position
                // to give the centre point.
                float averageY = (MyBoardModel.ActiveMaxY - MyBoardModel.ActiveMinY) / 2 + MyBoardModel.ActiveMinY;
                Vector3 directionMovement = new Vector3(averageX, averageY, go.transform.position.z);
                Vector3 finalPosition = gameObject.transform.position + directionMovement;
                // Subtracting (0, −12, 0) adds 12 to y, so the builder starts 12 units above the
                // centre and slides down.
                Vector3 startPosition = finalPosition - new Vector3(0, -12f, 0);
                go.transform.position = startPosition;
                // The builder starts at 4× scale, moves in over 1 s, then shrinks to 1× over 1 s
                // before the copies fly.
                go.transform.localScale = new Vector3(4f, 4f, 4f);

                // remove now inactive clouds
                foreach (GameObject cloud in activeClouds)
                {
                    // Revealed clouds leave the record, so a later call handles only clouds that
                    // entered the active range afterwards.
                    _cloudObstacles.Remove(cloud);
                }

                float animTime = 1.0f;
                float flyTime = 0.6f;
                time = (animTime * 2) + flyTime;
                SoundManager.PlaySFX("cloud_presentation_start_1");
                LeanTween.move(go, finalPosition, animTime).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
                {
                    LeanTween.scale(go, new Vector3(1, 1, 1), animTime).setEase(LeanTweenType.easeInExpo).setOnComplete(() =>
                    {
                        for (int i = 0; i < activeClouds.Count; ++i)
                        {
                            BlockView cloud = activeClouds[i].GetComponent<BlockView>();
                            if (cloud != null && cloud.Model != null)
                            {
                                // The copies are spawned by the cloud model's string name and are
                                // destroyed on arrival by default; the real clouds become visible
                                // at the same moment, after flyTime.
                                var specialCloud = FlyBlockOnBoard(cloud.Model.ToString(), go.transform.position,
                                                                activeClouds[i].transform.position, 1.0f, flyTime, LeanTweenType.easeOutSine);
                                if (specialCloud != null)
                                {
                                    InitBlockModelForCloudType(specialCloud, cloud.Model.ToString());
                                }
                            }
                        }

                        SoundManager.PlaySFX("cloud_presentation_start_2");

                        LeanTween.delayedCall(gameObject, flyTime, () =>
                        {
                            // Clouds should be invisible until vortex covers them
                            for (int i = 0; i < activeClouds.Count; ++i)
                            {
                                BlockView obstacle = activeClouds[i].GetComponent<BlockView>();
                                if (obstacle != null)
                                {
                                    obstacle.SetChildScale(Vector3.one);
                                }
                            }

                            // Only the pre-game reveal advances the startup state, and only once
                            // the copies have landed.
                            if(isPregame)
                            {
                                BoardStartupManager.AdvanceState();
                            }
                        });

                        // The builder is despawned as soon as the copies are launched; the copies
                        // only used its position as their start.
                        var obstacleBuilder = go.GetComponent<ObstacleBuilderView>();
                        obstacleBuilder.DespawnBlock();
                    });
                });
            }
        }
        return time;
    }

    /// <summary>
    /// Only the exact name "adjacent_builder" gets an AdjacentBuilderModel; every other name,
    /// including the cloud names passed from HighlightClouds, is treated as an obstacle builder.
    /// </summary>
    private void InitBlockModelForCloudType(GameObject go, string typeName)
    {
        if (typeName == "adjacent_builder")
        {
            AdjacentBuilderView spawner = go.GetComponent<AdjacentBuilderView>();
            if (spawner != null)
            {
                spawner.InitFromBlockModel(new AdjacentBuilderModel());
            }
        }
        else // web_builder
        {
            ObstacleBuilderView builder = go.GetComponent<ObstacleBuilderView>();
            if (builder != null)
            {
                builder.InitFromBlockModel(new ObstacleBuilderModel());
            }
        }
    }

    /// <summary>
    /// Slides the carrier view to the destination over 0.5 s and leaves a trail block there at VINE
    /// depth. The carrier comes from the VINE slot when layer is VINE and from the obstacle slot
    /// otherwise; in the obstacle case a vine already on the destination means no trail is made.
    /// </summary>
    private void onObstacleCarrierMove(TileModel origin, TileModel dest, int layer)
    {
        if (origin != null && dest != null)
        {
            // Find the respective Tile View objects for each tile model.  Fly a copy of the block from origin -> dest.
            // We need to make sure we spawn on the right Layer.  (CLOUD, GUMMY, ANIMAL.)  
            // We also need to detect a COLLISION with a spread spreadable block.
            TileView from = GetTile(origin.X, origin.Y);
            TileView to = GetTile(dest.X, dest.Y);
            Assert.That(from != null && to != null, "FATAL: TileView should NOT be null when the model isn't!");
            if (from != null && to != null)
            {
                ObstacleCarrierView carrier;
                bool isCovered = true;
                GameObject trail = null; // The gameObject  we'll leave there once it's done...
                
                if (layer == (int)Depths.VINE)
                {
                    carrier = from.Blocks[(int)Depths.VINE] as ObstacleCarrierView;
                }
                else
                {
                    carrier = from.Blocks[(int)Depths.OBSTACLE_LEVEL] as ObstacleBuilderView;
                    if (to.Blocks[(int)Depths.VINE] != null)
                    {
                        isCovered = false; // Isn't visible because of a vine block
                    }
                }
                if (carrier != null)
                {
                    // The completion closure reads the local variable trail, which is assigned
                    // further down before the tween ends, so it does scale up the trail created
                    // below.
                    LeanTween.move(carrier.gameObject, to.transform.position, 0.5f).setEase(LeanTweenType.easeInOutExpo)
                        .setOnComplete(() =>
                        {
                            SoundManager.PlaySFX("cloud_move");
                            if (carrier != null && to != null)
                            {
                                carrier.transform.SetParent(to.transform);
                                to.SetBlockAtLayer(layer, carrier);
                                if (trail != null)
                                {
                                    LeanTween.scale(trail, new Vector3(1.0f, 1.0f, 1.0f), 0.5f);
                                }
                            }
                        });
                }

                if (isCovered)
                {
                    BlockModel trailBlock = dest.ContainerBlock();
                    // The trail is built from the destination model's container block and starts
                    // at zero scale; the carrier's arrival grows it to 1, and its neighbours
                    // update 1 s later.
                    trail = GameResourceManager.instance.SpawnGameObjectWithModel(trailBlock);
                    if (trail != null)
                    {
                        var trailView = trail.GetComponent<SpreadingObstacleView>();
                        if (trailView != null)
                        {
                            trailView.InitFromBlockModel(trailBlock);
                            // Delay the updating surrounding tiles because of the animation.
                            LeanTween.delayedCall(gameObject, 1.0f, () =>
                            {
                                trailView.UpdateSurroundingTiles();
                            });

                            trail.transform.SetParent(to.transform);
                            trail.transform.position = to.transform.position;
                            if (trailView == null)
                            {
                                Log.Warning(this, "Cannot spawn origin trail obstacle sprite correctly!");
                            }
                            trail.transform.localScale = new Vector3(0f, 0f, 0f);
                            // The trail takes the VINE slot at once, before the carrier arrives.
                            to.SetBlockAtLayer((int)Depths.VINE, trailView);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns the tile's container block into its VINE slot at zero scale and grows it to full size
    /// over 0.5 s.
    /// </summary>
    private void onObstacleCarrierHatch(TileModel tile)
    {
        if (tile != null)
        {
            // Spawn the source cloud at the scaled size and Hatch animate it to 1.
            GameObject hatchedCloud = GameResourceManager.instance.SpawnGameObjectWithModel(tile.ContainerBlock());
            if (hatchedCloud != null)
            {
                // Find the new TileView and set the block in the correct layer.
                BlockView cloudView = hatchedCloud.GetComponent<ObstacleCarrierView>();

                TileView origin = GetTile(tile.X, tile.Y);                    
                origin.SetBlockAtLayer((int)Depths.VINE, cloudView);                   
                hatchedCloud.transform.SetParent(origin.transform);
                hatchedCloud.transform.localScale = Vector3.zero;
                LeanTween.scale(hatchedCloud, Vector3.one, 0.5f);
            }
        }
    }

    /// <summary>
    /// Polls every 1/30 s, about 33 ms, through a delayed call on BoardRoot until no FallingBlock
    /// is moving, then tells the model balancing is done.
    /// </summary>
    public void WaitForFallingBlocks()
    {
        if (FallingBlock.MovingBlockCount == 0)
        {
            MyBoardModel.BalanceDone();
        }
        else
        {
            // Each poll schedules the next, so exactly one chain runs per call, and it keeps
            // running until the counter reaches zero.
            LeanTween
                .delayedCall(BoardUtil.BoardRoot, 1 / 30.0f, WaitForFallingBlocks);
        }
    }

    /// <summary>
    /// Walks the active window row by row from ActiveMinY upward, moves views to match the model,
    /// starts their falls, refreshes materials and then waits for the falls to end.
    /// </summary>
    void OnBlocksFalling()
    {
        for (int y = MyBoardModel.ActiveMinY; y < MyBoardModel.ActiveMaxY; ++y)
        {
            for (int x = MyBoardModel.ActiveMinX; x < MyBoardModel.ActiveMaxX; ++x)
            {
                TileView tile = GetTile(x, y);
                TileModel tileModel = MyBoardModel.GetActiveTile(x, y);
                if (tileModel.HasSwappableBlock())
                {
                    List<Vector2Int> path = tileModel.SwappableBlock().MovePath;

                    // Only blocks with at least two path points moved this pass; path[0] is where
                    // the block came from.
                    if (path.Count > 1)
                    {
                        bool fromSpawner = false;
						TileView tileFrom = GetTile(path[0].x, path[0].y);
						// A source tile with no view, or one outside the active window, means a
						// new block, which is spawned on the target tile; the source is read at
						// scan time, so a tile emptied earlier in this same scan also counts as a
						// spawn.
						if (tileFrom == null || !tileFrom.HasSwappableBlock())
						{
							fromSpawner = true;
							tile.OnSpawn(tileModel.SwappableBlock());
						}
						else
                        {
							tile.SetSwappableBlock(tileFrom.GetSwappableBlock());
							tileFrom.SetSwappableBlock(null);
						}
						DropBlock(tile, fromSpawner);

                    }
                }
            }
        }

        // Materials refresh after every view has been reassigned, so each block's spreadable state
        // matches its new tile.
        UpdateTileMaterials();

        WaitForFallingBlocks();
    }

    bool DropBlock(TileView tileView, bool fromSpawner)
    {
		BlockView bv = tileView.GetSwappableBlock();
        // Acts only once per block: HasMoved blocks a second drop, and a block needs a path of at
        // least two points.
        if (bv != null && !bv.HasMoved && bv.Model.MovePath.Count > 1)
        {
            int pathCount = bv.Model.MovePath.Count;
            // Path points are turned into world positions as tile (0, 0)'s position plus the path
            // coordinates, one unit per tile; with tile (0, 0) at (−4, −4), point (2, 5) maps to
            // (−2, 1).
            TileView center = GetTile(0, 0, true);
            Vector2[] movePathPos = new Vector2[pathCount];
            System.Collections.Generic.Queue<TileView> tileQueue = new System.Collections.Generic.Queue<TileView>(pathCount);

            for (int i = 0; i < pathCount; ++i)
            {
                int x = bv.Model.MovePath[i].x, y = bv.Model.MovePath[i].y;
                movePathPos[i] = new Vector2(center.transform.position.x + x, center.transform.position.y + y);
                tileQueue.Enqueue(GetTile(bv.Model.MovePath[i].x, bv.Model.MovePath[i].y));
            }

            Vector3 targetPosition = tileView.transform.position;
            int steps = bv.Model.stepCount;
            // The fall speed is the configured gravity scaled by the board speed.
            float dropTiming = GameConfig.instance.Board.Gravity * BoardUtil.GetGameBoardSpeed();

            // The tile queue follows the same order as the positions, one tile per path point.
            bv.SetTileQueue(tileQueue);
            bv.FallTo(targetPosition, dropTiming, steps, bv.Model.balanceTime, movePathPos);

            // A spawned block starts fully transparent, while a moved block is shown at full
            // alpha.
            if (!fromSpawner)
            {
                bv.SetAlpha(1.0f);
            }
            else
            {
                bv.SetAlpha(0.0f);
            }

            // The step count and balance time are consumed here and reset to 0 for the next pass.
            bv.Model.stepCount = 0;
            bv.Model.balanceTime = 0f;
            bv.HasMoved = true;
        }
        // Also true for a block that had already moved before this call.
        return bv != null && bv.HasMoved;
    }

    /// <summary>
    /// Fills every tile of the grid from its model, then collects large obstacles and draws the
    /// paths, which depend on the filled tiles; setting IsPopulated last advances the startup state
    /// once.
    /// </summary>
    public void PopulateBoard()
    {
        for (int y = 0; y < _height; ++y)
        {
            for (int x = 0; x < _width; ++x)
            {
                TileView tile = GetTile(x, y, true);
                tile.UpdateTileWithBlocks();
            }
        }

        AddLargeObstacles();
        UpdateCompanionTiles();

        IsPopulated = true;
    }

    /// <summary>
    /// Places a marker for each hippo spawn whose origin lies in the active window, under its tile.
    /// </summary>
    public void DrawHippoSpawners()
    {
        if (MyBoardModel.HippoModeMgr != null)
        {
            foreach (HippoModeAnimalManager hippoAnimMgr in MyBoardModel.HippoModeMgr.AnimalManagerDict.Values)
            {
                var spawns = hippoAnimMgr.AnimalSpawns;

                for (int i = 0; i < spawns.Count; ++i)
                {
                    string spriteName = HippoModeSpawner.GetSpriteName(spawns[i]);
                    Vector2Int origin = spawns[i].Origin;
                    TileView tv = GetTile(origin.x, origin.y);
                    if (tv != null)
                    {
                        GameObject parentTile = GameResourceManager.instance.SpawnGameObject(spriteName);
                        if (parentTile != null)
                        {
                            parentTile.transform.SetParent(tv.transform);
                            parentTile.transform.position = tv.transform.position;

                            // Numbered mode labels spawns from 1, and the text mesh is moved to
                            // the sprite's sorting layer so it draws with the marker; in the other
                            // mode the text is blanked.
                            if (hippoAnimMgr.NumberedSpawnerMode)
                            {
                                parentTile.GetComponentInChildren<TextMesh>().text = (i + 1).ToString();
                                parentTile.GetComponentInChildren<MeshRenderer>().sortingLayerID = parentTile.GetComponentInChildren<SpriteRenderer>().sortingLayerID;    
                            }
                            else
                            {
                                parentTile.GetComponentInChildren<TextMesh>().text = string.Empty;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets every tile sprite in the grid to the shared tile material and lets each block refresh
    /// its material from whether its tile has a spreadable.
    /// </summary>
    public void UpdateTileMaterials()
    {
        for (int y = 0; y < _height; ++y)
        {
            for (int x = 0; x < _width; ++x)
            {
                TileView tile = GetTile(x, y, true);
                if (tile.MySpriteRenderer != null)
                {
                    tile.MySpriteRenderer.sharedMaterial = GameResourceManager.instance.TileMaterial;       
                }
                if (tile != null && tile.HasSwappableBlock())
                {
                    tile.GetSwappableBlock().UpdateMaterial(tile.MyTileModel.HasSpreadable());
                }
            }
        }
    }

    /// <summary>
    /// Gathers the views of the model's large obstacles from their anchor tiles; the list is
    /// appended to rather than rebuilt, and Tiles is indexed directly with the anchor coordinates.
    /// </summary>
    private void AddLargeObstacles()
    {
        if(LargeObstacles == null)
        {
            LargeObstacles = new List<LargeObstacleView>();
        }

        if (MyBoardModel != null && MyBoardModel.LargeObstacles != null && MyBoardModel.LargeObstacles.Count > 0)
        {

            List<LargeObstacleModel> obstacles = MyBoardModel.LargeObstacles;

            for(int i = 0; i < obstacles.Count; ++i)
            {
                LargeObstacleModel obstacle = obstacles[i];
                if(obstacle != null)
                {
                    TileView tile = Tiles[obstacle.X, obstacle.Y];
                    if (tile != null)
                    {
                        LargeObstacleView obstacleView = tile.GetLargeObstacle();
                        if(obstacleView != null)
                        {
                            LargeObstacles.Add(obstacleView);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the end-cap sprite that opens toward the given neighbour; an unrecognised direction
    /// logs a warning and returns an empty string, leaving only the caller's prefix.
    /// </summary>
    private string GetPathEnd(Vector2Int origPos, Vector2Int neighbor)
    {
        string endSprite = string.Empty;

        switch (Neighbor.GetNeighborLocation(origPos, neighbor))
        {
            case Neighbor.Direction.TOP:
                endSprite = "way_top_end";
                break;
            case Neighbor.Direction.BOTTOM:
                endSprite = "way_bottom_end";
                break;
            case Neighbor.Direction.LEFT:
                endSprite = "way_left_end";
                break;
            case Neighbor.Direction.RIGHT:
                endSprite = "way_right_end";
                break;
            default:
                Log.Warning(this, "Could not get sprite name for path end.");
                break;
        }

        return endSprite;
    }

    /// <summary>
    /// Draws one path, tile by tile, on tiles flagged as companion or rival path. Companion tiles
    /// use the "dirt_" prefix and the companion_tile object, and other tiles use "grass_" and
    /// rival_tile. The spawned object is stored as the tile's CompanionTile for later highlighting.
    /// </summary>
    public void DrawCompanionPath(List<Vector2Int> path, bool isRival)
    {
        for (int i = 0; i < path.Count; ++i)
        {
            TileView tv = GetTile(path[i].x, path[i].y, true);
            if (tv.MyTileModel.IsCompanionPathTile || tv.MyTileModel.IsRivalPathTile)
            {
                string spriteName = "grass_";
                GameObject parentTile = null;
                if (tv.MyTileModel.IsCompanionPathTile)
                {
                    spriteName = "dirt_";
                    parentTile = GameResourceManager.instance.SpawnGameObject("companion_tile");
                }
                else
                {
                    parentTile = GameResourceManager.instance.SpawnGameObject("rival_tile");
                }

                parentTile.transform.SetParent(tv.transform);
                parentTile.transform.position = tv.transform.position;
                tv.CompanionTile = parentTile;

                // A one-tile path is tested first, so it gets the start sprite and never reads
                // path[i + 1].
                if (path.Count == 1)
                {
                    parentTile.GetComponent<SpriteRenderer>().sprite = GameResourceManager.instance.LoadSprite(spriteName + "way_start");
                }
                else if (i == 0)
                {
                    // The first tile's cap opens toward the next tile, and the last tile's cap
                    // opens toward the previous one.
                    parentTile.GetComponent<SpriteRenderer>().sprite = GameResourceManager.instance.LoadSprite(spriteName + GetPathEnd(path[i], path[i + 1]));
                }
                else if (i == path.Count - 1)
                {
                    parentTile.GetComponent<SpriteRenderer>().sprite = GameResourceManager.instance.LoadSprite(spriteName + GetPathEnd(path[i], path[i - 1]));

                    // A finite path gets a finish tile at sorting order 2, and an infinite path
                    // gets a checkered flag at GamePieceUnder depth.
                    if (!MyBoardModel.IsInfinitePath)
                    {
                        GameObject finishTile = GameResourceManager.instance.SpawnGameObject("companion_tile");
                        if (finishTile != null)
                        {
                            SpriteRenderer sr = finishTile.GetComponent<SpriteRenderer>();
                            if (sr != null)
                            {
                                sr.sprite = GameResourceManager.instance.LoadSprite("way_end");
                                sr.sortingOrder = 2;

                                // A trophy goes on the finish only when the tile belongs to the
                                // path being drawn: a companion path ending on a companion tile,
                                // or a rival path ending on a tile that is not a companion tile.
                                if ((tv.MyTileModel.IsCompanionPathTile && isRival == false) || (isRival == true && tv.MyTileModel.IsCompanionPathTile == false))
                                {
                                    // Place Trophy
                                    GameObject trophyPrefab = Resources.Load<GameObject>("Prefabs/trophy");
                                    if (trophyPrefab != null)
                                    {
                                        GameObject trophyObject = GameObject.Instantiate(trophyPrefab);
                                        if (trophyObject != null)
                                        {
                                            trophyObject.transform.SetParent(finishTile.transform, false);
                                            Vector3 trophyPos = trophyObject.transform.localPosition;
                                            // The trophy depth is 1.85 times the Foreground layer
                                            // offset.
                                            trophyObject.transform.localPosition = new Vector3(trophyPos.x, trophyPos.y, BoardUtil.GetSpriteLayerOffset("Foreground") * 1.85f);
                                            if (tv.MyTileModel.IsCompanionPathTile && isRival == false)
                                            {
                                                _trophyObject = trophyObject;
                                            }
                                            else
                                            {
                                                _rivalTrophy = trophyObject;
                                            }
                                        }
                                    }
                                }
                            }

                            finishTile.transform.SetParent(tv.transform);
                            finishTile.transform.position = tv.transform.position;
                        }
                    }
                    else
                    {
                        GameObject flagPrefab = Resources.Load<GameObject>("Prefabs/CheckeredFlag");
                        if (flagPrefab != null)
                        {
                            GameObject checkeredFlag = GameObject.Instantiate(flagPrefab);
                            if (checkeredFlag != null)
                            {
                                checkeredFlag.transform.SetParent(tv.transform);
                                Util.ResetTransformLocal(checkeredFlag);
                                checkeredFlag.transform.localPosition = new Vector3(0, 0, BoardUtil.GetSpriteLayerOffset("GamePieceUnder"));
                            }
                        }
                    }
                }
                else if (path.Count > 2)
                {
                    // Middle tiles exist only when the path has more than two tiles; with two,
                    // both tiles are end caps.
                    Vector2Int before = path[i - 1];
                    Vector2Int current = path[i];
                    Vector2Int after = path[i + 1];

                    List<Neighbor.Direction> traversal = new List<Neighbor.Direction>();
                    traversal.Add(Neighbor.GetNeighborLocation(current, before));
                    traversal.Add(Neighbor.GetNeighborLocation(current, after));

                    string spriteLoc = string.Empty;
                    // The two directions are looked up as a set, so the order of before and after
                    // does not matter. A previous tile to the LEFT and a next tile to the BOTTOM
                    // give "way_left_bottom", and a pair the checks do not cover leaves only the
                    // prefix.
                    if (traversal.Contains(Neighbor.Direction.LEFT))
                    {
                        if (traversal.Contains(Neighbor.Direction.BOTTOM))
                        {
                            spriteLoc = "way_left_bottom";
                        }
                        else if (traversal.Contains(Neighbor.Direction.RIGHT))
                        {
                            spriteLoc = "way_left_right";
                        }
                        else if (traversal.Contains(Neighbor.Direction.TOP))
                        {
                            spriteLoc = "way_left_top";
                        }
                    }
                    else if (traversal.Contains(Neighbor.Direction.RIGHT))
                    {
                        if (traversal.Contains(Neighbor.Direction.BOTTOM))
                        {
                            spriteLoc = "way_right_bottom";
                        }
                        else if (traversal.Contains(Neighbor.Direction.TOP))
                        {
                            spriteLoc = "way_right_top";
                        }
                    }
                    else if (traversal.Contains(Neighbor.Direction.TOP) && traversal.Contains(Neighbor.Direction.BOTTOM))
                    {
                        spriteLoc = "way_top_bottom";
                    }

                    parentTile.GetComponent<SpriteRenderer>().sprite = GameResourceManager.instance.LoadSprite(spriteName + spriteLoc);
                }
            }
        }
    }

    public void DrawObstacleCarrierPath()
    {
    }


    /// <summary>
    /// Highlights every block of the given type inside the active window.
    /// </summary>
    public void HighlightBlocks(BlockTypes type)
    {
        for (int y = MyBoardModel.ActiveMinY; y < MyBoardModel.ActiveMaxY; ++y)
        {
            for (int x = MyBoardModel.ActiveMinX; x < MyBoardModel.ActiveMaxX; ++x)
            {
                TileView tile = GetTile(x, y);
                if (tile != null)
                {
                    BlockView block = tile.GetSwappableBlock();
                    if (block != null && block.Model.Type == type)
                    {
                        block.Highlight();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Schedules one effect per companion path tile at incrementDelay × i + initialDelay, then
    /// calls itself again after repeatDelay. With (0.2, 0.75, 20), the fourth tile glows at 1.35 s
    /// and the pass repeats every 20 s until OnDestroy cancels this object's tweens; each outside
    /// call starts one more loop.
    /// </summary>
    public void HighlightPath(float incrementDelay = 0.1f, float initialDelay = 0f, float repeatDelay = 30f)
    {
        if (MyBoardModel != null && MyBoardModel.CompanionPath != null)
        {
            for (int i = 0; i < MyBoardModel.CompanionPath.Count; ++i)
            {
                Vector2Int loc = MyBoardModel.CompanionPath[i];
                TileView tv = GetTile(loc.x, loc.y);
                if(tv != null && tv.CompanionTile != null)
                {
                    LeanTween.delayedCall(gameObject, incrementDelay * i + initialDelay, () =>
                    {
                        // The tile is checked again when the call fires, since its companion
                        // object may be gone by then.
                        if (tv != null && tv.CompanionTile != null)
                        {
                            ParticleManager.instance.CreateEffect(ParticleManager.instance.PathHighlightEffect, tv.CompanionTile.transform.position);
                        }
                    });
                }
            }

            LeanTween.delayedCall(gameObject, repeatDelay, () => {
                HighlightPath(incrementDelay, initialDelay, repeatDelay);
            });
        }
    }

    void OnBoardPopulated()
    {
        // Move on to the next step in our start-up sequence...
        BoardStartupManager.AdvanceState();
    }

    public void DoShoeAndPathHighlights()
    {
        // Determine whether or not this is the first pass for this level, and whether we are in companion mode
        if (MyBoardModel.CompanionModeActive && !PlayerState.HasPlayedLevel(BoardUtil.InGameModel.MyLevelDefinition.LevelNumber))
        {
            // On a first play of a companion level: wait 0.25 s, highlight shoes and path, then
            // advance 1 s later, 1.25 s in all; otherwise the path loop starts and the state
            // advances at once.
            LeanTween.delayedCall(gameObject, 0.25f, () => {
                SoundManager.PlaySFX("highlight_tokens");
                HighlightBlocks(BlockTypes.SHOE);
                HighlightPath(0.2f, 0.75f, 20f);

                LeanTween.delayedCall(gameObject, 1f, () =>
                {
                    BoardStartupManager.AdvanceState();
                });
            });
        }
        else
        {
            HighlightPath(0.2f, 0.75f, 20f);
            BoardStartupManager.AdvanceState();
        }
    }

    public void StartTutorial()
    {
        // Every branch either plays a tutorial or advances the startup state; when a tutorial
        // plays, this method does not advance the state itself.
        if (!GameManager.SoakActive && !GameConfig.instance.SKIP_FTUE && BoardUtil.InGameModel != null && BoardUtil.BoardModel.TopState != BoardModel.TopBoardState.GAMEOVER)
        {
            string tutorial = BoardUtil.InGameModel.MyLevelDefinition.Tutorial;
            // The animal booster tutorial is dropped when its test flag is off, which falls
            // through to advancing.
            if (!GameConfig.instance.AbTests.AnimalBoosters && tutorial == "AnimalBoosterSeq")
            {
                tutorial = null;
            }
            // An infinite path always plays "TrackSeq", replacing the level's own tutorial.
            if (MyBoardModel.IsInfinitePath)
            {
                tutorial = "TrackSeq";
                TutorialManager.instance.PlayTutorial(tutorial, true);
            }
            else if (TutorialManager.instance != null && !string.IsNullOrEmpty(tutorial))
            {
                int level = BoardUtil.InGameModel.MyLevelDefinition.LevelNumber;
                bool hasPlayed = PlayerState.HasPlayedLevel(level);

                TutorialManager.instance.PlayTutorial(tutorial, hasPlayed);
                // The played flag is read before the tutorial starts, and that same value is
                // recorded.
                PlayerState.PlayFtue(level, hasPlayed);
            }
            else
            {
                BoardStartupManager.AdvanceState();
            }
        }
        else
        {
            BoardStartupManager.AdvanceState();
        }
    }

    /// <summary>
    /// Does not apply StartTutorial's animal booster and infinite path rules, and it excludes hint
    /// tutorials, so its answer can differ from what StartTutorial would do.
    /// </summary>
    public bool HasTutorial()
    {
        bool hasTutorial = false;

        if (!GameManager.SoakActive && !GameConfig.instance.SKIP_FTUE && BoardUtil.InGameModel != null 
            && BoardUtil.BoardModel.TopState != BoardModel.TopBoardState.GAMEOVER)
        {
            string tutorial = BoardUtil.InGameModel.MyLevelDefinition.Tutorial;

            if (TutorialManager.instance != null && !string.IsNullOrEmpty(tutorial) && !TutorialManager.IsHintTutorial(tutorial))
            {
                hasTutorial = true;
            }
        }

        return hasTutorial;
    }

    /// <summary>
    /// Lifts the trophy, holds, then drops it back, and returns whether the animation started.
    /// AdvanceState is called only when it lands, so on false nothing here advances the startup
    /// state.
    /// </summary>
    public bool HighlightTrophy()
    {
        bool trophyRevealed = false;
        if (MyBoardModel.CompanionPath != null && MyBoardModel.CompanionPath.Count > 0)
        {
            float highlightUpDuration = GameConfig.instance.Board.TrophyHighlightUpDuration;
            float highlightDuration = GameConfig.instance.Board.TrophyHighlightDuration;
            float highlightDownDuration = GameConfig.instance.Board.TrophyHighlightDownDuration;
            float highlightDelay = GameConfig.instance.Board.TrophyHighlightDelay;
            float highlightLift = GameConfig.instance.Board.TrophyHighlightLiftDistance;
            float highlightScale = GameConfig.instance.Board.TrophyHighlightScale;
            var endTileCoord = MyBoardModel.CompanionPath[MyBoardModel.CompanionPath.Count-1];
            TileView tv = GetTile(endTileCoord.x, endTileCoord.y);
            if (tv != null && _trophyObject != null)
            {
                trophyRevealed = true;
                Vector3 originalPos = _trophyObject.transform.position;
                // The lift moves up by the configured distance and 20 units along negative z.
                Vector3 upDir = Vector3.up * highlightLift + Vector3.forward * -20f;
                Vector3 highlightPos = originalPos + upDir;
                SoundManager.PlaySFX("trophy_chimes");
                SoundManager.PlaySFX("trophy_fly_in");
                EffectController trophyHighlightRevealedEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.TrophyRevealEffect, _trophyObject.transform.position);
                if(trophyHighlightRevealedEffect != null)
                {
                    trophyHighlightRevealedEffect.transform.SetParent(_trophyObject.transform);
                    trophyHighlightRevealedEffect.transform.localScale = Vector3.one;
                }
                // Scale and move share the delay, the ease and the up duration, so the trophy
                // grows as it rises.
                LeanTween.scale(_trophyObject, Vector3.one * highlightScale, highlightUpDuration).setDelay(highlightDelay).setEase(LeanTweenType.easeOutBack);
                LeanTween.move(_trophyObject, highlightPos, highlightUpDuration).setEase(LeanTweenType.easeOutBack).setDelay(highlightDelay).setOnComplete(() =>
                {
                    if (_trophyObject != null)
                    {
                        // The return waits highlightDuration, which is the hold time at the top.
                        LeanTween.scale(_trophyObject, Vector3.one, highlightDownDuration).setDelay(highlightDuration).setEase(LeanTweenType.easeInBack);
                        LeanTween.move(_trophyObject, originalPos, highlightDownDuration).setEase(LeanTweenType.easeInBack).setDelay(highlightDuration).setOnComplete(() =>
                        {
                            SoundManager.PlaySFX("trophy_land");
                            if (_trophyObject != null)
                            {
                                ParticleManager.instance.CreateEffect(ParticleManager.instance.TrophyImpactEffect, _trophyObject.transform.position);
                                BoardStartupManager.AdvanceState();
                            }
                        });
                    }
                });
            }
        }

        return trophyRevealed;
    }

    public void TrophyCelebration()
    {
        if (!LevelEditor.LevelEditorController.Active &&
            MyBoardModel.CompanionModeActive)
        {
            var endTileCoord = MyBoardModel.CompanionPath[MyBoardModel.CompanionPath.Count - 1];
            TileView tv = GetTile(endTileCoord.x, endTileCoord.y);
            if (tv != null && _trophyObject != null)
            {
                // The trophy first moves 10 units along negative z, then is parented to the board
                // camera so the later local moves are measured from the camera.
                Vector3 trophyPosition = _trophyObject.transform.position;
                trophyPosition.z -= 10f;
                _trophyObject.transform.position = trophyPosition;
                Vector3 centerPos = new Vector3(0, 0, _trophyObject.transform.position.z);
                if (BoardUtil.BoardCamera != null)
                {
                    // Set parent on camera for coordinate reference then calculate center pos
                    _trophyObject.transform.SetParent(BoardUtil.BoardCamera.transform);
                    // The centre target is the camera position pushed TROPHY_DEST_Z_OFFSET along
                    // z, computed in world space.
                    centerPos = BoardUtil.BoardCamera.transform.position + new Vector3(0, 0, TROPHY_DEST_Z_OFFSET);
                }

                if (BoardUtil.InGameView != null && BoardUtil.InGameView.InGameMenu != null)
                {
                    if(_trophyLiftEffect)
                    {
                        Destroy(_trophyLiftEffect.gameObject);
                    }

                    var inGameMenu = BoardUtil.InGameView.InGameMenu;
                    Vector3 destination = inGameMenu.GetGoalImageScreenPosition();
                    destination.y -= 0.1f; // To compensate for the goal panel slide animation
                    // Only the y of the goal image position is kept: x is forced to 0 and z to the
                    // depth offset.
                    destination.x = 0f;
                    destination.z = TROPHY_DEST_Z_OFFSET;
                    var moveToCenterDuration = GameConfig.instance.Board.TrophyCelbrationCenterMoveDuration;
                    var moveToGoalDuration = GameConfig.instance.Board.TrophyCelebrationGoalMoveDuration;
                    var centerIdleDuration = GameConfig.instance.Board.TrophyCelbrationIdleDuration;
                    var finalTrophyScale = GameConfig.instance.Board.TrophyCelebrationScale * Vector3.one;
                    var scalingCurve = GameConfig.instance.Board.TrophyCelebrationScaleCurve;

                    var trophyStartScale = _trophyObject.transform.localScale;

                    SoundManager.PlaySFX("trophy_won_raise_up");

                    // The idle bob goes 0.5 in the direction of vertical travel, and the tilt is
                    // 20 degrees with a sign from both the vertical and horizontal directions.
                    float idleMoveAmount = Mathf.Sign(centerPos.y - _trophyObject.transform.position.y) * 0.5f;
                    float trophyTiltAmount = -Mathf.Sign(idleMoveAmount) * Mathf.Sign(centerPos.x - _trophyObject.transform.position.x) * 20f;
                    LeanTween.value(_trophyObject, 0f, 1f, moveToCenterDuration).setOnUpdate((float value) =>
                    {
                        if (_trophyObject != null)
                        {
                            // x eases out with −v(v − 2) while y and z ease in with v², so the
                            // path curves; at v = 0.5, x has covered 75% of the way and y only
                            // 25%.
                            var slopedValue = value * value;
                            var quadraticValue = -value * (value - 2);
                            float x = Mathf.Lerp(trophyPosition.x, centerPos.x, quadraticValue);
                            float y = Mathf.Lerp(trophyPosition.y, centerPos.y, slopedValue);
                            float z = Mathf.Lerp(trophyPosition.z, centerPos.z, slopedValue);
                            var scaleValue = scalingCurve.Evaluate(value);
                            _trophyObject.transform.localScale = Vector3.LerpUnclamped(trophyStartScale, finalTrophyScale, scaleValue);
                            _trophyObject.transform.position = new Vector3(x, y, z);
                            // The tilt follows the x easing, reaching its full value as the trophy
                            // arrives at the centre.
                            _trophyObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, trophyTiltAmount * quadraticValue));
                        }
                    }).setOnComplete(() =>
                    {
                        Vector3 parent = _trophyObject.transform.position;
                        ParticleManager.instance.CreateEffect(ParticleManager.instance.TrophyCelebrateEffect, parent);
                        // The lock-in sound is delayed to land 0.8 s before the move to the goal
                        // ends.
                        SoundManager.PlaySFX("trophy_locked_in", moveToGoalDuration + centerIdleDuration - 0.8f);
                        if (_trophyObject != null)
                        {
                            LeanTween.rotate(_trophyObject, Vector3.zero, centerIdleDuration).setEase(LeanTweenType.easeOutQuad);
                            // The bob moves to the idle height and back with two ping-pong repeats
                            // while the rotation returns to zero.
                            LeanTween.moveLocalY(_trophyObject, idleMoveAmount, centerIdleDuration * 0.5f).setRepeat(2).setLoopPingPong().setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
                            {
                                // The UI layer is set before the move so the camera that draws UI
                                // also draws the trophy on its way to the panel.
                                Util.SetLayerAll(_trophyObject, LayerMask.NameToLayer("UI"));
                                if (_trophyObject != null)
                                {
                                    // On arrival the panel's goal image is hidden, because the
                                    // trophy now stands in for it.
                                    LeanTween.moveLocal(_trophyObject, destination, moveToGoalDuration).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
                                    {
                                        if (_trophyObject != null)
                                        {
                                            if(inGameMenu.GoalPanelPortrait != null)
                                            {
                                                inGameMenu.GoalPanelPortrait.SetGoalImageVisible(false);
                                            }
                                            ParticleManager.instance.CreateEffect(ParticleManager.instance.TrophyGoalImpactEffect, _trophyObject.transform.position);
                                        }
                                    });
                                    LeanTween.scale(_trophyObject, Vector3.one, moveToGoalDuration).setEase(LeanTweenType.easeInQuad);
                                }
                            });
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Raises the mask behind the trophy, then lifts the chosen trophy by TrophyLiftDistance and
    /// scales it over TrophyLiftDuration, with a lift effect attached to it.
    /// </summary>
    public void onTrophyMove(bool isRival)
    {
        if(BoardUtil.InGameView != null)
        {
            BoardUtil.InGameView.SetMaskBehindTrophy();
        }

        GameObject trophy = null;
        if (isRival)
        {
            trophy = _rivalTrophy;
        }
        else
        {
            trophy = _trophyObject;
        }
        if (trophy != null)
        {
            Vector3 destination = trophy.transform.position;
            destination.y += GameConfig.instance.Board.TrophyLiftDistance;
            // Only the latest lift effect is kept in the field, and TrophyCelebration destroys
            // that one.
            _trophyLiftEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.TrophyLiftEffect, trophy.transform.position);
            if(_trophyLiftEffect != null)
            {
                _trophyLiftEffect.transform.SetParent(trophy.transform);
            }
            LeanTween.move(trophy, destination, GameConfig.instance.Board.TrophyLiftDuration).setEase(LeanTweenType.easeOutQuad);
            LeanTween.scale(trophy, Vector3.one * GameConfig.instance.Board.TrophyLiftScale, GameConfig.instance.Board.TrophyLiftDuration).setEase(LeanTweenType.easeOutQuad);
        }
    }

    public void UpdateCompanionTiles()
    {
        // Draws from copies of the model's path lists, companion first and rival second.
        List<Vector2Int> path = new List<Vector2Int>(MyBoardModel.CompanionPath);
        DrawCompanionPath(path, false);
        List<Vector2Int> rPath = new List<Vector2Int>(MyBoardModel.RivalPath);
        DrawCompanionPath(rPath, true);
    }

    /// <summary>
    /// Despawns every block in every slot of every tile in the grid, plus the tile's gold; the
    /// slots themselves are not cleared here.
    /// </summary>
    public void OnCleanUpBoard()
    {
        for (int y = 0; y < _height; ++y)
        {
            for (int x = 0; x < _width; ++x)
            {
                TileView tile = GetTile(x, y, true);
                if (tile != null)
                {
                    for (int i = 0; i < tile.Blocks.Length; ++i)
                    {
                        BlockView block = tile.Blocks[i];
                        if (block != null)
                        {
                            block.DespawnBlock();
                        }
                    }
                    if (tile.MyGold != null)
                    {
                        tile.MyGold.DespawnBlock();
                    }
                }
            }
        }
    }

    public delegate void TileOp(TileView tile);

    /// <summary>
    /// Walks columns outermost (x, then y), unlike the row-first loops elsewhere; by default only
    /// active-window tiles are visited, and isValid true covers the whole grid.
    /// </summary>
    public void ForAllTiles(TileOp op, bool isValid = false)
    {
        for (int x = 0; x < Tiles.GetLength(0); ++x)
        {
            for (int y = 0; y < Tiles.GetLength(1); ++y)
            {
                TileView tile = GetTile(x, y, isValid);
                if (tile != null)
                {
                    op(tile);
                }
            }
        }
    }

    /// <summary>
    /// Both hint tiles must be in the active window. The highlight list is rebuilt from the hint's
    /// coordinates, and the animation runs only when both tiles hold a block.
    /// </summary>
    private void OnHintSwap(Hint hint)
    {
        HintTile1 = GetTile(hint.SourceX, hint.SourceY);
        HintTile2 = GetTile(hint.DestinationX, hint.DestinationY);
        if (HintTile1 != null && HintTile2 != null)
        {
            HintBlock1 = HintTile1.GetSwappableBlock();
            HintBlock2 = HintTile2.GetSwappableBlock();

            _isPowerupCombineHint = hint.Priority == Hint.HintPriority.POWERUP_COMBINE;

            HintHighlightTiles.Clear();
            for (int i = 0; i < hint.HighlightCoordinates.Count; ++i)
            {
                Vector2Int coor = hint.HighlightCoordinates[i];
                TileView highlight = GetTile(coor.x, coor.y);
                if(highlight != null)
                {
                    HintHighlightTiles.Add(highlight);
                }
            }

            if (HintBlock1 != null && HintBlock2 != null && HintHighlightTiles != null)
            {
                List<TileView> shakeTiles = new List<TileView>(HintHighlightTiles);
                // Remove drops a single match, so the destination tile does not shake while the
                // other highlighted tiles do.
                shakeTiles.Remove(GetTile(hint.DestinationX, hint.DestinationY));
                DoHintShake(shakeTiles);
                DoHintAnimation();
            }
        }
    }

    /// <summary>
    /// Setting the value writes _Brightness into each highlighted tile's material and its companion
    /// tile's material wherever the shader has that property; reading .material makes a
    /// per-renderer material instance.
    /// </summary>
    private float BrightnessTween
    {
        get { return _brightnessTween; }
        set
        {
            _brightnessTween = value;
            for (int i = 0; i < HintHighlightTiles.Count; ++i)
            {
                if (HintHighlightTiles[i].MySpriteRenderer.material.HasProperty("_Brightness"))
                {
                    HintHighlightTiles[i].MySpriteRenderer.material.SetFloat("_Brightness", value);
                }
                if (HintHighlightTiles[i].CompanionTile != null)
                {
                    SpriteRenderer sr = HintHighlightTiles[i].CompanionTile.GetComponent<SpriteRenderer>();
                    if (sr != null && sr.material.HasProperty("_Brightness"))
                    {
                        sr.material.SetFloat("_Brightness", value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws a glow on every highlighted tile and an edge effect on each outer edge of the group.
    /// Each tile adds four one-unit edges winding around it, and an edge shared with a neighbour
    /// appears twice.
    /// </summary>
    private void DoHintHighlight()
    {
        List<Vector2[]> lineCoordinates = new List<Vector2[]>();
        foreach (TileView tv in HintHighlightTiles)
        {
            Vector3 pos = tv.transform.position;
            Vector2[] top = { new Vector2(pos.x - 0.5f, pos.y + 0.5f), new Vector2(pos.x + 0.5f, pos.y + 0.5f) };
            lineCoordinates.Add(top);
            Vector2[] right = { new Vector2(pos.x + 0.5f, pos.y + 0.5f), new Vector2(pos.x + 0.5f, pos.y - 0.5f) };
            lineCoordinates.Add(right);
            Vector2[] bottom = { new Vector2(pos.x + 0.5f, pos.y - 0.5f), new Vector2(pos.x - 0.5f, pos.y - 0.5f) };
            lineCoordinates.Add(bottom);
            Vector2[] left = { new Vector2(pos.x - 0.5f, pos.y - 0.5f), new Vector2(pos.x - 0.5f, pos.y + 0.5f) };
            lineCoordinates.Add(left);

            EffectController he = ParticleManager.instance.CreateEffect(
                ParticleManager.instance.HintHighlightEffect,
                tv.transform.position
            );
            if (he != null)
            {
                he.transform.SetParent(BoardUtil.BoardRoot.transform);
                HintHighlightEffects.Add(he);
            }
        }

        // Filter duplicate coordinates to get the outline
        List<Vector2[]> outlineCoordinates = new List<Vector2[]>();
        // An edge is kept only when it occurs once. For tiles at x = 0 and x = 1, the first tile's
        // right edge (0.5, 0.5)→(0.5, −0.5) matches the second tile's reversed left edge, so both
        // drop and six outline edges remain.
        foreach (Vector2[] lc in lineCoordinates)
        {
            int count = 0;
            foreach (Vector2[] rlc in lineCoordinates)
            {
                // Both directions are compared and an edge always matches itself, so count starts
                // at 1; a tile listed twice gets all its edges counted twice and shows no outline.
                if ((lc[0] == rlc[0] && lc[1] == rlc[1])
                    || (lc[0] == rlc[1] && lc[1] == rlc[0])
                    )
                {
                    ++count;
                }
            }
            if (count == 1)
            {
                outlineCoordinates.Add(lc);
            }
        }

        // Create outline edges
        foreach (Vector2[] oc in outlineCoordinates)
        {
            // Each edge effect sits at the edge midpoint and is turned 90 degrees for vertical
            // edges, where both x values are equal.
            Vector3 hintHighlightEdgePos = new Vector3(
                oc[0].x + (oc[1].x - oc[0].x) / 2,
                oc[0].y + (oc[1].y - oc[0].y) / 2,
                0f
            );
            Quaternion hintHighlightEdgeRot = Quaternion.identity;
            if (oc[0].x == oc[1].x)
            {
                hintHighlightEdgeRot = Quaternion.Euler(0f, 0f, 90f);
            }
            EffectController he = ParticleManager.instance.CreateEffect(
                ParticleManager.instance.HintHighlightEdgeEffect,
                hintHighlightEdgePos,
                hintHighlightEdgeRot
            );
            he.transform.SetParent(BoardUtil.BoardRoot.transform);
            HintHighlightEffects.Add(he);
        }
    }

    private void DoHintShake(List<TileView> shakeTiles)
    {
        foreach (TileView tv in shakeTiles)
        {
            BlockView bv = tv.GetSwappableBlock();
            if (bv != null)
            {
                AnimationCurve curve = GameConfig.instance.Board.HintShakeCurve;
                float amount = GameConfig.instance.Board.HintShakeAmount;
                // Each highlighted block except the destination shakes for 3 s, using the
                // configured curve and amount.
                bv.Shake(3f, amount, curve, 0f);
            }
        }
    }

    private void DoHintAnimation()
    {
        DoHintHighlight();

        // Do block strain
        if (HintTile1.MyTileModel.X != HintTile2.MyTileModel.X) // Horizontal movement
        {
            // X is compared first, so any move between different columns counts as horizontal.
            // When tile 1 is to the right of tile 2, its block strains LEFT toward tile 2; in a
            // powerup combine, block 2 strains the opposite way toward tile 1.
            if (HintTile1.MyTileModel.X > HintTile2.MyTileModel.X) // Tile1 >>>> Tile2
            {
                HintBlock1.Strain(BlockView.StrainDirection.LEFT);
                if (_isPowerupCombineHint)
                {
                    HintBlock2.Strain(BlockView.StrainDirection.RIGHT);
                }
            }
            else
            {
                HintBlock1.Strain(BlockView.StrainDirection.RIGHT);
                if (_isPowerupCombineHint)
                {
                    HintBlock2.Strain(BlockView.StrainDirection.LEFT);
                }
            }
        }
        else // Vertical movement
        {
            // Vertical moves follow the same rule: a higher tile 1 strains DOWN, and a powerup
            // combine's second block strains UP.
            if (HintTile1.MyTileModel.Y > HintTile2.MyTileModel.Y) // Tile1 V Tile2 (Here V is Down)
            {
                HintBlock1.Strain(BlockView.StrainDirection.DOWN);
                if (_isPowerupCombineHint)
                {
                    HintBlock2.Strain(BlockView.StrainDirection.UP);
                }
            }
            else
            {
                HintBlock1.Strain(BlockView.StrainDirection.UP);
                if (_isPowerupCombineHint)
                {
                    HintBlock2.Strain(BlockView.StrainDirection.DOWN);
                }
            }
        }
    }

    /// <summary>
    /// Pauses the model's hint state on every call, even with no hint showing; strain and
    /// highlights are removed only when both hint blocks are recorded.
    /// </summary>
    public void StopHintAnimation()
    {
        MyBoardModel.CurrentHintState = BoardModel.HintState.HINT_PAUSED;
        if (HintBlock1 != null && HintBlock2 != null)
        {
            if (HintBlock1 != null)
            {
                HintBlock1.CancelStrain();
            }
            if (HintBlock2 != null)
            {
                HintBlock2.CancelStrain();
            }

            StopHintHighlightAnimation();
        }
    }

    /// <summary>
    /// Destroys each live highlight effect and empties the highlight tile list.
    /// </summary>
    private void StopHintHighlightAnimation()
    {
        foreach (EffectController he in HintHighlightEffects)
        {
            if (he != null)
            {
                Destroy(he.gameObject);
            }
        }
        HintHighlightTiles.Clear();
    }

    /// <summary>
    /// moves = 1 shows "plus1", and any other count shows "plus2". Nothing flies unless the whole
    /// chain down to the moves label exists.
    /// </summary>
    void OnPlusMove(TileModel tm, float delay = 0f, int moves = 2)
    {
        if (tm != null)
        {
            GameObject movesPanel = null;
            if (BoardUtil.InGameView != null &&
                BoardUtil.InGameView.InGameMenu != null &&
                BoardUtil.InGameView.InGameMenu.MovesPanelPortrait != null &&
                BoardUtil.InGameView.InGameMenu.MovesPanelPortrait.MovesLabel != null &&
                BoardUtil.InGameView.InGameMenu.MovesPanelPortrait.MovesLabel.gameObject != null)
            {
                movesPanel = BoardUtil.InGameView.InGameMenu.MovesPanelPortrait.MovesLabel.gameObject;
            }

            if (movesPanel != null)
            {
                string spriteName = "plus2";
                if (moves == 1)
                {
                    spriteName = "plus1";
                }

                LeanTween.delayedCall(gameObject, delay, () => {
                    FlyPlusMovesOnBoard(
                        spriteName,
                        BoardView.BoardTransform(new Vector3(tm.X, tm.Y, 0)),
                        movesPanel
                    );
                });
            }
        }
    }

    void OnBoosterSingleBlockApplied(TileModel tm)
    {
        PowerupMenuObject powerup = BoosterController.instance.GetView(BoosterType.ROCKET);

        // The selection glow lasts for start effect + anticipation + jump, which is the same sum
        // used by the cross and rainbow boosters.
        float duration = GameConfig.instance.Board.BoosterSequenceStartEffectDuration + 
            GameConfig.instance.Board.BoosterSequenceAnticipationDuration + 
            GameConfig.instance.Board.BoosterSequenceJumpDuration;

        TileView sourceTile = GetTile(tm.X, tm.Y);
        if (sourceTile != null)
        {
            CreateBoosterSelectionEffect(BoosterType.ROCKET, sourceTile.gameObject.transform.position, duration);
        }
        
        // The sequence prefab goes under the board root at the world origin, and Init gets the
        // source tile.
        GameObject sequence = GameObject.Instantiate(powerup.AnimationSequencePrefab);

        if (sequence != null)
        {
            sequence.transform.SetParent(BoardUtil.BoardRoot.transform);
            sequence.transform.position = Vector3.zero;
            BoosterSingleSequence boosterSingleSequence = sequence.GetComponent<BoosterSingleSequence>();
            if (boosterSingleSequence != null && sourceTile != null)
            {
                boosterSingleSequence.Init(sourceTile);

                // This sequence is destroyed 7 s later, and only when Init ran; the other booster
                // sequences here are not given a timed destroy.
                LeanTween.delayedCall(gameObject, 7f, ()=> { Destroy(sequence); });
            }
        }
    }

    void OnBoosterCrossApplied(TileModel tm, List<TileModel> affectedTiles)
    {
        PowerupMenuObject powerup = BoosterController.instance.GetView(BoosterType.CROSS);

        float duration = GameConfig.instance.Board.BoosterSequenceStartEffectDuration +
            GameConfig.instance.Board.BoosterSequenceAnticipationDuration +
            GameConfig.instance.Board.BoosterSequenceJumpDuration;

        TileView sourceTile = GetTile(tm.X, tm.Y);
        if (sourceTile != null)
        {
            CreateBoosterSelectionEffect(BoosterType.CROSS, sourceTile.gameObject.transform.position, duration);
        }

        GameObject sequence = GameObject.Instantiate(powerup.AnimationSequencePrefab);

        if (sequence != null)
        {
            sequence.transform.SetParent(BoardUtil.BoardRoot.transform);
            sequence.transform.position = Vector3.zero;
            BoosterCrossSequence boosterCrossSequence = sequence.GetComponent<BoosterCrossSequence>();
            if (boosterCrossSequence != null && sourceTile != null && BoardUtil.BoardCamera != null)
            {
                // The cross sequence also needs the board camera, and receives the active window
                // bounds and the affected tiles.
                boosterCrossSequence.Init(sourceTile, 
                    MyBoardModel.ActiveMinX, MyBoardModel.ActiveMinY,
                    MyBoardModel.ActiveMaxX, MyBoardModel.ActiveMaxY,
                    affectedTiles);
            }
        }
    }

    void onWinStreakBoosterUsed(List<BoardModel.BoosterRainbowJumpData> jumpDataList)
    {
        // The win-streak sequence is placed at the board root's local origin and fed the jump
        // data.
        GameObject sequence = GameObject.Instantiate(BoardUtil.InGameView.InGameMenu.WinStreakBoosterSequencePrefab.gameObject);

        if (sequence != null)
        {
            sequence.transform.SetParent(BoardUtil.BoardRoot.transform);
            sequence.transform.localPosition = Vector3.zero;
            WinStreakBoosterSequence winStreakBoosterSequence = sequence.GetComponent<WinStreakBoosterSequence>();
            if (winStreakBoosterSequence != null)
            {
                winStreakBoosterSequence.Init(jumpDataList);
            }
        }
        SoundManager.PlaySting("winstreak_stg", false);
        GameObject text = BoardUtil.InGameView.InGameMenu.WinStreakText;
        if (text != null)
        {
            text.SetActive(true);
            text.transform.localScale = Vector3.zero;
            // The banner pops in over 0.4 s, holds for 2 s, pops out over 0.4 s and is then
            // deactivated.
            LeanTween.scale(text, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
            {
                if (text != null)
                {
                    LeanTween.scale(text, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInBack).setDelay(2f).setOnComplete(() =>
                    {
                        text.SetActive(false);
                    });
                }
            });
        }
    }

    /// <summary>
    /// Same setup as the win-streak sequence but with the out-of-moves prefab, and without the
    /// sting or banner.
    /// </summary>
    void onOutOfMovesBoosterUsed(List<BoardModel.BoosterRainbowJumpData> jumpDataList)
    {
        GameObject sequence = GameObject.Instantiate(BoardUtil.InGameView.InGameMenu.OutOfMovesBoosterSequencePrefab.gameObject);

        if (sequence != null)
        {
            sequence.transform.SetParent(BoardUtil.BoardRoot.transform);
            sequence.transform.localPosition = Vector3.zero;
            OutOfMovesBoosterSequence outOfMovesBoosterSequence = sequence.GetComponent<OutOfMovesBoosterSequence>();
            if (outOfMovesBoosterSequence != null)
            {
                outOfMovesBoosterSequence.Init(jumpDataList);
            }
        }
    }

    /// <summary>
    /// Same pattern as the single booster, with the rainbow glow and the jump data passed to the
    /// sequence's Init.
    /// </summary>
    void OnBoosterRainbowApplied(TileModel tm, List<BoardModel.BoosterRainbowJumpData> jumpDataList)
    {
        PowerupMenuObject powerup = BoosterController.instance.GetView(BoosterType.RAINBOW);

        float duration = GameConfig.instance.Board.BoosterSequenceStartEffectDuration +
            GameConfig.instance.Board.BoosterSequenceAnticipationDuration +
            GameConfig.instance.Board.BoosterSequenceJumpDuration;

        TileView sourceTile = GetTile(tm.X, tm.Y);
        if (sourceTile != null)
        {
            CreateBoosterSelectionEffect(BoosterType.RAINBOW, sourceTile.gameObject.transform.position, duration);
        }

        GameObject sequence = GameObject.Instantiate(powerup.AnimationSequencePrefab);

        if (sequence != null)
        {
            sequence.transform.SetParent(BoardUtil.BoardRoot.transform);
            sequence.transform.localPosition = Vector3.zero;
            BoosterRainbowSequence boosterRainbowSequence = sequence.GetComponent<BoosterRainbowSequence>();
            if (boosterRainbowSequence != null && sourceTile != null)
            {
                boosterRainbowSequence.Init(sourceTile, jumpDataList);
            }
        }
    }

    void OnBoosterDoubleRainbowApplied(TileModel tm)
    {
        PowerupMenuObject powerup = BoosterController.instance.GetView(BoosterType.RAINBOW);

        float duration = GameConfig.instance.Board.BoosterSequenceStartEffectDuration +
            GameConfig.instance.Board.BoosterSequenceAnticipationDuration +
            GameConfig.instance.Board.BoosterSequenceJumpDuration;

        TileView sourceTile = GetTile(tm.X, tm.Y);
        if (sourceTile != null)
        {
            CreateBoosterSelectionEffect(BoosterType.RAINBOW, sourceTile.gameObject.transform.position, duration);
        }

        // The double rainbow reuses the RAINBOW menu view but instantiates its alternative
        // sequence prefab.
        GameObject sequence = GameObject.Instantiate(powerup.AlternativeAnimationSequencePrefab);

        if (sequence != null)
        {
            sequence.transform.SetParent(BoardUtil.BoardRoot.transform);
            sequence.transform.localPosition = Vector3.zero;
            BoosterDoubleRainbowSequence boosterDoubleRainbowSequence = sequence.GetComponent<BoosterDoubleRainbowSequence>();
            if (boosterDoubleRainbowSequence != null && sourceTile != null)
            {
                boosterDoubleRainbowSequence.Init(sourceTile);
            }
        }
    }

    /// <summary>
    /// The glow sits at the Booster layer depth and lives for the given duration; an unknown
    /// booster type falls back to the single effect with a warning.
    /// </summary>
    void CreateBoosterSelectionEffect(BoosterType booster, Vector3 position, float duration)
    {
        Vector3 offset = new Vector3(0f, 0f, BoardUtil.GetSpriteLayerOffset("Booster"));
        EffectData effectData;
        switch (booster)
        {
            case BoosterType.ROCKET:
                effectData = ParticleManager.instance.BoosterSingleSelectionHighlightEffect;
                break;
            case BoosterType.CROSS:
                effectData = ParticleManager.instance.BoosterCrossSelectionHighlightEffect;
                break;
            case BoosterType.RAINBOW:
                effectData = ParticleManager.instance.BoosterRainbowSelectionHighlightEffect;
                break;
            default:
                effectData = ParticleManager.instance.BoosterSingleSelectionHighlightEffect;
                Log.Warning(this, "Highlight effect for unknown booster not found. Using Single selection effect instead.");
                break;
        }

        ParticleManager.instance.CreateEffect(
            effectData,
            position + offset,
            new Quaternion(),
            duration
        );
    }

    /// <summary>
    /// Shows the illegal-selection glow at Foreground depth when the tile is in the active window.
    /// </summary>
    void OnIllegalBoosterApplied(TileModel tm)
    {
        TileView sourceTile = GetTile(tm.X, tm.Y);
        Vector3 offset = new Vector3(0f, 0f, BoardUtil.GetSpriteLayerOffset("Foreground"));
        if (sourceTile != null)
        {
            ParticleManager.instance.CreateEffect(
                ParticleManager.instance.BoosterIllegalSelectionHighlightEffect,
                sourceTile.gameObject.transform.position + offset
            );
        }
    }

    /// <summary>
    /// Timeline: the base effect appears after delay; tendrils start at delay +
    /// RainbowActivateDelay, one per cascade step; the base explodes once the last tendril has
    /// retracted. With delay 0, activate 0.2, reach 0.3, idle 0.2, retract 0.3 and five blocks at a
    /// 0.05 cascade, that is 0.2 + 0.8 + 0.25 = 1.25 s.
    /// </summary>
    void OnRainbowActivated(TileModel tm, List<BoardModel.RainbowBlockBreakData> blockBreakData, float delay = 0f)
    {
        float currentDuration = delay + GameConfig.instance.Board.RainbowActivateDelay;

        TileView sourceTile = GetTile(tm.X, tm.Y);
        BlockView sourceBlock = sourceTile.GetSwappableBlock();
        Vector3 baseEffectPos = sourceTile.transform.position;

        if (sourceTile != null && blockBreakData != null)
        {
            // create base effect
            EffectController baseEffect = null;
            // The base position is read again when the call fires, so it follows a source block
            // that is still moving.
            LeanTween.delayedCall(gameObject, delay, () => {
                if (sourceBlock != null)
                {
                    baseEffectPos = sourceBlock.transform.position;
                }
                baseEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.RainbowBaseEffect, baseEffectPos);
            });

            // Create tendrils
            CreateRainbowTendrils(blockBreakData, sourceTile, currentDuration);

            float cascadeDelay = GameConfig.instance.Board.RainbowTendrilCascadeDelay;
            float reachDuration = GameConfig.instance.Board.RainbowTendrilReachAnimLength;
            float idleDuration = GameConfig.instance.Board.RainbowTendrilIdleAnimLength;
            float retractDuration = GameConfig.instance.Board.RainbowTendrilRetractAnimLength;
            // This end time also sets how long the light lasts.
            currentDuration += reachDuration + idleDuration + retractDuration + (blockBreakData.Count * cascadeDelay);

            // Remove base effect
            LeanTween.delayedCall(gameObject, currentDuration, () =>
            {
                // The completion closure reads baseEffect, which is set by the earlier delayed
                // call, so it sees the effect created there.
                ParticleManager.instance.CreateEffect(ParticleManager.instance.RainbowBaseExplodeEffect, baseEffectPos);

                if (baseEffect != null)
                {
                    baseEffect.StopEffect();
                    LeanTween.delayedCall(gameObject, 1f, () =>
                    {
                        if (baseEffect != null)
                        {
                            Destroy(baseEffect.gameObject);
                        }
                    });
                }
            });

            // Set up light FX
            var lightIntensity = GameConfig.instance.Board.RainbowLightIntensity;
            var lightRange = GameConfig.instance.Board.RainbowLightRange;

            ParticleManager.instance.SetUpLightFX(sourceTile.transform.position, lightIntensity,
                    lightRange, currentDuration, 0, false, 1);

            // Play rainbow breaks
            PlayRainbowBreakEffects(blockBreakData, currentDuration + GameConfig.instance.Board.RainbowPieceBreakDelay);
        }
    }

    void OnMiniAmuletActivated(TileModel tm, List<BoardModel.RainbowBlockBreakData> blockBreakData, float delay = 0f)
    {
        // Unlike the full rainbow, all timing is counted from after delay, because the work is
        // scheduled inside the delayed call.
        float currentDuration = GameConfig.instance.Board.MiniAmuletRainbowActivateDelay;
        TileView sourceTile = GetTile(tm.X, tm.Y);

        if (sourceTile != null && blockBreakData != null)
        {
            SoundManager.PlaySFX("mini_amulet_detonate");

            LeanTween.delayedCall(gameObject, delay, () =>
            {
                // Create tendrils
                EffectController tendrilCoreEffect = ParticleManager.instance.CreateEffect(
                    ParticleManager.instance.MiniAmuletTendrilActivateEffect,
                    sourceTile.transform.position);

                // true selects the mini amulet timings for cascade, reach and retract; the idle
                // time stays the standard one.
                CreateRainbowTendrils(blockBreakData, sourceTile, currentDuration, true);

                float cascadeDelay = GameConfig.instance.Board.MiniAmuletRainbowTendrilCascadeDelay;
                float reachDuration = GameConfig.instance.Board.MiniAmuletRainbowTendrilReachDuration;
                float idleDuration = GameConfig.instance.Board.RainbowTendrilIdleAnimLength;
                float retractDuration = GameConfig.instance.Board.MiniAmuletRainbowTendrilRetractDuration;
                currentDuration += reachDuration + idleDuration + retractDuration + (blockBreakData.Count * cascadeDelay);

                // Remove source tile effects
                LeanTween.delayedCall(gameObject, currentDuration, () =>
                {
                    ParticleManager.instance.CreateEffect(ParticleManager.instance.RainbowBaseExplodeEffect, sourceTile.transform.position);

                    if (tendrilCoreEffect != null)
                    {
                        tendrilCoreEffect.StopEffect();
                        LeanTween.delayedCall(gameObject, 1f, () =>
                        {
                            if (tendrilCoreEffect != null)
                            {
                                Destroy(tendrilCoreEffect.gameObject);
                            }
                        });
                    }
                });

                // Play rainbow breaks on entities
                PlayRainbowBreakEffects(blockBreakData, currentDuration + GameConfig.instance.Board.RainbowBreakCascadeDelay);
            });
        }
    }

    GamePieceEffectController CreateAmuletActivateEffect(Sprite sprite, Vector3 position)
    {
        GamePieceEffectController effect = ParticleManager.instance.CreateEffect(
            ParticleManager.instance.MiniAmuletActivateEffect, position
            ) as GamePieceEffectController;

        if (effect != null && sprite != null)
        {
            effect.SetGamePieceSprite(sprite);
        }

        return effect;
    }

    /// <summary>
    /// For each entry with a model, it schedules a tendril at the running time and creates an
    /// impact at the block's tile. The impact plays after the reach and is destroyed at the entry's
    /// breakDelay. The return value is the time from delay until the last tendril finishes its
    /// reach and idle: three entries at a 0.1 cascade, with reach 0.3 and idle 0.2, give 0.3 + 0.3
    /// + 0.2 = 0.8 s.
    /// </summary>
    float CreateRainbowTendrils(List<BoardModel.RainbowBlockBreakData> blockBreakData, TileView sourceTile, float delay, bool miniAmulet = false)
    {
        float currentDuration = delay;
        float cascadeDelay     = GameConfig.instance.Board.RainbowTendrilCascadeDelay;
        float reachDuration    = GameConfig.instance.Board.RainbowTendrilReachAnimLength;
        float idleDuration     = GameConfig.instance.Board.RainbowTendrilIdleAnimLength;
        float retractDuration  = GameConfig.instance.Board.RainbowTendrilRetractAnimLength;

        // If using mini amulet, use unique timing
        if (miniAmulet)
        {
            cascadeDelay    = GameConfig.instance.Board.MiniAmuletRainbowTendrilCascadeDelay;
            reachDuration   = GameConfig.instance.Board.MiniAmuletRainbowTendrilReachDuration;
            retractDuration = GameConfig.instance.Board.MiniAmuletRainbowTendrilRetractDuration;
        }

        // Create tendrils
        float tVOffset = 0; // Offset between repeating tendril source and end vertically
        foreach (BoardModel.RainbowBlockBreakData breakData in blockBreakData)
        {
            BlockModel bm = breakData.blockModel;
            if (bm != null)
            {
                TileView blockTile = GetTile(bm.X, bm.Y);
                // The source block is captured now and its position read when the tendril fires,
                // so the tendril starts from wherever the block is at that time.
                BlockView sourceBlock = sourceTile.GetSwappableBlock();


                // A per-entry copy, because tVOffset keeps growing; the closure would otherwise
                // see only the final offset.
                float vOffset = tVOffset;

                LeanTween.delayedCall(gameObject, currentDuration, () => {
                    if (sourceTile != null && blockTile != null)
                    {
                        Vector2 dest = blockTile.transform.position;
                        Vector2 src = sourceTile.transform.position;

                        if (sourceBlock != null)
                        {
                            src = sourceBlock.transform.position;
                        }

                        Vector2 offset = dest - src;
                        float offsetMagnitude = offset.magnitude;
                        // The effect's local up is turned along the offset so the tendril reaches
                        // toward the target block.
                        Quaternion hvOffsetRot = Quaternion.LookRotation(Vector3.back, new Vector3(offset.x, offset.y, 0f));
                        const float EFFECT_Z = -30; // move the z to match the way effects are current
                        Vector3 tendrilStart = new Vector3(src.x, src.y, EFFECT_Z);

                        EffectController tendrilEffect = ParticleManager.instance.CreateRainbowTendrilEffect(
                            tendrilStart,
                            offsetMagnitude,
                            vOffset,
                            hvOffsetRot
                        );

                        if (tendrilEffect != null)
                        {
                            _rainbowTendrils.Add(tendrilEffect);
                            TendrilEffect tEffect = tendrilEffect.GetComponentInChildren<TendrilEffect>();
                            if (tEffect != null)
                            {
                                // The tendril stays out for reach plus idle, then retracts over
                                // the retract time.
                                float timeOutwards = reachDuration + idleDuration;
                                float timeInwards = retractDuration;
                                tEffect.RetractTendril(timeOutwards, timeInwards);
                            }
                        }
                    }
                });

                // Create impact at destination
                EffectController impactEffect = ParticleManager.instance.CreateEffect(
                    ParticleManager.instance.RainbowImpactEffect, blockTile.transform.position);

                // The impact exists from scheduling time but only plays after the reach, so it
                // fires as the tendril arrives.
                if (impactEffect != null)
                {
                    _rainibowImpactEffects.Add(impactEffect);

                    // Start outbound
                    LeanTween.delayedCall(gameObject, currentDuration + reachDuration, () => {
                        // Unity's null check on this is false once the view is destroyed, so
                        // pending callbacks skip their work after teardown.
                        if (this != null && impactEffect != null)
                        {
                            impactEffect.PlayEffect();
                        }
                    });

                    // Destroy impact
                    LeanTween.delayedCall(gameObject, breakData.breakDelay, () => {
                        if (this != null && impactEffect != null)
                        {
                            Destroy(impactEffect.gameObject);
                        }
                    });
                }

                // Entries without a model are skipped before this point, so they take no cascade
                // slot.
                currentDuration += cascadeDelay;
                tVOffset += GameConfig.instance.Board.RainbowTendrilVOffsetCascade;
            }
        }

        // Return time of tendril length for effect
        return currentDuration + reachDuration + idleDuration - delay;
    }

    /// <summary>
    /// Each entry's explosion fires at its own breakDelay; power-up blocks and tiles outside the
    /// active window get no explosion.
    /// </summary>
    private void PlayRainbowBreakEffects(List<BoardModel.RainbowBlockBreakData> blockBreakData, float delay)
    {
        if (blockBreakData != null)
        {
            foreach (BoardModel.RainbowBlockBreakData breakData in blockBreakData)
            {
                BlockModel bm = breakData.blockModel;
                if (bm != null)
                {
                    TileView blockTile = GetTile(bm.X, bm.Y);
                    LeanTween.delayedCall(gameObject, breakData.breakDelay, () => {
                        if (blockTile != null && !bm.IsPowerUp)
                        {
                            ParticleManager.instance.CreateEffect(
                                ParticleManager.instance.RainbowExplodeEffect,
                                blockTile.transform.position
                            );
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Waits for the build-up duration, then explodes at the tile's Foreground depth, if the tile
    /// is in the active window.
    /// </summary>
    void OnColorPieActivated(TileModel tm)
    {
        // delay the color pie break
        LeanTween.delayedCall(gameObject, GameConfig.instance.Board.ColorPieBuildupDuration, () =>
        {
            TileView sourceTile = GetTile(tm.X, tm.Y);
            if (sourceTile != null)
            {
                Vector3 tilePos = sourceTile.transform.position;
                tilePos.z = BoardUtil.GetSpriteLayerOffset("Foreground");
                ParticleManager.instance.CreateEffect(ParticleManager.instance.DoubleRainbowExplodeEffect, tilePos);
            }
        });
    }

    /// <summary>
    /// Effects sit at the midpoint of the two tiles. Equal X means a vertical merge and otherwise a
    /// horizontal one; the base effect stops at DoubleRainbowExplodeDelay and is destroyed 0.2 s
    /// later.
    /// </summary>
    void OnDoubleRainbowActivated(TileModel tm1, TileModel tm2)
    {
        TileView tile1 = GetTile(tm1.X, tm1.Y);
        TileView tile2 = GetTile(tm2.X, tm2.Y);

        if (tile1 != null && tile2 != null)
        {
            Vector3 centerPos = tile1.transform.position + ((tile2.transform.position - tile1.transform.position) * 0.5f);
            centerPos.z = BoardUtil.GetSpriteLayerOffset("Foreground2") - GameConst.COMBO_EFFECTS_OFFSET;

            // Double Rainbow Merge effect is different depending on match direction
            if (tm1.X == tm2.X)
            {
                // Vertical
                ParticleManager.instance.CreateEffect(ParticleManager.instance.DoubleRainbowVerticalMergeEffect, centerPos);
            }
            else
            {
                // Horizontal
                ParticleManager.instance.CreateEffect(ParticleManager.instance.DoubleRainbowHorizontalMergeEffect, centerPos);
            }
            EffectController baseEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.DoubleRainbowBaseEffect, centerPos);

            DoubleRainbowWarpEffects(centerPos);

            LeanTween.delayedCall(gameObject, GameConfig.instance.Board.DoubleRainbowExplodeDelay, () => {
                if (baseEffect != null)
                {
                    baseEffect.StopEffect();
                    LeanTween.delayedCall(gameObject, 0.2f, () =>
                    {
                        if (baseEffect != null)
                        {
                            Destroy(baseEffect.gameObject);
                        }
                    });
                }

                ParticleManager.instance.CreateEffect(ParticleManager.instance.DoubleRainbowExplodeEffect, centerPos);
                ParticleManager.instance.CreateEffect(ParticleManager.instance.DoubleRainbowExplodeSecondaryEffect, centerPos);
            });
        }
    }

    void OnBoosterDoubleRainbowActivated(TileModel tm)
    {
        TileView centerTile = GetTile(tm.X, tm.Y);
        Vector3 centerPos = centerTile.transform.position;

        // The build-up starts once follow-through and celebration are done, and the explosion
        // comes after a further jump and explode delay.
        float followthroughEnd = GameConfig.instance.Board.BoosterSequencFollowThroughDuration + GameConfig.instance.Board.BoosterDoubleRainbowCelebrateDuration;
        float explosionStart = followthroughEnd + GameConfig.instance.Board.BoosterDoubleRainbowJumpDuration + GameConfig.instance.Board.BoosterDoubleRainbowExplodeDelay;

        // Only the depth changes; x and y stay on the centre tile.
        centerPos.z = BoardUtil.GetSpriteLayerOffset("Foreground");

        // Double Rainbow Merge effect for
        BoosterDoubleRainbowWarpEffects(centerPos);

        EffectController baseEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterDoubleRainbowBaseEffect, centerPos);

        LeanTween.delayedCall(gameObject, followthroughEnd, () => {
            EffectController secondaryEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterDoubleRainbowBuildUpEffect, centerPos);
            if(secondaryEffect != null)
            {
                secondaryEffect.ForceSorting("Booster", false);
            }
        });

        LeanTween.delayedCall(gameObject, explosionStart, () => {
            if (baseEffect != null)
            {
                // At the explosion the base effect is stopped and destroyed in the same frame,
                // with no fade delay.
                baseEffect.StopEffect();
                Destroy(baseEffect.gameObject);
            }

            EffectController explosionEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterDoubleRainbowExplodeEffect, centerPos);
            if (explosionEffect != null)
            {
                explosionEffect.ForceSorting("Booster", false);
            }
        });
    }

    void DoubleRainbowWarpEffects(Vector3 centerPos)
    {
        float warpEffectDelay = GameConfig.instance.Board.DoubleRainbowWarpDelay;
        // The warp and light start after the configured delay and use the plain double rainbow
        // vortex duration.
        LeanTween.delayedCall(gameObject, warpEffectDelay, () => {
            var warpIntensity = GameConfig.instance.Board.DoubleRainbowWarpIntensity;
            var warpRange = GameConfig.instance.Board.DoubleRainbowWarpRange;
            var warpAmp = GameConfig.instance.Board.DoubleRainbowWarpAmp;
            var lightIntensity = GameConfig.instance.Board.DoubleRainbowLightIntensity;
            var lightRange = GameConfig.instance.Board.DoubleRainbowLightRange;
            var lightAmp = GameConfig.instance.Board.DoubleRainbowLightAmp;
            var warpVortexDur = GameConfig.instance.Board.DoubleRainbowWarpVortexDuration;
            var warpFreq = GameConfig.instance.Board.DoubleRainbowShakeFrequency;
            var warpExplodeDur = GameConfig.instance.Board.DoubleRainbowWarpExplodeDuration;
            ParticleManager.instance.SetUpDoubleRainbowWarpFX(centerPos, warpIntensity, warpAmp, warpFreq, warpRange, warpVortexDur, warpExplodeDur);
            ParticleManager.instance.SetUpDoubleRainbowLightFX(centerPos, lightIntensity, lightAmp, warpFreq, lightRange, warpVortexDur, warpExplodeDur);
        });
    }

    void BoosterDoubleRainbowWarpEffects(Vector3 centerPos)
    {
        var warpIntensity = GameConfig.instance.Board.DoubleRainbowWarpIntensity;
        var warpRange = GameConfig.instance.Board.DoubleRainbowWarpRange;
        var warpAmp = GameConfig.instance.Board.DoubleRainbowWarpAmp;
        var lightIntensity = GameConfig.instance.Board.DoubleRainbowLightIntensity;
        var lightRange = GameConfig.instance.Board.DoubleRainbowLightRange;
        var lightAmp = GameConfig.instance.Board.DoubleRainbowLightAmp;
        // The vortex time adds up the same four durations as explosionStart in
        // OnBoosterDoubleRainbowActivated, so the warp lasts until the explosion.
        var warpVortexDur = GameConfig.instance.Board.BoosterDoubleRainbowJumpDuration + GameConfig.instance.Board.BoosterSequencFollowThroughDuration + GameConfig.instance.Board.BoosterDoubleRainbowCelebrateDuration + GameConfig.instance.Board.BoosterDoubleRainbowExplodeDelay;
        var warpFreq = GameConfig.instance.Board.DoubleRainbowShakeFrequency;
        var warpExplodeDur = GameConfig.instance.Board.DoubleRainbowWarpExplodeDuration;
        ParticleManager.instance.SetUpDoubleRainbowWarpFX(centerPos, warpIntensity, warpAmp, warpFreq, warpRange, warpVortexDur, warpExplodeDur);
        ParticleManager.instance.SetUpDoubleRainbowLightFX(centerPos, lightIntensity, lightAmp, warpFreq, lightRange, warpVortexDur, warpExplodeDur);
    }

    void OnStunRival(int x, int y, int rx, int ry)
    {
        TileView fromTile = GetTile(x, y);
        TileView toTile = GetTile(rx, ry);
        if (fromTile != null && toTile != null)
        {
            // A "stun" piece flies 1 s from one tile to the other and triggers the rival's
            // animation on arrival; both tiles must be in the active window.
            FlyBlockOnBoard("stun", fromTile.transform.position, toTile.transform.position, 1, 1, LeanTweenType.easeOutQuad,
                () => {
                    MyBoardModel.PlayRivalAnimation("OutOfMoves");
                });
        }
    }

    void OnSpecialComboFusion(TileModel t1, TileModel t2, float delay)
    {
        TileView tile1 = GetTile(t1.X, t1.Y);
        TileView tile2 = GetTile(t2.X, t2.Y);
        BlockView self = null;
        BlockView other = null;
        if (tile1 != null && tile2 != null)
        {
            self = tile1.GetSwappableBlock();
            other = tile2.GetSwappableBlock();
        }
        if (self != null && other != null)
        {
            // Raising the first block's sorting order by one keeps it drawn above the other while
            // they overlap.
            self.SetSpriteSortingOrder(self.GetSpriteSortingOrder() + 1);
            animateTilesForFusion(self, other, delay);
            SoundManager.PlaySFX("swap");
        }
        else
        {
            Log.Warning(this, "One or more tiles does not has blocks");
        }
    }

    void animateTilesForFusion(BlockView b1, BlockView b2, float delay = 0)
    {
        // The move phase gets the configured move time minus the anticipation, so both phases
        // together last BlockFusionMoveDuration after the delay.
        float antDuration = GameConfig.instance.Board.BlockFusionAniticipationDuration,
              moveDuration = GameConfig.instance.Board.BlockFusionMoveDuration - antDuration;
        Vector3 centerPos = (b1.transform.position + b2.transform.position) * 0.5f;
        Vector3 pos1 = b1.transform.position, pos2 = b2.transform.position,
                outVector = Vector3.Normalize(pos1 - centerPos);

        LeanTween.scale(b1.gameObject, Vector3.one * 1.2f, antDuration).setEase(LeanTweenType.easeOutQuad).setDelay(delay);
        // Both blocks swell to 1.2 first; only the second block's completion starts the merge,
        // since the two tweens share timing.
        LeanTween.scale(b2.gameObject, Vector3.one * 1.2f, antDuration).setEase(LeanTweenType.easeOutQuad).setDelay(delay).setOnComplete(() =>
        {
            LeanTween.move(b1.gameObject, centerPos, moveDuration).setEase(LeanTweenType.easeInOutBack);
            LeanTween.move(b2.gameObject, centerPos, moveDuration).setEase (LeanTweenType.easeInOutBack);
            LeanTween.scale(b1.gameObject, Vector3.one, moveDuration).setEase(LeanTweenType.easeInOutQuad); 
            LeanTween.scale(b2.gameObject, Vector3.one, moveDuration).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => 
            {
                var lightIntensity = GameConfig.instance.Board.BlockFusionLightIntensity;
                var lightDuration = GameConfig.instance.Board.BlockFusionLightDuration;
                var lightRange = GameConfig.instance.Board.BlockFusionLightRange;
                ParticleManager.instance.SetUpLightFX(centerPos, lightIntensity,
                        lightRange, lightDuration, 0, false, 1);
            });

            Quaternion rotation = Quaternion.identity;
            // The effect turns 90 degrees only when the blocks line up vertically; the exact
            // comparison holds when their x and z are exactly equal.
            if  (outVector == Vector3.up || outVector == Vector3.down)
                rotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));

            EffectController psc = ParticleManager.instance.CreateEffect(ParticleManager.instance.BlockFusionEffect, centerPos, rotation);
        });
    }

    void OnMatchCombo(MatchCombo combo)
    {
        // A combo of any type other than NONE flashes every matched tile, then shows the change
        // effect on the match piece after PowerupCreationMoveTime.
        if(combo.type != MatchCombo.MatchTypes.NONE)
        {
            foreach (BlockModel bm in combo.matches)
            {
                if (ParticleManager.instance != null)
                {
                    TileView tile = GetTile(bm.X, bm.Y);
                    if (tile != null)
                    {
                        ParticleManager.instance.CreateEffect(ParticleManager.instance.PowerupCreationTileEffect, tile.transform.position);
                    }
                    else
                    {
                        Log.Warning(this, "Could not find TileView for " + bm.X + " " + bm.Y);
                    }
                }
            }

            // delay the transform explosion until the piece "flies" back to position at the end of the move.
            LeanTween.delayedCall(gameObject, GameConfig.instance.Board.PowerupCreationMoveTime, () =>
            {
                TileView tile = GetTile(combo.matchPiece.X, combo.matchPiece.Y);
                if (tile != null)
                {
                    ParticleManager.instance.CreateEffect(ParticleManager.instance.PowerupCreationChangeEffect, tile.transform.position);
                }
                else
                {
                    Log.Warning(this, "Could not find TileView for " + combo.matchPiece.X + " " + combo.matchPiece.Y);
                }
            });
        }

        // The combo sound and score text play for every combo, NONE included; the cascade counter
        // sets the sound.
        if(MyBoardModel != null)
            SoundManager.PlayComboSFX(combo, MyBoardModel.CascadeCounter);

        if (ParticleManager.instance != null)
        {

            TileView tile = GetTile(combo.matchPiece.X, combo.matchPiece.Y);
            if (tile != null)
            {
                ParticleManager.instance.CreateScoreTextEffect(tile.transform.position, combo.GetPoints(), combo.matchPiece.Color);
            }
        }
    }

    /// <summary>
    /// Zeroing the child scale first makes the jiggle grow the piece out from nothing.
    /// </summary>
    void JiggleGamePiece(TileView tv, float scaleMultiplier)
    {
        float TIMING = GameConfig.instance.Board.PowerupCreationMoveTime;

        if (tv != null)
        {
            BlockView bv = tv.GetSwappableBlock();
            if (bv != null)
            {
                if (bv.GetChildTransform() != null)
                {
                    bv.GetChildTransform().localScale = Vector3.zero;
                }
                bv.Jiggle(scaleMultiplier, 0.2f, 0.7f, TIMING * 0.4f);
            }
        }
    }

    public void ToggleVisibleLayers(bool up)
    {
        if (up)
        {
            ++_visibleLayerIndex;
        }
        else
        {
            --_visibleLayerIndex;
        }

        // Clamped after stepping, so stepping up from 9 stays at 9 and stepping down from 0 stays
        // at 0.
        _visibleLayerIndex = Mathf.Clamp(_visibleLayerIndex, 0, 9);

        UpdateVisibleLayers();
    }

    public void SetVisibleLayerIndex(int i)
    {
        _visibleLayerIndex = i;
    }

    public int GetVisibleLayerIndex()
    {
        return _visibleLayerIndex;
    }

    /// <summary>
    /// Resets every listed layer to full alpha, then dims layers cumulatively for each step up to
    /// the index: 1 dims VINE, 2 index 6, 3 index 0, 4 hidden block contents, 5 the debris layers.
    /// At index 3, VINE and indices 6 and 0 are all at 0.1 alpha.
    /// </summary>
    public void UpdateVisibleLayers()
    {
        int[] cachedPaths = { (int)Depths.VINE, 6, 0, (int)Depths.DEBRIS, (int)Depths.SPAWNING_POOL_DEBRIS };
        SetAlphaOnLayers(cachedPaths, 1.0f);
        SetAlphaOnBlockHiderContents(1.0f);

        SpawnerModel.SpawnerLocation[] cachedSpawnPaths = { SpawnerModel.SpawnerLocation.TOP, SpawnerModel.SpawnerLocation.BOTTOM, SpawnerModel.SpawnerLocation.LEFT, SpawnerModel.SpawnerLocation.RIGHT };
        IsolateSpawnersByLocation(cachedSpawnPaths);

        for (int i = 0; i <= _visibleLayerIndex; ++i)
        {
            if (i == 1)
            {
                int[] vinePath = { (int)Depths.VINE };
                SetAlphaOnLayers(vinePath, 0.1f);
            }
            if (i == 2)
            {
                int[] secondLayerPath = { 6 };
                SetAlphaOnLayers(secondLayerPath, 0.1f);
            }
            else if (i == 3)
            {
                int[] baseLayerPath = { 0 };
                SetAlphaOnLayers(baseLayerPath, 0.1f);
            }
            else if (i == 4)
            {
                SetAlphaOnBlockHiderContents(0.1f);
            }
            else if (i == 5)
            {
                int[] thirdLayerPath = { (int)Depths.DEBRIS, (int)Depths.SPAWNING_POOL_DEBRIS };
                SetAlphaOnLayers(thirdLayerPath, 0.1f);
            }
            else if (i == 6)
            {
                // The sixth step passes only TOP to the spawner toggle.
                SpawnerModel.SpawnerLocation[] spawnPath = { SpawnerModel.SpawnerLocation.TOP };
                IsolateSpawnersByLocation(spawnPath);
            }
        }
    }

    /// <summary>
    /// Handles only top spawners: each tile's SpawnerTop is hidden, then shown again if TOP is in
    /// the list; other spawner locations are not touched.
    /// </summary>
    void IsolateSpawnersByLocation(SpawnerModel.SpawnerLocation[] locations)
    {
        ForAllTiles((TileView t) =>
        {
            if (t.SpawnerTop != null)
                t.SpawnerTop.gameObject.SetActive(false);

            for (int j = 0; j < locations.Length; ++j)
            {
                if (locations[j] == SpawnerModel.SpawnerLocation.TOP && t.SpawnerTop != null)
                    t.SpawnerTop.gameObject.SetActive(true);
            }
        });
    }

    /// <summary>
    /// Covers the whole grid: tiles outside the active window are made inactive when hideInactive
    /// is set, and every other tile is made active.
    /// </summary>
    public void ShowBlocksAndTiles(bool hideInactive, bool hideTiles, float alpha)
    {
        ForAllTiles((TileView t) =>
        {
            if (!IsActiveTile(t.X, t.Y) && hideInactive == true)
            {
                t.SetInactive(hideTiles, alpha);
            }
            else
            {
                t.SetActive();
            }
        }, true);
    }

    /// <summary>
    /// Fades only the "hidden_block" child of block-hider blocks, keeping its colour and changing
    /// alpha alone.
    /// </summary>
    private void SetAlphaOnBlockHiderContents(float alpha)
    {
        ForAllTiles((TileView t) =>
        {
            BlockView block = t.GetSwappableBlock();
            if(block != null && block.Model.Type == BlockTypes.BLOCK_HIDER)
            {
                Transform hidden = block.transform.Find("hidden_block");
                if(hidden != null)
                {
                    SpriteRenderer sr = hidden.GetComponent<SpriteRenderer>();
                    if(sr != null)
                    {
                        sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
                    }
                }
            }
        });
    }

    private void SetAlphaOnLayers(int[] layers, float alpha)
    {
        ForAllTiles((TileView t) =>
        {
            for (int i = 0; i < layers.Length; ++i)
            {
                BlockView bv = t.GetBlockForLayer(layers[i]);
                if (bv != null)
                {
                    bv.SetAlpha(alpha);
                    // Spreadable blocks also fade the sprite renderers of their direct children.
                    if (bv.Model.Type == BlockTypes.SPREADABLE)
                    {
                        for (int j = 0; j < bv.transform.childCount; ++j)
                        {
                            Transform childParticle = bv.transform.GetChild(j);
                            SpriteRenderer childParticleSpriteRenderer = childParticle.GetComponent<SpriteRenderer>();
                            if (childParticleSpriteRenderer != null)
                            {
                                Color newParticleColor = childParticleSpriteRenderer.color;
                                newParticleColor.a = alpha;
                                childParticleSpriteRenderer.color = newParticleColor;
                            }
                        }
                    }
                }

                // For index 6, the gold is shown only at exactly full alpha, so any dimming hides
                // it completely.
                if (layers[i] == 6 && t.MyGold != null)
                {
                    t.MyGold.gameObject.SetActive(alpha == 1.0f);
                }

                // For index 0, tile children whose names contain "timerText" fade their text
                // colour as well.
                if (layers[i] == 0)
                {
                    for (int j = 0; j < t.transform.childCount; ++j)
                    {
                        Transform child = t.transform.GetChild(j);
                        if (child.name.Contains("timerText"))
                        {
                            Color timerColor = child.GetComponent<TextMesh>().color;
                            timerColor.a = alpha;
                            child.GetComponent<TextMesh>().color = timerColor;
                        }
                    }
                }
            }
        });
    }

    /// <summary>
    /// Teardown order: the trophy's own tweens are cancelled before it is destroyed, the current
    /// tutorial is removed, and recorded rainbow effects are destroyed. The last cancel drops every
    /// delayed call keyed on this object, such as the HighlightPath loop, and unsubscribing stops
    /// further model events.
    /// </summary>
    void OnDestroy()
    {
        if(_trophyObject != null)
        {
            LeanTween.cancel(_trophyObject);
            Destroy(_trophyObject);
            _trophyObject = null;
        }

        if(TutorialManager.instance != null)
        {
            TutorialManager.instance.RemoveCurrentTutorial();
        }

        foreach(EffectController e in _rainbowTendrils)
        {
            if(e != null)
            {
                Destroy(e.gameObject);
            }
        }

        foreach (EffectController e in _rainibowImpactEffects)
        {
            if (e != null)
            {
                Destroy(e.gameObject);
            }
        }

        _trophyObject = null;

        LeanTween.cancel(this.gameObject);
        UnregisterForEvents();
    }
}
