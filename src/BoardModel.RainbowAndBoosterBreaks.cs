/*
 * Implements the board's rainbow, combo and booster clears by scheduling block breaks with
 * per-tile delays so they play out as timed cascades. Rainbow methods collect matchable blocks of
 * one color, skipping tiles held by a spreadable container, then break them or convert them into
 * power-ups. Combo methods such as cross, asterisk and the bomb pairs fire a combo sound, delegate
 * to row, column, diagonal or bomb sweeps, and pass the returned delay arrays to a view event.
 * ApplyBoosterAt is the entry point for boosters and switches the board state before any booster
 * work. Delays are measured from the call, so events, spawns and breaks line up by adding
 * configured durations.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public partial class BoardModel : MatchFinderBoardContext
{
	/// <summary>
	/// Searches the whole active rectangle for blocks of the same color as blockType.
	/// </summary>
	private List<BlockModel> GetRainbowBlocks(BlockModel blockType)
	{
		List<BlockModel> result = GetRainbowBlocksFromRange(this.ActiveMinX, this.ActiveMinY, this.ActiveMaxX, this.ActiveMaxY, blockType);
		return result;
	}
	
	/// <summary>
	/// Bounds are clamped into the active area and both ends are inclusive, so a range of 2..4
	/// visits three columns. Only a tile's swappable block is tested, and its type is ignored, so
	/// power-ups of the right color count too.
	/// </summary>
	private List<BlockModel> GetRainbowBlocksFromRange(int minX, int minY, int maxX, int maxY, BlockModel blockType)
	{
		List<BlockModel> result = new List<BlockModel>();
		
		for (int y=Mathf.Max(this.ActiveMinY, minY); y <= Mathf.Min(this.ActiveMaxY, maxY); ++y)
		{
			for (int x=Mathf.Max(this.ActiveMinX, minX); x <= Mathf.Min(this.ActiveMaxX, maxX); ++x)
			{
				TileModel tm = this.GetActiveTile(x, y);
				if (tm!=null)
				{	
					BlockModel block = tm.SwappableBlock();
					bool isSpreadBlocked = false;
					// A tile whose container block is SPREADABLE is never collected, even if the
					// block under it matches.
					if (tm.ContainerBlock() != null && tm.ContainerBlock().Type == BlockTypes.SPREADABLE) 
					{
						isSpreadBlocked = true;
					}
					
					if (block!=null && block.Matchable && block.Color==blockType.Color && !isSpreadBlocked)
					{
						result.Add(block);
					}
				}
			}
		}		
		
		return result;	
	}
	
	/// <summary>
	/// Returns one RainbowBlockBreakData per input block, in input order. breakDelay advances by
	/// cascadeDelay and spawnDelay by spawnInterval after each block, so later blocks break and
	/// spawn later.
	/// </summary>
	private List<RainbowBlockBreakData> BreakRainbowBlocks(List<BlockModel> blocks, BlockModel blockType, BlockModel breaker = null, float breakDelay = 0.0f, float spawnDelay = 0.0f, bool miniAmulet = false)
	{
		float cascadeDelay = GameConfig.instance.Board.RainbowBreakCascadeDelay;
		float spawnInterval = GameConfig.instance.Board.RainbowTendrilCascadeDelay;
		if (miniAmulet)
		{
			// Mini amulet rainbows use their own tendril spacing; the break cascade spacing is
			// unchanged.
			spawnInterval = GameConfig.instance.Board.MiniAmuletRainbowTendrilCascadeDelay;
		}
        // Kept so the power-up branch can place each break on an eased curve measured from the
        // first delay, not from the running linear delay.
        float initialBreakDelay = breakDelay;
		List<RainbowBlockBreakData> breakDelays = new List<RainbowBlockBreakData>();
		for (int i = 0; i < blocks.Count; ++i)
		{
			int x = blocks[i].X;
			int y = blocks[i].Y;
			
			RainbowBlockBreakData rbbd = new RainbowBlockBreakData ();
			rbbd.blockModel = blocks [i];
			TileModel tm = GetActiveTile(x,y);
			// A caged block only breaks its tile; no impact event is raised and no neighbours are
			// cleared.
			if (tm.HasCage())
			{
				tm.Break(breakDelay, true);
                rbbd.breakDelay = breakDelay;
			}
			else if (blockType.Type == BlockTypes.MATCH || blockType.Type == BlockTypes.SHOE) 
			{
				rbbd.breakDelay = breakDelay;

				Vector3 offset_from_mouse = Vector3.zero;
				if(breaker != null)
				{
					// Offset is in tiles from the breaker to this block, e.g. breaker at (2,3) and
					// block at (5,1) gives (3,-2,0); it stays zero without a breaker.
					offset_from_mouse = new Vector3(x-breaker.X, y-breaker.Y, 0);
				}

				blocks[i].RainbowImpactEvent.Invoke(spawnDelay, false, offset_from_mouse);
				BreakBlock(x, y, breakDelay);
				
				// Contained rainbows skip the adjacent clearing that uncontained ones do.
				if (!blockType.IsContained) {
					ClearAdjacentBlocks(x, y, null, blocks[i].Color, breakDelay);
				}
			}
			else if (blockType.IsPowerUp) 
			{
                float powerupStartDelay = GameConfig.instance.Board.RainbowPowerupDespawnDuration;
                // Replaces cascadeDelay for the rest of the loop, so the linear breakDelay advance
                // after this block uses the power-up spacing as well.
                cascadeDelay = GameConfig.instance.Board.RainbowPowerUpBreakCascadeDelay;

				Vector3 offset_from_mouse = Vector3.zero;
				if(breaker != null)
				{
					offset_from_mouse = new Vector3(x-breaker.X, y-breaker.Y, 0);
				}


				blocks[i].RainbowImpactEvent.Invoke(spawnDelay, true, offset_from_mouse);
				// This first break runs after the spawn delay plus the configured despawn time and
				// passes a flag that is false for shoes; the power-up added below is broken again
				// later at rbbd.breakDelay.
				BreakBlock(x, y, spawnDelay+powerupStartDelay, false, rbbd.blockModel.Type != BlockTypes.SHOE, null, null, breaker);

				
				float normalPosition = 0.0f;
				// With a single block the normal position stays 0 and the eased delay is 0, which
				// also avoids dividing by zero.
				if (blocks.Count-1 > 0)
				{
					normalPosition = (float)(i)/(float)(blocks.Count-1);
				}
				
				// Example: 5 blocks and a cascade delay of 0.1 give a duration of 0.5; block i=2
				// has position 0.5 and breaks 0.375 after the initial delay.
				float duration = ((float)blocks.Count)*cascadeDelay;
				float breakPointDuration = RainbowPowerUpCascadeDelay(0.0f, duration, normalPosition);

				rbbd.breakDelay = initialBreakDelay + breakPointDuration;
                if (!blockType.IsContained)
                {
                    ClearAdjacentBlocks(x, y, null, blocks[i].Color, rbbd.breakDelay);
				}

				BlockModel powerupBlockModel = null;
				// blockType itself is changed here, so each block rolls again and the caller's
				// blockType keeps the last row or column result.
				if(blockType.Type == BlockTypes.ROW_BREAKER || blockType.Type == BlockTypes.COLUMN_BREAKER)
				{
					int coin = UnityEngine.Random.Range(0, 2);
					if(coin == 0)
					{ 
						blockType.Type = BlockTypes.ROW_BREAKER;
					}
					else
					{
						blockType.Type = BlockTypes.COLUMN_BREAKER;
					}
				}

				// The power-up block comes from the resource manager by the string form of
				// blockType; if no model is returned, nothing is spawned and only the breaks run.
				powerupBlockModel = GameResourceManager.instance.GetBlockModel(blockType.ToString());
				if (powerupBlockModel!=null)
				{
					tm.AddBlock(powerupBlockModel);
					tm.SpawnBlockFromRainbowEvent(spawnDelay);
					powerupBlockModel.RainbowImpactEvent.Invoke(spawnDelay, true,offset_from_mouse);
	                if (powerupBlockModel.Type == BlockTypes.ROCKET)
	                {
						// A rocket's tile is added to LockedDestinations.
						LockedDestinations.Add(GetTile(powerupBlockModel.X, powerupBlockModel.Y));
	                }				
				}
				
				BreakBlock(x, y, rbbd.breakDelay);
			}
			spawnDelay += spawnInterval;
			breakDelay += cascadeDelay;
			breakDelays.Add(rbbd);
		}
		
		return breakDelays;
	}
	
	/// <summary>
	/// Ease-out curve: start + (end-start)*(1-2^(-4*value)). At value 0 it gives start, at 0.5 it
	/// gives 75% of the span and at 1 it gives 93.75%, so breaks bunch together toward the end.
	/// </summary>
	private float RainbowPowerUpCascadeDelay(float start, float end, float value)
	{
		end -= start;
		return end * (-Mathf.Pow(2, (-4 * value / 1)) + 1) + start;
	}
	
	/// <summary>
	/// The whole board is broken starting at breakDelay plus the jump duration, while the activated
	/// event is deferred by only the jump duration through LeanTween on the board root.
	/// </summary>
	public void BreakBoosterDoubleRainbow(TileModel tm, float breakDelay, float animalJumpDuration, float cascadeMultiplier, BlockModel sourceBreaker) 
	{
		DoubleRainbowBoosterAppliedEvent.Invoke(tm);
		
		float rainbowStart = breakDelay + animalJumpDuration;
		
		BreakAll(tm, rainbowStart, cascadeMultiplier, sourceBreaker);
		
		LeanTween.delayedCall(BoardUtil.BoardRoot, animalJumpDuration, () =>
		{
			BoosterDoubleRainbowActivatedEvent.Invoke(tm); 
		});
	}
	
	/// <summary>
	/// Breaks outward from the first tile only; tm2 is passed to the event alone.
	/// </summary>
	public void BreakDoubleRainbow(TileModel tm1, TileModel tm2, float breakDelay, float cascadeMultiplier, BlockModel sourceBreaker) 
	{
		BreakAll(tm1, breakDelay, cascadeMultiplier, sourceBreaker);
		DoubleRainbowActivatedEvent.Invoke(tm1, tm2);
	}
	
	public void BreakColorPie(TileModel tm, float breakDelay, float cascadeMultiplier, BlockModel sourceBreaker)
	{
		BreakAll(tm, breakDelay, cascadeMultiplier, sourceBreaker);
		ColorPieActivatedEvent.Invoke(tm);
	}
	
	/// <summary>
	/// Row and column sweeps start at the same delay and share one cascade delay. The view event is
	/// raised only when both sweeps return delay arrays.
	/// </summary>
	public void BreakCross(TileModel tile, List<BlockColors> colors, float delay=0.0f, float cascadeDelay=0.0f, BlockModel sourceBreaker = null)
	{
		if (tile!=null)
		{
			SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.LINE_LINE, delay);
			
			float[] rowBreakDelay = BreakRow(tile, colors, 0, false, delay, cascadeDelay, false, sourceBreaker);
			float[] colBreakDelay = BreakColumn(tile, colors, 0, false, delay, cascadeDelay, false, sourceBreaker);
			
			if (rowBreakDelay!=null && colBreakDelay!=null)
			{
				// unlike bombs we don't delay the row break
				CrossBreakEvent.Invoke(tile, new float[][] { rowBreakDelay, colBreakDelay });
			}
		}
	}
	
	/// <summary>
	/// Row and column use the line breaker cascade delay; the diagonal sweep starts
	/// LineXComboSecondDelay later and uses the X breaker cascade delay. The event needs all three
	/// delay arrays.
	/// </summary>
	public void BreakAsterisk(TileModel tile, List<BlockColors> colors, float delay=0.0f, BlockModel sourceBreaker = null)
	{
		if (tile!=null)
		{
			SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.LINE_LINE, delay);
			
			float[] rowBreakDelay = BreakRow(tile, colors, 0, false, delay, GameConfig.instance.Board.LineBreakerCascadeDelay, false, sourceBreaker);
			float[] colBreakDelay = BreakColumn(tile, colors, 0, false, delay, GameConfig.instance.Board.LineBreakerCascadeDelay, false, sourceBreaker);

			delay += GameConfig.instance.Board.LineXComboSecondDelay;
			float[] xBreakDelay = BreakX(tile, colors, false, delay, GameConfig.instance.Board.XBreakerCascadeDelay, false, sourceBreaker);
			
			if (rowBreakDelay!=null && colBreakDelay!=null && xBreakDelay!=null)
			{
				// unlike bombs we don't delay the row break
				AsteriskBreakEvent.Invoke(tile, new float[][] { rowBreakDelay, colBreakDelay, xBreakDelay });
			}
		}
	}
	
	public void BreakCrossBomb(TileModel tile1, BlockModel b1=null, BlockModel b2=null, List<BlockColors> colors=null, float firstBreakDelay=0.0f, float secondBreakDelay=0.0f, float cascadeDelay=0.0f)
	{
		if (tile1!=null)
		{
			SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.LINE_BOMB, 0.0f);

			// The row starts at firstBreakDelay and the column after firstBreakDelay plus
			// secondBreakDelay, both with 1 where the plain cross passes 0.
			float[] row = BreakRow(tile1, colors, 1, false, firstBreakDelay, cascadeDelay, false, b1);
			float[] col = BreakColumn(tile1, colors, 1, false, firstBreakDelay+secondBreakDelay, cascadeDelay, false, b1);
			// Column delays come first in this array, the reverse of the cross event's order.
			float[][] d = new float[][] { col, row };
			
			BlockModel[] bms = new BlockModel[] { b1, b2 };
			CrossBombBreakEvent.Invoke(tile1, bms, d);
		}
	}
	
	public void BreakXBomb(TileModel tile, BlockModel b1=null, BlockModel b2=null, List<BlockColors> colors=null, float firstBreakDelay=0.0f, float secondBreakDelay=0.0f, float cascadeDelay=0.0f)
	{
		if (tile!=null)
		{
			SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.LINE_BOMB, 0.0f);

			float[] xWithBombBreakDelay = BreakTripleX(tile, colors, firstBreakDelay, secondBreakDelay, cascadeDelay, b1);

			BlockModel[] bms = new BlockModel[] { b1, b2 };
			XBombBreakEvent.Invoke(tile, bms, xWithBombBreakDelay);
		}
	}
	
	/// <summary>
	/// Two bomb blasts from the same tile, passed 1 and 2, with the second started
	/// BombBombMatchSecondDelay later.
	/// </summary>
	public void BreakDoubleBomb(TileModel tile, BlockModel b1, BlockModel b2, List<BlockColors> colors, float delay=0.0f, float cascadeMultiplier=0.0f, BlockModel sourceBreaker = null)
	{
		if (tile!=null)
		{
			SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.BOMB_BOMB, delay);
		
			BreakBomb(tile, colors, delay, cascadeMultiplier, 1, false, sourceBreaker);
			BreakBomb(tile, colors, delay+GameConfig.instance.Board.BombBombMatchSecondDelay, cascadeMultiplier, 2, false, sourceBreaker);
			BlockModel[] bms = new BlockModel[] { b1, b2 };
			DoubleBombActivatedEvent.Invoke(tile, bms);
		}
	}
	
	/// <summary>
	/// Each active tile breaks at delay plus cascadeMultiplier times its straight-line distance
	/// from tm, so the clear spreads out in rings. Example: multiplier 0.05 and a tile 3 across and
	/// 4 up gives distance 5, so it breaks 0.25 after delay.
	/// </summary>
	public void BreakAll(TileModel tm, float delay = 0.0f, float cascadeMultiplier = 0.0f, BlockModel sourceBreaker = null)
	{
		SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.RAINBOW_RAINBOW, 0.0f);

		Vector2 pos = new Vector2(tm.X, tm.Y);
		// Both loops stop before ActiveMaxY and ActiveMaxX.
		for (int iy=this.ActiveMinY; iy<this.ActiveMaxY; iy++)
		{
			for (int ix=this.ActiveMinX; ix<this.ActiveMaxX; ix++)
			{
				TileModel tile = GetActiveTile(ix, iy);
				if (tile!=null)
				{
					Vector2 target = new Vector2(tile.X, tile.Y);
					float mag = (target-pos).magnitude;
					
					BreakBlock(ix, iy, delay+cascadeMultiplier*mag, false, false, null, null, sourceBreaker);
				}
			}
		}
	}

	public void BreakBoosterCross(TileModel tileModel, List<BlockColors> colors, BlockModel sourceBreaker = null)
	{
		if(tileModel != null)
		{
			// Despite the names, these offsets are read from the portrait or the landscape
			// settings depending on the device orientation.
			int portraitRowStart = 0;
			int portraitRowEnd = 0;
			int portraitColumnStart = 0;

			if(DeviceManager.instance.IsOnPortrait())
			{
				portraitRowStart = GameConfig.instance.Board.BoosterCrossPortraitRowStartOffset;
				portraitRowEnd = GameConfig.instance.Board.BoosterCrossPortraitRowEndOffset;
				portraitColumnStart = GameConfig.instance.Board.BoosterCrossPortraitColumnStartOffset;
			}
			else
			{
				portraitRowStart = GameConfig.instance.Board.BoosterCrossLandscapeRowStartOffset;
				portraitRowEnd = GameConfig.instance.Board.BoosterCrossLandscapeRowEndOffset;
				portraitColumnStart = GameConfig.instance.Board.BoosterCrossLandscapeColumnStartOffset;
			}

			float startAnimationDuration = GameConfig.instance.Board.BoosterSequenceStartEffectDuration;
			float breakDelay = GameConfig.instance.Board.BoosterCrossBreakDelay;
			float cascadeDelay = GameConfig.instance.Board.BoosterCrossCascadeDelay;

			Vector2Int leftTilePosition = new Vector2Int(this.ActiveMinX, tileModel.Y);
			Vector2Int rightTilePosition = new Vector2Int(this.ActiveMaxX, tileModel.Y);
			Vector2Int topTilePosition = new Vector2Int(tileModel.X, this.ActiveMaxY);
			float horizontalDelayFromLeftToTopTiles = portraitRowStart * cascadeDelay;
			// Time for the horizontal sweep to cross the board plus its end offset. Example: width
			// 8, cascade 0.05 and end offset 1 give 0.4+0.05=0.45.
			float horizontalRay = ((rightTilePosition.x-leftTilePosition.x)*cascadeDelay) + (portraitRowEnd * cascadeDelay);

			List<TileModel> crossTiles = new List<TileModel>(); 
			for(int i = this.ActiveMinX; i < this.ActiveMaxX; i++)
			{
				int y = tileModel.Y;
				crossTiles.Add(GetActiveTile(i, y));
			}
			for(int i = this.ActiveMinY; i < this.ActiveMaxY; i++)
			{
				int x = tileModel.X;
				// The centre tile is already in the row list, so it is not added again for the
				// column.
				if(i != tileModel.Y)
				{
					crossTiles.Add(GetActiveTile(x, i));
				}
			}

			float horizontalStartDelay = startAnimationDuration + breakDelay + horizontalDelayFromLeftToTopTiles;
			// The vertical sweep starts only after the horizontal one has crossed, plus the column
			// offset. Example: start effect 0.5, break delay 0.2, row start offset 2, ray 0.45,
			// column offset 1 and cascade 0.05 give a horizontal start of 0.8 and a vertical start
			// of 1.3.
			float verticalStartDelay = startAnimationDuration + breakDelay + horizontalDelayFromLeftToTopTiles + horizontalRay + portraitColumnStart * cascadeDelay;

			CrossBoosterAppliedEvent.Invoke(tileModel, crossTiles);
			// Horizontal sweep starts at the left edge moving +x; the vertical one starts one row
			// below ActiveMaxY moving -y. Each is given a new BlockModel as its breaker.
			breakerExpand(leftTilePosition.x, leftTilePosition.y, 1, 0, colors, false, horizontalStartDelay, cascadeDelay, true, new BlockModel());
			breakerExpand(topTilePosition.x, topTilePosition.y - 1, 0, -1, colors, false, verticalStartDelay, cascadeDelay, true, new BlockModel());
		}
	}
	
	/// <summary>
	/// Returns the delay at which the booster's own tile breaks, so the caller can time follow-up
	/// work; it returns 0 when tm or blockType is null.
	/// </summary>
	public float BreakBoosterRainbow(TileModel tm, BlockModel blockType)
	{
		float finalDelay = 0.0f;
		if(tm != null && blockType != null)
		{
			if(blockType.Color == BlockColors.NONE)
			{
				// A colorless target gets a color drawn from the board's color ratios, written
				// into blockType.
				blockType.Color = SpawnerModel.GetColorFromRatio(this.ColorRatios);
			}

			// Matching tiles are grouped into a 3x3 grid of board sections visited in index order;
			// the section containing tm has no jump of its own unless other matches fall in it.
			int sectionCount = 9;
			List<TileModel>[] breakSections = new List<TileModel>[sectionCount];
			for(int i = 0; i < sectionCount; i++)
			{
				breakSections[i] = new List<TileModel>();
			}
			
			for (int y = this.ActiveMinY; y < this.ActiveMaxY; y++)
			{
				for (int x = this.ActiveMinX; x < this.ActiveMaxX; x++)
				{
					TileModel tile = this.GetActiveTile(x, y);
					if (tile != null && tile != tm)
					{	
						BlockModel block = tile.SwappableBlock();
						bool isSpreadBlocked = false;
						if(tile.ContainerBlock() != null && tile.ContainerBlock().Type == BlockTypes.SPREADABLE)
						{
							isSpreadBlocked = true;
						}
                        
						if(block != null && block.Matchable && block.Color == blockType.Color && !isSpreadBlocked)
						{ 
							int sectionX = x - this.ActiveMinX;
							int sectionY = y - this.ActiveMinY;
							float boardSectionX = this.ActiveMaxX - this.ActiveMinX;
							float boardSectionY = this.ActiveMaxY - this.ActiveMinY;
							// Example: active width 9 and column offset 7 give 7/(9/3)=2.33, so
							// section column 2; row offset 4 gives row 1 and index 2+1*3=5.
							int sectionMinX = (int)(sectionX / (boardSectionX / 3));
							int sectionMinY = (int)(sectionY / (boardSectionY / 3));
							int totalBreakSections = sectionMinX + (sectionMinY * 3);
							// An index past the array is logged and the tile is left out instead
							// of throwing.
							if(totalBreakSections < breakSections.Length)
							{
								breakSections[totalBreakSections].Add(tile);
							}
							else
							{
								Log.Error(this, "Invalid rainbow booster section array index " + totalBreakSections + " for length " + breakSections.Length);
							}
						}
					}
				}
			}
			
			//animation
            float jumpDelay = BREAK_DELAY;
			float totalAnimationDelay = GameConfig.instance.Board.BoosterSequenceStartEffectDuration + GameConfig.instance.Board.BoosterSequenceAnticipationDuration + GameConfig.instance.Board.BoosterSequenceJumpDuration + GameConfig.instance.Board.BoosterSequencFollowThroughDuration;
			List<BoosterRainbowJumpData> sectionJumpData = new List<BoosterRainbowJumpData>();
			TileModel sourceTile = tm; // every next jump anim starts where the last one left off
			if(breakSections != null)
			{
				for(int i = 0; i < breakSections.Length; i++)
				{
					if(breakSections[i].Count > 0)
					{
						// The first collected tile of a section, in scan order, is the jump target
						// for that section.
						TileModel targetTile = breakSections[i][0];
						if(sourceTile != null && targetTile != null)
						{
							Vector2 sourceTilePosition = new Vector2(sourceTile.X, sourceTile.Y);
							Vector2 targetTilePosition = new Vector2(targetTile.X, targetTile.Y);
							float distance = Vector3.Distance(sourceTilePosition, targetTilePosition);
							float boardRectDiagonalMagnitude = Vector2.Distance(new Vector2(this.ActiveMinX, this.ActiveMinY), new Vector2(this.ActiveMaxX, this.ActiveMaxY));
							float normalizedDistance = distance / boardRectDiagonalMagnitude;

							// Jump length and height grow with the jump's share of the active
							// board's diagonal: distance 4 on a diagonal of 10 gives 0.4, so with
							// a maximum duration of 1 the jump lasts 0.9.
							float jumpDuration = 0.5f + (GameConfig.instance.Board.BoosterRainbowMaxJumpDuration * normalizedDistance);
							float jumpHeight = 0.5f + (GameConfig.instance.Board.BoosterRainbowMaxJumpHeight * normalizedDistance);

							BoosterRainbowJumpData sectionJump;
							sectionJump = new BoosterRainbowJumpData();
							sectionJump.sourceTile = sourceTile;
							sectionJump.destinationTile = targetTile;
							sectionJump.jumpDuration = jumpDuration;
							sectionJump.jumpHeight = jumpHeight;
							sectionJump.activationTiles = breakSections[i];
							sectionJumpData.Add(sectionJump);
							// Each section's blocks are changed once its jump lands, so delays
							// keep growing as the jumps chain across the board.
							totalAnimationDelay += jumpDuration;

							foreach(TileModel sectionTargetTile in breakSections[i])
							{
								ChangeBoosterRainbowBlock(sectionTargetTile, blockType, totalAnimationDelay);
							}

							sourceTile = targetTile;
						}
					}
				}
			}
			if(sectionJumpData != null)
			{
				// Raised after all jumps are planned, so the view receives the whole chain at
				// once.
				RainbowBoosterAppliedEvent.Invoke(tm, sectionJumpData);
				foreach(BoosterRainbowJumpData sectionJump in sectionJumpData)
				{
					foreach(TileModel sectionTargetTile in sectionJump.activationTiles)
					{
						// Breaks only begin after every jump, then step by BREAK_DELAY per tile in
						// section order.
						BreakBoosterRainbowBlock(sectionTargetTile, blockType, totalAnimationDelay);
						totalAnimationDelay += jumpDelay;
					}
				}
			}
			if(tm != null)
			{
				// The booster's own tile breaks last, at the delay that is returned.
				tm.Break(totalAnimationDelay);
			}
			finalDelay = totalAnimationDelay;
		}
		return finalDelay;
	}

	/// <summary>
	/// Caged blocks only break their tile. Match, shoe and power-up targets break and, unless
	/// contained, clear neighbours using the block's own color; any other type is left alone.
	/// </summary>
	private void BreakBoosterRainbowBlock(TileModel tileModel, BlockModel blockType, float delay)
	{
		if(tileModel != null)
		{
			BlockModel block = tileModel.SwappableBlock();
			if(block != null)
			{
				if(tileModel.HasCage())
				{
					tileModel.Break(delay);
				}
				else if(blockType.Type == BlockTypes.MATCH || blockType.Type == BlockTypes.SHOE)
				{
					BreakBlock(tileModel.X, tileModel.Y, delay);
					if (!blockType.IsContained) 
					{
						ClearAdjacentBlocks(tileModel.X, tileModel.Y, null, block.Color, delay);
					}
				}
				else if(blockType.IsPowerUp)
				{
					BreakBlock(tileModel.X, tileModel.Y, delay);
					if (!blockType.IsContained) 
					{
						ClearAdjacentBlocks(tileModel.X, tileModel.Y, null, block.Color, delay);
					}
				}
			}
		}
	}
		
	/// <summary>
	/// For a power-up target each block is swapped for a new power-up and queued in ExplodeQueue so
	/// a later detonateExplodeQueue call can set it off; other targets only raise the impact event.
	/// </summary>
	private void ChangeBoosterRainbowBlock(TileModel tileModel, BlockModel blockType, float delay)
	{
		if(tileModel != null)
		{
			BlockModel block = tileModel.SwappableBlock();
			if (block != null) 
			{
				if(blockType.IsPowerUp)
				{
					// A caged tile is broken first, plus a second break when the block is a shoe.
					if(tileModel.GetCage() != null)
					{
						BreakBlock(tileModel.X, tileModel.Y, delay);
						
						if(block.Type == BlockTypes.SHOE)
						{
							BreakBlock(block.X, block.Y, delay);
						}
					}

					// A fresh model is built per tile, so each row or column breaker rolls on its
					// own without changing blockType.
					BlockModel replacementBlock = new BlockModel(blockType.Color, blockType.Type);
					if(blockType.Type == BlockTypes.ROW_BREAKER || blockType.Type == BlockTypes.COLUMN_BREAKER)
					{
						int coin = UnityEngine.Random.Range(0, 2);
						if(coin == 0)
						{ 
							replacementBlock.Type = BlockTypes.ROW_BREAKER;
						}
						else
						{
							replacementBlock.Type = BlockTypes.COLUMN_BREAKER;
						}
					}
						 
					// The final block is looked up by the string form; if the lookup gives null,
					// the old block is not broken and nothing is queued.
					replacementBlock = GameResourceManager.instance.GetBlockModel(replacementBlock.ToString());
					if (replacementBlock != null) 
					{
						BreakBlock(block.X, block.Y, delay, false, true);
						tileModel.AddBlock(replacementBlock);
						tileModel.SpawnBlockFromBoosterRainbowEvent(delay);
						if (replacementBlock.Type == BlockTypes.ROCKET)
						{
							LockedDestinations.Add(GetTile(replacementBlock.X, replacementBlock.Y));
						}
		                
						ExplodeQueue.Add(replacementBlock);
					}
				}
				else if (block != null)
				{
					block.BoosterRainbowImpactEvent.Invoke(delay);
				}
			}
		}
	}
	
	public void ApplyBoosterAt(TileModel t, BoosterType type)
	{
		// Boosters act only from AWAITING_MOVE, and the state is switched at once so a second booster
		// cannot start.
		if (MyState == BoardState.AWAITING_MOVE)
		{
			MyState = BoardState.USING_BOOSTER;
			
			if (t!=null)
			{
				if (type==BoosterType.CROSS)
				{
					BreakBoosterCross(t, null);
					// ReduceMatches runs right after scheduling, once for each booster branch.
					ReduceMatches(null);
				}
				else if (type==BoosterType.RAINBOW)
				{
					BlockModel block = t.SwappableBlock();
					if (block!=null)
					{
						float rainbowStart = 0.0f;
						// Boosting a rainbow block runs the double rainbow: the block breaks 0.3
						// after the animal's jump and the board clear waits for the
						// follow-through, celebrate, jump and explode timings.
						if (block.Type == BlockTypes.RAINBOW)
						{
							float animalJumpDuration = GameConfig.instance.Board.BoosterSequenceStartEffectDuration+GameConfig.instance.Board.BoosterSequenceJumpDuration+GameConfig.instance.Board.BoosterSequenceAnticipationDuration;
							float rainbowDelay = GameConfig.instance.Board.BoosterSequencFollowThroughDuration+GameConfig.instance.Board.BoosterDoubleRainbowCelebrateDuration+GameConfig.instance.Board.BoosterDoubleRainbowJumpDuration+GameConfig.instance.Board.BoosterDoubleRainbowExplodeDelay;

							block.Break(animalJumpDuration+0.3f, true);
							BreakBoosterDoubleRainbow(t, rainbowDelay, animalJumpDuration, GameConfig.instance.Board.DoubleRainbowCascadeMultiplier, block);
						}
						else
						{
							float animalJumpDuration = GameConfig.instance.Board.BoosterSequenceStartEffectDuration+GameConfig.instance.Board.BoosterSequenceJumpDuration+GameConfig.instance.Board.BoosterSequenceAnticipationDuration;
							// The broken block acts as the rainbow target; its color picks which
							// blocks are hit and the break flag is false for shoes.
							block.Break(animalJumpDuration, block.Type != BlockTypes.SHOE);
							rainbowStart = BreakBoosterRainbow(t, block);
							// Power-ups queued by ChangeBoosterRainbowBlock are set off at the
							// delay when the booster's own tile breaks.
							detonateExplodeQueue(rainbowStart);
						}
						ReduceMatches(null);
					}
				}
				else if (type==BoosterType.ROCKET)
				{
					SingleBoosterAppliedEvent.Invoke(t);
					float animalNudgeDuration = GameConfig.instance.Board.BoosterSequenceAnticipationDuration;
					float animalJumpDuration = GameConfig.instance.Board.BoosterSequenceJumpDuration;
					float animalCelebrationDuration = GameConfig.instance.Board.BoosterSequencFollowThroughDuration;
					float particleSingleDelay = GameConfig.instance.Board.BoosterSingleCelebrateDuration;
					float animalFollowThroughDelay = GameConfig.instance.Board.BoosterSequenceStartEffectDuration;

					// The single break waits for the whole animal sequence: nudge, jump,
					// follow-through, celebration and start effect added together.
					float totalDelay = animalNudgeDuration + animalJumpDuration + animalCelebrationDuration + particleSingleDelay + animalFollowThroughDelay;

					LeanTween.delayedCall(BoardUtil.BoardRoot, totalDelay, () => 
					{
						int x = t.X;
						int y = t.Y;
						float breakDelay = 0;
						bool force = false;
						BlockModel sourceBreaker = new BlockModel();
						// Runs inside the delayed call, using the tile's coordinates at the time
						// it fires, with no force and a new BlockModel as the breaker.
						BreakBlock(x, y, breakDelay, force, false, null, null, sourceBreaker);
						ReduceMatches(null);
					});
				}
			}
		}
	}
	
	/// <summary>
	/// Only raises the illegal booster event while awaiting a move; the board state is not changed.
	/// </summary>
	public void ApplyBoosterFailAt(TileModel t)
	{
		if (MyState==BoardState.AWAITING_MOVE)
		{
			IllegalBoosterAppliedEvent.Invoke(t);
		}
	}

	/// <summary>
	/// Collects the colors of the tiles' swappable blocks in tile order, keeping duplicates and
	/// skipping blocks without a color; a null array gives an empty list.
	/// </summary>
	private static List<BlockColors> getSwappableBlockColors(TileModel[] tiles)
	{
		List<BlockColors> result = new List<BlockColors>();
		if(tiles != null)
		{
			foreach(TileModel tm in tiles)
			{
				BlockModel block = tm.SwappableBlock();
				if(block != null && block.Color != BlockColors.NONE)
				{
					result.Add(block.Color);
				}
			}
		}
		return result;
	}
	
	#region Events
	/// <summary>
	/// Handlers are combined with standard delegate rules, so a handler registered twice is called
	/// twice and each unregister removes one copy.
	/// </summary>
	private event MatchComboEventHandler _matchComboEvent;
	public void RegisterForMatchComboEvent(MatchComboEventHandler handler)
	{
		_matchComboEvent += handler;
	}
	
	public void UnregisterForMatchComboEvent(MatchComboEventHandler handler)
	{
		_matchComboEvent -= handler;
	}

	/// <summary>
	/// Same register and unregister pattern as the match combo event, for add-moves handlers.
	/// </summary>
	private event AddMovesEventHandler _addMovesEvent;
	public void RegisterForAddMovesEvent(AddMovesEventHandler handler)
	{
		_addMovesEvent += handler;
	}
	
	public void UnregisterForAddMovesEvent(AddMovesEventHandler handler)
	{
		_addMovesEvent -= handler;
	}
	#endregion
}
