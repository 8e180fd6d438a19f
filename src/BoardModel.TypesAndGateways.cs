using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Match3;
                
/// <summary>
/// Describes the board with block and tile data
/// </summary>                
public partial class BoardModel : MatchFinderBoardContext
{
    public delegate void OnSpawnLoots(TileModel origin, BlockModel[] blocks, TileModel[] dests, float delay = 0f);
    public delegate void SpawnBlockFromMatchEventHandler(BlockModel bm);
    public delegate void SwapEventHandler(int x1, int y1, int x2, int y2);
    public delegate void TrophyMoveEventHandler(bool isRival);
    public delegate void AddMovesEventHandler(int n);
    public delegate void BlockBreakEventHandler(TileModel tm, BlockModel bm, bool ignoreEffect = false, float delay = 0.0f);
    public delegate void HatchSpreaderEventHandler(TileModel origin);
    public delegate void FireRocketHandler(TileModel t1, TileModel t2, BlockModel bm, float delay = 0.0f);
    public delegate void CascadeFinishedHandler(int counter);
    public delegate void MatchComboEventHandler(MatchCombo combo);
    public delegate void ShuffleBoardHandler(List<TileModel> tiles);
    public delegate void MoveSpreaderEventHandler(TileModel origin, TileModel destination, int layer);
    public delegate void AnimateBlocksFallingEventHandler();
    public delegate void BalanceDoneHandler();
    public delegate void AdjacentBuilderHandler(List<AdjacentBuilderModel> adjacentBlocks);
    public delegate void HintSwapHandler(Hint hint);
    public delegate void AdvanceRivalHandler(List<Vector2Int> path, int x1, int y1, int x2, int y2, int stepsLeft, bool blocked = false);
    public delegate void CompanionAnimationHandler(string animName);
    public delegate void RivalAnimationHandler(string animName);
    public delegate void AdvanceCompanionHandler(List<Vector2Int> path, int x1, int y1, int x2, int y2, int stepsLeft, bool blocked = false);
    public delegate void BoardStateEventHandler(BoardState state);
    public delegate void TileOp(TileModel tile);
    public delegate void StunRivalEventHandler(int x, int y, int rx, int ry);
    public delegate void MovingContainerJump(TileModel origin, TileModel destination);
    public delegate void DestroyLargeBlockHandler(LargeObstacleModel obstacle, float delay = 0);
    // Dropdown collect
    public delegate void CollectPopsicleHandler();
    public delegate void HintDisabledEventHandler(BoardModel.HintState state);
    public delegate void ConveyorShiftEventHandler(List<Vector2Int> cycle);
    private delegate void SpawnerMapMethod(SpawnerModel spawner);
    public enum Direction { UP, DOWN, LEFT, RIGHT, NONE }
    public enum BoardState
    {
        AWAITING_MOVE,              // The board is currently idle waiting for the player to make a move.
        SWAPPING,                   // The board is currently processing a player's move.
        REDUCING,                   // The board is currently processing layer 1 block reductions.
        BALANCING_SWAP_LAYER,       // The board is auto rebalancing blocks on layer 2.
        SHIFTING,                   // The board is currently shifting all blocks from above.
        USING_BOOSTER               // The board is currently using a post-game boost like bonus moves.
    }
    public enum CompanionMode
    {
        NONE,
        PATH,
        RACE
    }
    public enum TopBoardState
    {
        LOADING,
        PLAYABLE,
        GAMEOVER,
        UNPLAYABLE
    }
    public enum HintState
    {
        HINT_PAUSED,
        HINT_WAITING,
        HINT_IN_PROGRESS,
        HINT_CYCLING,
        BETWEEN_HINTS
    }
    private enum MoveState
    {
        DOWN,
        LEFT,
        RIGHT
    }
    public enum PostSwapActionsState
    {
        READY,
        CONVEYING,
        MOVE_LOCKS,
        MOVE_OBSTACLES,
        ADJACENT_BUILDERS,
        ZOOM_CLOUDS,
        SPREAD_VINES,
        COVER_CANNONS
    }
    public enum RocketTargetType
    {
        WAFFLE_OBSTACLE,
        WAFFLE_MATCH_OBJ,
        WAFFLE_EMPTY,
        COVER_OBSTACLE,
        COVER_MATCH_OBJ,
        COVER_EMPTY,
        HIPPO,
        SNOW,
        ROTATERS,
        SHOES,
        CHOCOLATE,
        CHOCOLATE_PATH,
        STONE,
        STONE_PATH,
        CAGE,
        CAGE_PATH,
        FLAN,
        FLAN_PATH,
        MYSTERY,
        GENERATOR,
        GENERATOR_LARGE,
        PLUS_MOVES_STUN,
        BREAKERS,
        GOO,
        VALID
    }
    public enum SpecialMatchType
    {
        NONE,
        CROSS,
        ASTERISK,
        BOMB_CROSS,
        BOMB_X,
        DOUBLE_X,
        DOUBLE_BOMB,
        RAINBOW_BREAK,
        RAINBOW_MORPH,
        DOUBLE_RAINBOW
    }

