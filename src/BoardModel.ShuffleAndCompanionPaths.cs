/*
 * Handles several board-wide jobs for the board model. It resolves a swap of two special blocks by
 * choosing a combined effect from their types and colours. It reshuffles the movable blocks until
 * the board has a legal move and no standing match. At setup it gives colourless blocks colours
 * drawn from a weight table, backing off whenever a colour would complete a match. It also keeps
 * the companion and rival path state. The shuffle and setup code both rely on HasValidMove,
 * MatchExists and the shared active bounds, and ReplaceAnyBlocks calls ReplaceRandomBlocks before
 * it colours its own blocks, so group colours are already on the board when each later block is
 * checked for a match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class BoardModel : MatchFinderBoardContext
{
    /// <summary>
    /// Expects a Hashtable with tiles under "t1"/"t2" and blocks under "b1"/"b2"; any other
    /// argument type makes the cast throw. The if/else chain picks exactly one combo effect, and a
    /// type pair that fits no branch does nothing.
    /// </summary>
    public void ResolveSpecialMatch( object ht )
    {
        var hashtable = (Hashtable)ht;

        var tm1 = (TileModel)hashtable["t1"];
        var tm2 = (TileModel)hashtable["t2"];

        var bm1 = (BlockModel)hashtable["b1"];
        var bm2 = (BlockModel)hashtable["b2"];

        // A missing tile or block in the table ends the call before any block is broken.
        if (bm1 == null || bm2 == null || tm1 == null || tm2 == null) return;

        BlockColors color1 = bm1.Color;
        BlockColors color2 = bm2.Color;

        // If only one block has a colour, the colourless side borrows it, so both
        // ClearAdjacentBlocks calls get a real colour. Example: bm1 NONE and bm2 RED give color1 =
        // color2 = RED. If both are NONE, both stay NONE.
        if (color1 == BlockColors.NONE && color2 != BlockColors.NONE)
        {
            color1 = color2;
        }

        if (color2 == BlockColors.NONE && color1 != BlockColors.NONE)
        {
            color2 = color1;
        }
        
        float animationDelay = 0;

        // Built from the blocks' own colours, not the borrowed ones, so it holds at most two
        // distinct non-NONE colours. RED with RED gives [RED]; NONE with BLUE gives [BLUE].
        List<BlockColors> secondaryColors = new List<BlockColors>();
        if (bm1.Color != BlockColors.NONE)
        {
            secondaryColors.Add(bm1.Color);
        }

        if (bm2.Color != BlockColors.NONE && bm2.Color != bm1.Color)
        {
            secondaryColors.Add(bm2.Color);
        }

        // The rainbow test comes before every other pairing, so a rainbow with any partner type
        // takes this path.
        if (bm1.Type == BlockTypes.RAINBOW || bm2.Type == BlockTypes.RAINBOW)
        {
            float delay = 0f;
            // With two rainbows, both tiles break at once with zero delay, and the double effect
            // is scheduled after the explode delay plus the break delay.
            if (bm1.Type == BlockTypes.RAINBOW && bm2.Type == BlockTypes.RAINBOW)
            {
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                BreakBlock( tm1.X, tm1.Y, 0, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, 0, true, true, null, secondaryColors, null);
                BreakDoubleRainbow( tm1, tm2, GameConfig.instance.Board.DoubleRainbowExplodeDelay + GameConfig.instance.Board.DoubleRainbowBreakDelay, GameConfig.instance.Board.DoubleRainbowCascadeMultiplier, bm1);
            }
            else if (bm1.Type == BlockTypes.RAINBOW && bm2.Type != BlockTypes.RAINBOW)
            {
                // The fusion move duration holds back the clears and breaks until the move
                // finishes. The fusion event gets the non-rainbow tile first.
                animationDelay = GameConfig.instance.Board.BlockFusionMoveDuration;
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                SpecialComboFusionEvent.Invoke( tm2, tm1, 0);
                bm2.Break( animationDelay, true );
                
                // BreakRainbow returns how long its effect runs, and the rainbow block breaks only
                // after that. Example: a move of 0.3 and a returned 1.2 break the rainbow at 1.5.
                delay = BreakRainbow( tm2, bm2, bm1, animationDelay );
                bm1.Break( animationDelay + delay, true );
            }
            else
            {
                // bm2 is rainbow
                animationDelay = GameConfig.instance.Board.BlockFusionMoveDuration;
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                SpecialComboFusionEvent.Invoke( tm1, tm2, 0);
                bm1.Break( animationDelay, true );
                
                delay = BreakRainbow( tm1, bm1, bm2, animationDelay );
                bm2.Break( animationDelay + delay, true );
            }
        }
        else // no rainbow here
        {
            // Any mix of row and column breakers makes a cross centred on the first tile. Both
            // source tiles are broken right away, and the cross runs on its own break and cascade
            // delays.
            if ( (bm1.Type == BlockTypes.ROW_BREAKER || bm1.Type == BlockTypes.COLUMN_BREAKER) && 
                (bm2.Type == BlockTypes.ROW_BREAKER || bm2.Type == BlockTypes.COLUMN_BREAKER) )
            {
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                
                BreakBlock( tm1.X, tm1.Y, 0, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, 0, true, true, null, secondaryColors, null);
                
                float breakDelay = GameConfig.instance.Board.LineLineMatchBreakDelay;
                float cascadeDelay = GameConfig.instance.Board.LineLineMatchCascadeDelay;
                BreakCross(tm1, secondaryColors, breakDelay, cascadeDelay, bm1);
            }
            else if ( ((bm1.Type == BlockTypes.ROW_BREAKER || bm1.Type == BlockTypes.COLUMN_BREAKER) && bm2.Type == BlockTypes.X_BREAKER)  ||
                      ( (bm2.Type == BlockTypes.ROW_BREAKER || bm2.Type == BlockTypes.COLUMN_BREAKER) && bm1.Type == BlockTypes.X_BREAKER) )
            {
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                
                BreakBlock( tm1.X, tm1.Y, 0, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, 0, true, true, null, secondaryColors, null);
                
                float breakDelay = GameConfig.instance.Board.LineXMatchBreakDelay;
                BreakAsterisk(tm1, secondaryColors, breakDelay, bm1);
            }
            else if ( ((bm1.Type == BlockTypes.ROW_BREAKER || bm1.Type == BlockTypes.COLUMN_BREAKER) && bm2.Type == BlockTypes.BOMB_BREAKER)  ||
                      ( (bm2.Type == BlockTypes.ROW_BREAKER || bm2.Type == BlockTypes.COLUMN_BREAKER) && bm1.Type == BlockTypes.BOMB_BREAKER) )
            {
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                
                BreakBlock( tm1.X, tm1.Y, 0, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, 0, true, true, null, secondaryColors, null);
                
                float explodeDelay = GameConfig.instance.Board.LineBombMatchExplosionDelay;
                float actualBreakDelay = GameConfig.instance.Board.LineBombMatchExplosionDuration + GameConfig.instance.Board.LineBombMatchExplosionDelay;
                float cascadeDelay = GameConfig.instance.Board.LineBreakerCascadeDelay;
                BreakCrossBomb(tm1, bm1,bm2, secondaryColors, explodeDelay, actualBreakDelay, cascadeDelay );
            }
            else if ( bm1.Type == BlockTypes.X_BREAKER && bm2.Type == BlockTypes.X_BREAKER )
            {
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                
                BreakBlock( tm1.X, tm1.Y, 0, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, 0, true, true, null, secondaryColors, null);
                
                float breakDelay = GameConfig.instance.Board.XXMatchBreakDelay;
                BreakAsterisk(tm1, secondaryColors, breakDelay, bm1);
            }
            else if ( (bm1.Type == BlockTypes.X_BREAKER && bm2.Type == BlockTypes.BOMB_BREAKER) || 
                      (bm2.Type == BlockTypes.X_BREAKER && bm1.Type == BlockTypes.BOMB_BREAKER) )
            {
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                
                BreakBlock( tm1.X, tm1.Y, 0, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, 0, true, true, null, secondaryColors, null);
                
                float explodeDelay = GameConfig.instance.Board.LineBombMatchExplosionDelay;
                float actualBreakDelay = GameConfig.instance.Board.LineBombMatchExplosionDuration + GameConfig.instance.Board.LineBombMatchExplosionDelay;
                float cascadeDelay = GameConfig.instance.Board.XBreakerCascadeDelay;
                BreakXBomb(tm1, bm1, bm2, secondaryColors, explodeDelay, actualBreakDelay, cascadeDelay);
            }
            else if ( bm1.Type == BlockTypes.BOMB_BREAKER && bm2.Type == BlockTypes.BOMB_BREAKER )
            {
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                
                BreakBlock( tm1.X, tm1.Y, 0, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, 0, true, true, null, secondaryColors, null);
                
                float breakDelay = GameConfig.instance.Board.BombBombMatchFirstDelay;
                float cascadeMultiplier = GameConfig.instance.Board.BombBombMatchCascadeMultiplier;
                BreakDoubleBomb(tm1, bm1,bm2, secondaryColors, breakDelay, cascadeMultiplier, bm1 );
            }
            else if ( bm1.Type == BlockTypes.ROCKET && bm2.Type == BlockTypes.ROW_BREAKER || bm2.Type == BlockTypes.ROCKET && bm1.Type == BlockTypes.ROW_BREAKER )
            {
                animationDelay = GameConfig.instance.Board.BlockFusionMoveDuration;
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                SpecialComboFusionEvent.Invoke( tm1, tm2, 0);
                
                animationDelay += GameConfig.instance.Board.BlockFusionSettleDuration;
                BreakBlock( tm1.X, tm1.Y, animationDelay, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, animationDelay, true, true, null, secondaryColors, null);
                
                
                // BreakRocket gets the non-rocket tile, the rocket block and the partner block,
                // whichever side the rocket was on.
                if (bm1.Type == BlockTypes.ROCKET)
                {
                    BreakRocket( tm2, bm1, secondaryColors, animationDelay, bm2 );
                }
                else
                {
                    BreakRocket( tm1, bm2, secondaryColors, animationDelay, bm1 );
                }
            }
            else if ( bm1.Type == BlockTypes.ROCKET && bm2.Type == BlockTypes.COLUMN_BREAKER || bm2.Type == BlockTypes.ROCKET && bm1.Type == BlockTypes.COLUMN_BREAKER )
            {
                animationDelay = GameConfig.instance.Board.BlockFusionMoveDuration;
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                SpecialComboFusionEvent.Invoke( tm1, tm2, 0);
                
                animationDelay += GameConfig.instance.Board.BlockFusionSettleDuration;
                BreakBlock( tm1.X, tm1.Y, animationDelay, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, animationDelay, true, true, null, secondaryColors, null);
                
                
                if (bm1.Type == BlockTypes.ROCKET)
                {
                    BreakRocket( tm2, bm1, secondaryColors, animationDelay, bm2 );
                }
                else
                {
                    BreakRocket( tm1, bm2, secondaryColors, animationDelay, bm1 );
                }
            }
            else if ( bm1.Type == BlockTypes.ROCKET && bm2.Type == BlockTypes.X_BREAKER || bm2.Type == BlockTypes.ROCKET && bm1.Type == BlockTypes.X_BREAKER )
            {
                animationDelay = GameConfig.instance.Board.BlockFusionMoveDuration;
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                SpecialComboFusionEvent.Invoke( tm1, tm2, 0);
                
                animationDelay += GameConfig.instance.Board.BlockFusionSettleDuration;
                BreakBlock( tm1.X, tm1.Y, animationDelay, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, animationDelay, true, true, null, secondaryColors, null);
                
                
                if (bm1.Type == BlockTypes.ROCKET)
                {
                    BreakRocket( tm2, bm1, secondaryColors, animationDelay, bm2 );
                }
                else
                {
                    BreakRocket( tm1, bm2, secondaryColors, animationDelay, bm1 );
                }
            }
            else if ( bm1.Type == BlockTypes.ROCKET && bm2.Type == BlockTypes.BOMB_BREAKER || bm2.Type == BlockTypes.ROCKET && bm1.Type == BlockTypes.BOMB_BREAKER )
            {
                animationDelay = GameConfig.instance.Board.BlockFusionMoveDuration;
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                SpecialComboFusionEvent.Invoke( tm1, tm2, 0);
                BreakBlock( tm1.X, tm1.Y, animationDelay, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, animationDelay, true, true, null, secondaryColors, null);
                
                animationDelay += GameConfig.instance.Board.BlockFusionSettleDuration;
                if (bm1.Type == BlockTypes.ROCKET)
                {
                    BreakRocket( tm2, bm1, secondaryColors, animationDelay, bm2 );
                }
                else
                {
                    BreakRocket( tm1, bm2, secondaryColors, animationDelay, bm1 );
                }
            }
            else if ( bm1.Type == BlockTypes.ROCKET && bm2.Type == BlockTypes.ROCKET )
            {
                animationDelay = GameConfig.instance.Board.BlockFusionMoveDuration;
                ClearAdjacentBlocks( tm1.X, tm1.Y, null, color1, animationDelay );
                ClearAdjacentBlocks( tm2.X, tm2.Y, null, color2, animationDelay );
                SpecialComboFusionEvent.Invoke( tm1, tm2, 0);
                
                animationDelay += GameConfig.instance.Board.BlockFusionSettleDuration;
                BreakBlock( tm1.X, tm1.Y, animationDelay, true, true, null, secondaryColors, null);
                BreakBlock( tm2.X, tm2.Y, animationDelay, true, true, null, secondaryColors, null);
                
                BreakRocket( tm1, bm1, secondaryColors, animationDelay, null, true );
            }
        }
    }

    // Probably could be more efficient.  Cast a wide net & check first.
    public bool HasValidMove()
    {
        // Walks every cell of the half-open active range and tries all four neighbours. It stops
        // at the first valid swap. A neighbour can fall one step outside the range and is passed
        // to IsValidSwap unchanged.
        bool found = false;
        for ( int i = ActiveMinX; i < ActiveMaxX; i++ )
        {
            // The inner break only leaves the column loop, so this test is what stops the outer
            // loop once a swap is found.
            if ( found ) break;
            for ( int j = ActiveMinY; j < ActiveMaxY; j++ )
            {
                found = IsValidSwap( i, j, i, j + 1 );
                if (found) break;
                found = IsValidSwap( i, j, i + 1, j );
                if ( found ) break;

                found = IsValidSwap( i, j, i, j - 1 );
                if ( found ) break;

                found = IsValidSwap( i, j, i - 1, j );
                if ( found ) break;
            }
        }

        return found;
    }

    public void Shuffle()
    {
        // shuffleSlots and swappableBlocks are parallel lists filled in row-major order: slot k
        // held block k before shuffling. A cell joins only if both its tile and its block allow
        // shuffling.
        bool success = false;
        List<TileModel> shuffleSlots = new List<TileModel>();
        List<BlockModel> swappableBlocks = new List<BlockModel>();
        
        for (int i = ActiveMinY; i < ActiveMaxY; i++)
        {
            for (int j = ActiveMinX; j < ActiveMaxX; j++)
            {
                TileModel tile = GetActiveTile( j, i );
                BlockModel bm = GetSwappableBlock( j, i );
                if ( TileModel.CanShuffleTile(tile) && BlockModel.CanShuffleBlock(bm) )
                {
                    swappableBlocks.Add(bm);
                    shuffleSlots.Add(GetActiveTile(j, i));
                }
            }
        }

        // Up to 10000 tries. The list is permuted in place, so each try starts from the layout of
        // the try before it, not from the original.
        for ( int i = 0; i < 10000; i++ )
        {
            List<BlockModel> newBlocks = shuffleBlock(swappableBlocks);
            // A slot that is null or inactive gets no block on this try.
            for ( int j = 0; j < shuffleSlots.Count; j++ )
            {
                var t = shuffleSlots[j];
                if ( t == null || !t.Active ) continue;
                t.AddBlock(newBlocks[j]);
            }

            // A layout is kept only if a move exists and nothing is already matched. Without the
            // second test, the board could start cascading with no player input.
            if ( HasValidMove() && !MatchExists() )
            {
                success = true;
                break;
            }

            // This check comes after the success test, so it fires only when even the last layout
            // fails. With no in-game view, only the warning is logged.
            if ( i == 9999 )
            {
                Log.Warning(this, "Reached max attempts to shuffle - you probably need to quit" );
                if ( BoardUtil.InGameView != null )
                {
                    TopState = TopBoardState.GAMEOVER;
                    // A null list tells listeners the shuffle failed. A successful shuffle passes
                    // the slot list instead.
                    _shuffleBoardEvent.Invoke( null );
                }
            }
        }

        if ( success )
        {
            // Listeners get the slots in their original order and can read each slot's new block
            // from it.
            _shuffleBoardEvent.Invoke( shuffleSlots );
            
            // The board stays SHIFTING for one second and then accepts moves again. This guards
            // against input while the new layout is being shown.
            MyState = BoardState.SHIFTING;
            LeanTween.delayedCall( BoardUtil.BoardRoot, 1f, delegate ()
            {
                MyState = BoardState.AWAITING_MOVE;
            });
        }
    }

    /// <summary>
    /// Fisher–Yates in place: each index swaps with a random index in [i, Count), because Unity's
    /// int Random.Range excludes its maximum. The returned list is the same instance that was
    /// passed in.
    /// </summary>
    List<BlockModel> shuffleBlock( List<BlockModel> list )
    {
        for ( int i = 0; i < list.Count; i++ )
        {
            var val = list[i];
            var shuffleIndex = Random.Range(i, list.Count);
            list[ i ] = list[ shuffleIndex ];
            list[ shuffleIndex ] = val;
        }

        return list;
    }


    /**
     * Random blocks that have a RandomColorPieceData spawnergroup (created in editor)
     * Color Dictionary Ratio - keys in descending ratio order
     * PoolSize - number of colors to consider
     */
    public void ReplaceRandomBlocks( Dictionary<string, float> ratio,int poolSize)
    {
        // Does nothing when there are no random-colour groups. Each group gets one colour drawn
        // from the weights. If that colour forms a match on any of the group's blocks, the next
        // colour is tried, up to poolSize times.
        if ( RandomColorPieceGroups != null )
        {
            // Each group that settles takes its colour out of the pool for the groups after it, so
            // more groups than colours can leave later groups without a colour.
            if ( poolSize < RandomColorPieceGroups.Keys.Count)
            {
                Log.Error(typeof(BoardModel), "Random color groups exceed number of colors. Might not find a good board!");
            }
            
            // ratioClone collects colours claimed by settled groups, and tempRatio is the working
            // copy for the current group. The caller's ratio is never written to.
            var ratioClone = new Dictionary<string, float>(ratio);
            var tempRatio = new Dictionary<string, float>(ratioClone);
            foreach ( int startingGroupIndex in RandomColorPieceGroups.Keys )
            {
                var group = RandomColorPieceGroups[startingGroupIndex];
                if ( group != null && group.Count > 0 )
                {
                    var hasStableColor = true;
                    var loopCount = 0;
                    var colour = SpawnerModel.GetColorFromRatio( tempRatio );
                    // Zeroing the weight keeps the same colour from being drawn again while this
                    // group is trying.
                    tempRatio[colour.ToString()] = 0;
                    for ( ; loopCount < poolSize; loopCount++ )
                    {
                        hasStableColor = true;
                        for ( int i = 0; i < group.Count; i++ )
                        {
                            if ( IsActiveRange( group[i].x, group[i].y ) )
                            {
                                var bm = GetSwappableBlock( group[i].x, group[i].y );
                                if ( bm != null )
                                {
                                    bm.Color = colour;
                                    // The colour is applied first and then tested, because the
                                    // finder reads the block's current colour. On a match the
                                    // block goes back to NONE and a fresh colour is drawn.
                                    if ( finder.FindSingleMatch( this, bm ) != null )
                                    {
                                        bm.Color = BlockColors.NONE;
                                        colour = SpawnerModel.GetColorFromRatio( tempRatio );
                                        tempRatio[colour.ToString()] = 0;
                                        hasStableColor = false;
                                        break;
                                    }
                                    // A RANDOM placeholder becomes an ordinary MATCH block once it
                                    // holds a colour that makes no match.
                                    if ( bm.Type == BlockTypes.RANDOM )
                                    {
                                        bm.Type = BlockTypes.MATCH;
                                    }
                                }
                                else
                                {
                                    // With no swappable block on the cell, a stationary
                                    // MINI_AMULET there takes the group colour without any match
                                    // check.
                                    bm = GetTile( group[i].x, group[i].y ).GetStationaryBlock();
                                    if ( bm != null && bm.Type == BlockTypes.MINI_AMULET )
                                    {
                                        bm.Color = colour;
                                    }
                                }
                            }
                        }

                        // On success the working weights are rebuilt from ratioClone and this
                        // colour is zeroed in them.
                        if (hasStableColor)
                        {
                            tempRatio = new Dictionary<string, float>(ratioClone);
                            // ensure colour isn't used later
                            tempRatio[colour.ToString()] = 0;
                            
                            break;
                        }
                    }

                    // When every try fails, ratioClone is left as it was, so later groups may
                    // still use the colours this group tried.
                    if ( !hasStableColor )
                    {
                        Log.Warning(this, "Cannot get a stable startup board, try reconfiurating the Shades!");
                    }
                    else
                    {
                        //repopulate ration with stable color
                        ratioClone[colour.ToString()] = 0;
                        // Rebuilding here means the next group draws only colours no earlier group
                        // settled on. Example: {red .5, blue .3, green .2} with the first group on
                        // red leaves blue and green for the second.
                        tempRatio = new Dictionary<string, float>(ratioClone);
                    }
                }
            }
        }
    }

    public void ReplaceAnyBlocks(Dictionary<string,float> ratio)
    {
        // Gathers swappable "any" blocks that can be changed, meaning Properties[2] is false, for
        // the backtracking pass below. Hidden blocks inside block hiders and replaceable
        // stationary blocks are coloured straight from the weights, with no match check.
        List<BlockModel> anyBlockCheckList = new List<BlockModel>();
        for ( int i = ActiveMinY; i < ActiveMaxY; i++ )
        {
            for ( int j = ActiveMinX; j < ActiveMaxX; j++ )
            {
                BlockModel bm = GetSwappableBlock( j, i );
                if ( bm != null && IsAnyBlock(bm) && !bm.Properties[2] )
                {
                    anyBlockCheckList.Add( bm );
                }
                else if ( bm != null && bm.Type == BlockTypes.BLOCK_HIDER )
                {
                    var blockHider = bm as BlockHiderModel;
                    if ( blockHider != null && IsAnyBlock( blockHider.HiddenBlock ) )
                    {
                        blockHider.HiddenBlock.Color = SpawnerModel.GetColorFromRatio( ratio );
                    }
                }

                BlockModel bmStat = GetActiveTile( j, i ).GetStationaryBlock();
                if ( IsReplaceableStationaryBlock( bmStat ) )
                {
                    bmStat.Color = SpawnerModel.GetColorFromRatio( ratio );
                }
            }
        }

        // Counts colours with positive weight: {red .5, blue 0, green .5} gives 2. This count
        // limits how many draws each block gets.
        var poolSize = 0;
        foreach (float value in ratio.Values)
        {
            float v = (float)value;
            if (v > 0)
            {
                poolSize++;
            }
        }

        // Group colours go down before any-blocks, so matches that involve them are seen when the
        // any-blocks are checked.
        ReplaceRandomBlocks( ratio, poolSize );

        var anyCheckLoop = 0;
        Dictionary<string, float> anyCheckCacheRatio = null;
        var anyCheckCacheLimit = 0;
        
        var tempRatio = new Dictionary<string, float>(ratio);
        var colorLimit = poolSize;
        // The index moves by hand so the loop can step back. Each block draws up to colorLimit
        // colours and zeroes each one that is rejected.
        for ( int i = 0; i < anyBlockCheckList.Count; )
        {
            var bm = anyBlockCheckList[i];
            bool colorFound = false;
            
            for ( int j = 0; j < colorLimit; j++ )
            {
                var colour = SpawnerModel.GetColorFromRatio( tempRatio );
                bm.Color = colour;
                if ( finder.FindSingleMatch( this, bm ) == null )
                {
                    // The cache points to the same dictionary the draws just used, so it holds
                    // this block's rejected colours plus its chosen one at zero. The limit is one
                    // less than the limit in force.
                    anyCheckCacheRatio = tempRatio;
                    anyCheckCacheRatio[colour.ToString()] = 0;
                
                    anyCheckCacheLimit = colorLimit - 1;
                    colorFound = true;
                    anyCheckLoop = 0;
                    // The next block starts from the full weights and the full pool again.
                    tempRatio = new Dictionary<string, float>(ratio);
                    colorLimit = poolSize;
                    break;
                }
                bm.Color = BlockColors.NONE;
                tempRatio[colour.ToString()] = 0;
            }
            if ( !colorFound )
            {
                // anyCheckLoop counts failures in a row and resets on any success. After a second
                // failure in a row, the pass gives up.
                anyCheckLoop++;
                if ( anyCheckLoop > 1 )
                {
                    Log.Warning( this,"Unable to generate a stable initial board! Please fix if this is not intended!" + 
                                      $"Block at {anyBlockCheckList[i+1].X}, {anyBlockCheckList[i+1].Y} cannot have a stable color");
                    break;
                }

                // The first block has nothing earlier to step back to, so a failure there ends the
                // pass.
                if ( i == 0 )
                {
                    Log.Warning( this,"Unable to generate a stable initial board! Please fix if this is not intended!" +
                                      $"Block at {anyBlockCheckList[i].X}, {anyBlockCheckList[i].Y} cannot have a stable color" );
                    break;
                }

                // Goes back to the previous block and redraws it from its cached weights. Its
                // earlier choice is zeroed there, so it must take a different colour, which may
                // free the block that failed.
                i--;

                tempRatio = anyCheckCacheRatio;
                colorLimit = anyCheckCacheLimit;
            }
            else
            {
                i++;
            }
        }

        // If the final board has no move or already holds a match, every collected any-block goes
        // back to NONE and the whole method runs again. That includes another run of
        // ReplaceRandomBlocks.
        if ( !HasValidMove() || MatchExists() )
        {
            for (int i = 0; i < anyBlockCheckList.Count; i++)
            {
                anyBlockCheckList[i].Color=BlockColors.NONE;
            }
            ReplaceAnyBlocks( ratio );
        }
    }


    /// <summary>
    /// "Any" blocks are colourless blocks of ordinary types. Rainbow, dropdown, flan, random and
    /// block-hider types are left out; hiders are handled through their hidden block.
    /// </summary>
    public static bool IsAnyBlock(BlockModel bm)
    {
        return bm != null && bm.Color == BlockColors.NONE && 
               bm.Type != BlockTypes.RAINBOW && 
               bm.Type != BlockTypes.DROPDOWN && 
               bm.Type != BlockTypes.FLAN &&
               bm.Type != BlockTypes.RANDOM &&
               bm.Type !=  BlockTypes.BLOCK_HIDER;
    }

    /// <summary>
    /// Only colourless MINI_AMULET or STATIONARY_COLOR_BLOCK blocks whose Properties[2] is false
    /// get a drawn colour.
    /// </summary>
    public static bool IsReplaceableStationaryBlock( BlockModel bm )
    {
        return bm != null && (bm.Type == BlockTypes.MINI_AMULET || bm.Type == BlockTypes.STATIONARY_COLOR_BLOCK) && !bm.Properties[2] && bm.Color == BlockColors.NONE;
    }
    
    
    
        // COMPANION STUFF

    private event AdvanceCompanionHandler _advanceCompanion;
    /// <summary>
    /// These add/remove pairs wrap private multicast events. Registering a handler twice adds it
    /// twice, and each unregister removes one occurrence.
    /// </summary>
    public void RegisterForAdvanceCompanionEvent( AdvanceCompanionHandler handler )
    {
        _advanceCompanion += handler;
    }

    public void UnregisterForAdvanceCompanionEvent( AdvanceCompanionHandler handler )
    {
        _advanceCompanion -= handler;
    }
    
    private event AdvanceRivalHandler _advanceRival;
    /// <summary>
    /// Same add/remove pattern as the companion event, for the rival advance handlers.
    /// </summary>
    public void RegisterForAdvanceRivalEvent( AdvanceRivalHandler handler )
    {
        _advanceRival += handler;
    }

    public void UnregisterForAdvanceRivalEvent( AdvanceRivalHandler handler )
    {
        _advanceRival -= handler;
    }
    
    
    private event CompanionAnimationHandler _companionAnimation;
    /// <summary>
    /// Same add/remove pattern, for the companion animation handlers.
    /// </summary>
    public void RegisterForCompanionPlayAnimation( CompanionAnimationHandler handler )
    {
        _companionAnimation += handler;
    }

    public void UnregisterForCompanionPlayAnimation( CompanionAnimationHandler handler )
    {
        _companionAnimation -= handler;
    }
    
    private event RivalAnimationHandler _rivalAnimation;
    /// <summary>
    /// Same add/remove pattern, for the rival animation handlers.
    /// </summary>
    public void RegisterForRivalPlayAnimation( RivalAnimationHandler handler )
    {
        _rivalAnimation += handler;
    }

    public void UnregisterForRivalPlayAnimation( RivalAnimationHandler handler )
    {
        _rivalAnimation -= handler;
    }

    public int PathStepsRemaining
    {
        get
        {
            // Steps between the companion's index and the last path tile. A five-tile path at
            // index 1 leaves 3; an empty path gives a negative number.
            return CompanionPath.Count - 1 - CompanionIndex;
        }
    }

    /// <summary>
    /// Resets both runners' indices and flags, then sets up whichever paths are non-empty. If both
    /// exist, the rival setup runs last, so the mode ends as RACE.
    /// </summary>
    public void InitCompanionMode( bool lastFocal = true )
    {
        CompanionIndex = 0;
        CompanionExitReached = false;
        CompanionModeActive = false;

        RivalIndex = 0;
        RivalExitReached = false;
        RivalModeActive = false;
        
        if(CurrentPathForFocalPoint != null && CurrentPathForFocalPoint.Count> 0)
        {
            MyCompanionMode = CompanionMode.PATH;
            CompanionModeActive = true;
            // The start tile gets the companion block before its normal block is removed. This
            // reads from CurrentPathForFocalPoint, not from CompanionPath.
            TileModel tm = GetActiveTile(CurrentPathForFocalPoint[0].x, CurrentPathForFocalPoint[0].y);
            tm.SetCompanionBlock(GameResourceManager.instance.GetBlockModel("companion"));
            tm.RemoveBlock();
            
            if ( lastFocal )
            {
                // The guard stops index Count-2 from becoming -1. With a one-tile path, tm3 is the
                // start tile itself, so a non-infinite path puts the brick on the companion's own
                // tile.
                if ( CurrentPathForFocalPoint.Count>1 )
                {
                    TileModel tm2 = GetActiveTile(CurrentPathForFocalPoint[CurrentPathForFocalPoint.Count - 2].x, CurrentPathForFocalPoint[CurrentPathForFocalPoint.Count - 2].y);
                    tm2.RemoveInvisibleBrick();
                }
              
                TileModel tm3 = GetActiveTile(CurrentPathForFocalPoint[CurrentPathForFocalPoint.Count - 1].x, CurrentPathForFocalPoint[CurrentPathForFocalPoint.Count - 1].y);

                
                
                // An infinite path keeps its end tile open. Otherwise the end tile is emptied and
                // gets an invisible brick.
                if ( IsInfinitePath )
                {
                    tm3.RemoveInvisibleBrick();
                }
                else
                {
                    tm3.RemoveBlock();
                    tm3.AddInvisibleBrick();   
                }   
            }
        }

        if(CurrentRivalPathForFocalPoint!= null && CurrentRivalPathForFocalPoint.Count > 0)
        {
            RivalModeActive = true;
            MyCompanionMode = CompanionMode.RACE;
            
            TileModel tm = GetActiveTile(CurrentRivalPathForFocalPoint[0].x, CurrentRivalPathForFocalPoint[0].y);
            tm.SetCompanionBlock(GameResourceManager.instance.GetBlockModel("rival"));
            tm.RemoveBlock();
            
            if ( lastFocal )
            {
                if ( CurrentRivalPathForFocalPoint.Count>1 )
                {
                    TileModel tm2 = GetActiveTile(CurrentRivalPathForFocalPoint[CurrentRivalPathForFocalPoint.Count - 2].x, CurrentRivalPathForFocalPoint[CurrentRivalPathForFocalPoint.Count - 2].y);
                    tm2.RemoveInvisibleBrick();
                }
              
                TileModel tm3 = GetActiveTile(CurrentRivalPathForFocalPoint[CurrentRivalPathForFocalPoint.Count - 1].x, CurrentRivalPathForFocalPoint[CurrentRivalPathForFocalPoint.Count - 1].y);
                
                // The rival's end tile always gets the brick; there is no infinite-path case here.
                tm3.RemoveBlock();
                tm3.AddInvisibleBrick();   
                  
            }
        }

        // Without an active companion path, even in a rival-only race, every spawner drops its
        // ShoeMgr.
        if ( !CompanionModeActive )
        {
            for ( int i = 0; i < SpawnersOnBoard.Count; i++ )
            {
                SpawnersOnBoard[i].ShoeMgr = null;
            }
        }
    }

    public void AddTileCompanionToPath( TileModel tm)
    {
        AddTileToPath(tm, CompanionPath);
    }

    public void AddTileRivalToPath( TileModel tm )
    {
        AddTileToPath( tm, RivalPath );
    }

    /// <summary>
    /// Appends the tile's coordinates only if they are not already there. The flag named newTile is
    /// set when the tile was already found, so duplicates are skipped. A null tile or path is
    /// ignored.
    /// </summary>
    public void AddTileToPath(TileModel tm, List<Vector2Int> path)
    {
        if ( path != null && tm != null )
        {
            bool newTile = false;
            
            for(int i = path.Count-1; i>=0; i--)
            {
                var t = path[i];
                if ( t.x == tm.X && t.y == tm.Y )
                {
                    newTile = true;
                }
            }

            if ( !newTile )
            {
                path.Add(new Vector2Int( tm.X, tm.Y ));
            }
        }
    }

    public void SetRivalExtraMoves(int moves)
    {
        // Clears the rival's exit flag and switches on extra-moves mode. Listeners get the new
        // move count and how many swaps remain before the rival moves.
        RivalExitReached = false;
        IsInExtraMovesMode = true;
        ExtraMoveCount = moves;
        RivalAddExtraMovesEvent.Invoke(ExtraMoveCount, GetSwapsUntilRivalMove());
    }
    
    public void RemoveTileFromCompanionPath( TileModel tm)
    {
        RemoveTileFromPath( tm, CompanionPath );
    }

    public void RemoveTileFromRivalPath( TileModel tm )
    {
        RemoveTileFromPath( tm, RivalPath );
    }

    /// <summary>
    /// Handles three cases. Removing the head also drops the companion block. Removing the tail
    /// just drops that entry. A middle tile cuts the path from its last occurrence to the end. A
    /// one-element path always matches the head case.
    /// </summary>
    public void RemoveTileFromPath( TileModel tm, List<Vector2Int> path )
    {
        if ( tm != null && path != null && path.Count > 0 )
        {
            // first element
            if ( tm.X == path[0].x && tm.Y == path[0].y )
            {
                tm.RemoveCompanionBlock();
                tm.RemoveInvisibleBrick();
                path.RemoveAt(0);
            }
            else if ( tm.X == path[path.Count - 1].x && tm.Y == path[path.Count - 1].y )
            {
                // last element has been removed
                tm.RemoveInvisibleBrick();
                path.RemoveAt(path.Count-1);
            }
            else
            {
                // Searches from the end, so if coordinates repeat, the last occurrence sets the
                // cut point.
                int fromIndex = -1;
                for (int i = path.Count-1; i >=0; i--)
                {
                    var t = path[i];
                    if ( t.x == tm.X && t.y == tm.Y )
                    {
                        fromIndex = i;
                        break;
                    }
                }

                var lastEl = path[path.Count - 1];
                var currLastEl = GetActiveTile(lastEl.x, lastEl.y);
                if(currLastEl != null)
                {
                    // The brick comes off the current tail tile even when the tile is not in the
                    // path and nothing is cut.
                    currLastEl.RemoveInvisibleBrick();
                }

                if ( fromIndex != -1 )
                {
                    // Example: [A,B,C,D] with B removed becomes [A]; B and every tile after it are
                    // dropped.
                    path.RemoveRange( fromIndex, ( path.Count - fromIndex ) );
                }
            }
        }
    }

    public void BreakShoe()
    {
        // Each broken shoe gives the companion one more step and lowers the manager's on-board
        // count if a manager is set.
        StepsLeft++;
        if ( ShoeMgr != null )
        {
            --ShoeMgr.OnBoard;
        }
    }
    
    public bool CompanionCanWalk()
    {
        // && short-circuits, so the focal path's Count is read only when the companion mode is
        // active. With 4 tiles, index 2 can walk and index 3, the last tile, cannot.
        bool walk = false;
        if ( StepsLeft > 0 && CompanionModeActive && CompanionIndex < CurrentPathForFocalPoint.Count-1)
        {
            walk = true;
        }

        return walk;
    }
}