    // cached block value for rainbow targets
    public struct RainbowBlockBreakData
    {
        public BlockModel blockModel;
        public float breakDelay;
    }

    public struct BoosterRainbowJumpData
    {
        public TileModel sourceTile;
        public TileModel destinationTile;

        // used for the breaking location of rainbow break
        public float jumpDuration;
        public float jumpHeight;
        public List<TileModel> activationTiles;
    }

    public struct RocketAndDelay
    {
        public RocketBreakerModel Rocket;
        public float Delay;
        public bool IgnoreEffect;

        public RocketAndDelay(RocketBreakerModel rocket, float delay, bool ignoreEffect)
        {
            Rocket = rocket;
            Delay = delay;
            IgnoreEffect = ignoreEffect;
        }
    }

    public class CustomPriorityComparer : IEqualityComparer<RocketTargetType>
    {
        public bool Equals(RocketTargetType x, RocketTargetType y)
        {
            return x == y;
        }

        public int GetHashCode(RocketTargetType obj)
        {
            return obj.GetHashCode();
        }
    }

    /// <summary>
    /// Runs after the player continues a level. With play-on items to apply, the board is locked
    /// while they animate. Otherwise the board goes straight back to awaiting a move.
    /// </summary>
    public void OutOfLivesContinueActions()
    {
        // add the beginning of the play on inventory just to ensure we don't drop it if we didn't add an out of actions actions we aren't sure are there
        if (DesperationManager.IsActive() && MyCompanionMode == BoardModel.CompanionMode.RACE)
        {
            // In race mode the extra moves go first in the inventory, so the count below is never
            // zero in that case.
            GameManager.PlayOnInventory.Insert(0, PregameItemType.PostGameMoves);
        }

        if (DesperationManager.IsActive() && GameManager.PlayOnInventory.Count > 0)
        {
            MyState = BoardState.USING_BOOSTER;
            TopState = TopBoardState.UNPLAYABLE;
            // The wait grows with the number of items. For example, 3 items with a cascade step of
            // 0.2 give 0.6 plus the icon move, the booster cascade and a fixed 0.5 seconds.
            float delayTime = GameConfig.instance.UI.ExtraRewardPlayOnRewardCascade * GameManager.PlayOnInventory.Count + GameConfig.instance.UI.ExtraRewardPlayOnIconMoveDuration + GameConfig.instance.UI.ExtraRewardBoosterRewardCascade + 0.5f;

            if (this.MyCompanionMode != CompanionMode.RACE)
            {
                // extra time for out of moves purchase
                delayTime += GameConfig.instance.UI.OutOfMovesPurchaseMovesDuration;
            }

            LeanTween.delayedCall(BoardUtil.BoardRoot, delayTime, () =>
            {
                // The board may be gone by the time the delayed call fires, so nothing is touched
                // in that case.
                if (this != null)
                {
                    // The same list object is passed in, so it must be applied before it is
                    // cleared; clearing first would hand over an empty list.
                    DoOutOfLivesActionsToBoard(GameManager.PlayOnInventory);
                    GameManager.PlayOnInventory.Clear();
                    // The board stays unplayable for a further fixed 4.5 seconds while the applied
                    // items play out.
                    LeanTween.delayedCall(BoardUtil.BoardRoot, 4.5f, () =>
                    {
                        if (this != null)
                        {
                            TopState = TopBoardState.PLAYABLE;
                            MyState = BoardState.AWAITING_MOVE;
                        }
                    });
                }
            });
        }
        else
        {
            // Nothing to apply, so play resumes at once.
            MyState = BoardState.AWAITING_MOVE;
            TopState = TopBoardState.PLAYABLE;
        }
    }

    #region Active gateway functions
    public List<GatewayModel> Gateways { 
        get { return _gateways; }
        set { _gateways = value; }
    }

    /// <summary>
    /// Starts with an empty list; after DeactivateGateways the property is null instead, and
    /// callers must allow for both.
    /// </summary>
    private void initGatewayData()
    {
        _gateways = new List<GatewayModel>();
    }

    /// <summary>
    /// Check if evey gateway should shrink after a swap
    /// Return true if any gateway warped in a match
    /// </summary>
    public bool TriggerGatewayWarps() 
    {
        bool somethingWarped = false;

        if (Gateways != null)
        {
            // Walks backwards so removing a null entry does not skip the next gateway.
            for(int i = Gateways.Count - 1; i >= 0; i--)
            {
                GatewayModel gateway = Gateways[i];
                if (gateway != null)
                {
                    // WarpIn is called before the OR, so every gateway warps even after an earlier
                    // one already has.
                    somethingWarped = gateway.WarpIn() || somethingWarped;
                    if (somethingWarped)
                    {
                        // Once any gateway has warped, this is set again for each later gateway
                        // too, whether or not that one warped.
                        maxDelay = 0.5f; // is set to 0.5 because the matches won't begin until that delay, doubt more than one gateway will be in a single match anyway, but it's something to expand upon when it's necessary
                    }
                } else
                {
                    Gateways.RemoveAt(i);
                }
            }
        }

        return somethingWarped;
    }

    /// <summary>
    /// Removes all gateways from board
    /// </summary>
    public void DeactivateGateways()
    {
        if (Gateways != null)
        {
            for(int i = Gateways.Count - 1; i >= 0; i--)
            {
                Gateways[i] = null;
            }
            // Gateways is null from here on; TriggerGatewayWarps treats that as no gateways.
            Gateways = null;
        }
    }
    #endregion

    #region Loot Box Functions
    /// <summary>
    /// Render Chest Loot Dispensors 
    /// </summary>
    /// <returns></returns>
    public bool SpreadLootFromGenerators()
    {
        bool spread = false;
        if (GeneratorBlocks != null)
        {
            for (int i = 0; i < GeneratorBlocks.Count; i++)
            {
                // DropLoot runs on every generator; the result is true if at least one of them
                // dropped loot.
                spread = GeneratorBlocks[i].DropLoot() ? true : spread;
            }
        }
        return spread;
    }

    /// <summary>
    /// Unbox a mystery and generate a reward or a penalty based on the wrapped flag
    /// </summary>
    /// <param name="block">The mystery box block model</param>
    /// <param name="reward">Is the mystery box a reward or a penalty?</param>
    public void UnboxMystery(BlockModel block, bool reward)
    {
        if (LootPools != null)
        {
            TileModel tile = this.GetActiveTile(block.X, block.Y);
            BlockModel result = null;
            List<BlockValuePair> selectedPool = null;

            //Determine is the block is a reward or a penalty
            if (reward)
            {
                // Pools are looked up by the board's reward and penalty ids, and both draws are
                // weighted by ColorRatios.
                selectedPool = LootPools[this.RewardPoolId];
                result = SelectRandomLoot(selectedPool, ColorRatios);
            }
            else
            {
                selectedPool = LootPools[this.PenaltyPoolId];
                result = SelectRandomLoot(selectedPool, ColorRatios);
            }

            //Null checking
            if (result != null)
            {
                // The loot takes layer 0 of the box's tile, cannot be broken and is held in
                // FrozenBlocks.
                tile.ReplaceBlock(0, result);
                result.Breakable = false;
                FrozenBlocks.Add(result);
            }
        }

        //Regardless of whether or not the swap succeeded, remove it from timed blocks.
        TimedBlocks.Remove((TimedBlockModel)(block as MysteryBoxModel));
    }
    #endregion

    #region timers
    /// <summary>
    /// Ticks all timed blocks and removes elements if necessary.
    /// </summary>
    private void TickAllTimedBlocks()
    {
        // Walks backwards so entries can be removed during the pass.
        for (int i = TimedBlocks.Count - 1; i >= 0; i--)
        {
            // Null entries and timers at zero or below are dropped. An inactive timer is only
            // switched on here, so a block first ticks on the call after it was added.
            if(TimedBlocks[i] == null || TimedBlocks[i].GetTimerTickCount() <= 0) TimedBlocks.RemoveAt(i);
            else if (TimedBlocks[i].TimerActive) TimedBlocks[i].TimerTick();
            else TimedBlocks[i].TimerActive = true;
        }
    }

    /// <summary>
    /// handle the timer code for blocks
    /// </summary>
    /// <param name="block"></param>
    private void OnTimeExpire(BlockModel block)
    {
        BlockTypes type = block.Type;
        switch (type)
        {
            // A mystery box whose time runs out always opens as a penalty.
            case BlockTypes.MYSTERY_BOX:
                this.UnboxMystery(block, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// add the block to the list
    /// </summary>
    /// <param name="tbm"></param>
    private void OnTimedBlockSpawned(TimedBlockModel tbm)
    {
        if (tbm != null) TimedBlocks.Add(tbm);
    }

    /// <summary>
    /// create the delegate and clear out the timermanager of timed blocks
    /// </summary>
    public void InitTimedBlockManagerData()
    {
        // Reuses the existing list when there is one, and empties it either way.
        if(TimedBlocks == null) TimedBlocks = new List<TimedBlockModel>();

        TimedBlocks.Clear();
    }

    #endregion

    #region Alternators
    public List<AlternatorModel> ActiveAlternators;

    /// <summary>
    /// Switches the alternator on; it stays listed until it breaks.
    /// </summary>
    public void ActivateAlternator(AlternatorModel alternator)
    {
        if (ActiveAlternators == null) ActiveAlternators = new List<AlternatorModel>();
        if (!ActiveAlternators.Contains(alternator))
        {
            ActiveAlternators.Add(alternator);
            alternator.Active = true;
        }
    }
    #endregion
    public struct PregameActionData
    {
        public IPregameStrategy action;
        public TileModel tile;
    }
}
