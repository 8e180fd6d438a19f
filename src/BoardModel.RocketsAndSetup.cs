/*
 * Picks rocket destinations by scanning the active area and sorting each eligible tile into one
 * target category. A random tile is then taken from the best-ranked category in CustomPriority and
 * locked so later rockets skip it. The file also queues triggered rockets to break together and
 * drives objective-weighted colour balance on every spawner. It exposes board and hint state,
 * whose setters enable swapping, shuffle or pause hints, and it holds the event registration
 * pairs. Setup comes last: InitBoardInGame sets the colour ratio before spawners are updated and
 * setupBoard gathers special blocks from every tile into lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public partial class BoardModel:  MatchFinderBoardContext
{
	/// <summary>
	/// Upon Trigger return destination for rocket.
	/// </summary>
	public TileModel GetRocketDestination()
	{
		// Stays null when no unlocked tile falls into a category listed in CustomPriority, and the
		// caller then gets null.
		TileModel result = null;
		// Maps each target type to its index in CustomPriority, where a lower index ranks higher.
		// The map is filled only while it is empty, so it is built on the first call and reused
		// afterwards.
		if (CustomPriorityDict.Count == 0) {
			for (int i = 0; i < CustomPriority.Length; i++) {
				CustomPriorityDict[CustomPriority[i]] = i;
			}
		}
		// Starts at the lowest rank so any listed category is accepted first; addTarget then
		// tightens this bound as better categories are found.
		priorityIndex = CustomPriority.Length - 1;
		// Min bounds are inclusive and max bounds exclusive, matching IsActiveRange.
		for (int y=ActiveMinY; y<ActiveMaxY; ++y) {
			for (int x=ActiveMinX; x<ActiveMaxX; ++x) {
				TileModel tmpTile = GetActiveTile(x, y);
				if (tmpTile != null && tmpTile.IsTargetableByRocket() &&
					!LockedDestinations.Contains(tmpTile)) {
					BlockModel swappableBlock = tmpTile.SwappableBlock();
					// The else-if order decides the one category a tile gets. A waffle tile
					// holding a swappable block is filed as WAFFLE_MATCH_OBJ, even if it would
					// also pass the BREAKERS or VALID checks further down.
					if (tmpTile.HasWaffleWithObstacle()) {
						addTarget(RocketTargetType.WAFFLE_OBSTACLE, tmpTile);
					} else if (tmpTile.HasWaffleLayer() && swappableBlock != null) {
						addTarget (RocketTargetType.WAFFLE_MATCH_OBJ, tmpTile);
					} else if (tmpTile.HasWaffleLayer() && swappableBlock == null && tmpTile.GetStationaryBlock() == null) {
						addTarget (RocketTargetType.WAFFLE_EMPTY, tmpTile);
					} else if (tmpTile.HasCoverWithObstacle()) {
						addTarget(RocketTargetType.COVER_OBSTACLE, tmpTile);
					} else if (tmpTile.HasIceLayer() && swappableBlock != null) {
						addTarget(RocketTargetType.COVER_MATCH_OBJ, tmpTile);
					} else if (tmpTile.HasIceLayer()) {
						addTarget(RocketTargetType.COVER_EMPTY, tmpTile);
                    } else if (tmpTile.HasLargeObstacle()) {
                        addTarget(RocketTargetType.HIPPO, tmpTile);
                    } else if (tmpTile.HasSpreadable() || tmpTile.HasObstacleCarrier()) {
						addTarget(RocketTargetType.SNOW, tmpTile);
					} else if (tmpTile.HasShoe()) {
						addTarget(RocketTargetType.SHOES, tmpTile);
					} else if (tmpTile.HasRockBlock() || tmpTile.HasMetalRock() || tmpTile.HasCage()) {
						// Rock, metal rock and cage share a category, split only by whether the
						// tile lies on the companion path.
						if(tmpTile.IsCompanionPathTile) {
							addTarget(RocketTargetType.STONE_PATH, tmpTile);
						} else {
							addTarget(RocketTargetType.STONE, tmpTile);
						}
					} else if (tmpTile.HasBlockHider() || tmpTile.HasMysteryBox() || tmpTile.GetCoverCannon() != null) {
						addTarget(RocketTargetType.STONE, tmpTile);
					} else if (tmpTile.HasFlanBlock()) {
						addTarget(RocketTargetType.FLAN, tmpTile);
					} else if(tmpTile.HasGenerator() && tmpTile.GetGenerator().IsActive) {
						// Add an active generator, inactive generators are "rockified"
						addTarget(RocketTargetType.GENERATOR, tmpTile);
					} else if (swappableBlock != null && (swappableBlock.Properties[0] || swappableBlock.Properties[1])) {
						addTarget(RocketTargetType.BREAKERS, tmpTile);
					} else if (tmpTile.HasMiniAmulet()) {
						addTarget(RocketTargetType.BREAKERS, tmpTile);
                    } else if (swappableBlock != null && (swappableBlock.Type == BlockTypes.X_BREAKER ||
						swappableBlock.Type == BlockTypes.BOMB_BREAKER ||
                        swappableBlock.Type == BlockTypes.COLUMN_BREAKER ||
                        swappableBlock.Type == BlockTypes.ROW_BREAKER)) {
						addTarget(RocketTargetType.BREAKERS, tmpTile);
					} else if (swappableBlock != null && swappableBlock.Type == BlockTypes.GOO_SPREADER) {
						addTarget(RocketTargetType.GOO, tmpTile);
					} else if (swappableBlock != null) {
						addTarget(RocketTargetType.VALID, tmpTile);
					}
                }
			}
		}

		List<TileModel> possibleTargets = null;

		// Walks CustomPriority from best to worst and takes the first category holding tiles.
		// Lists for worse categories may still hold tiles that were added before a better one
		// appeared, and they are simply ignored here.
		for (int i = 0; i < CustomPriority.Length; i++) {
			RocketTargetType targetType = CustomPriority[i];
			if (Targets.ContainsKey(targetType) && Targets[targetType].Count > 0) {
				possibleTargets = Targets[targetType];
				break;
			}
		}

		if (possibleTargets != null && possibleTargets.Count > 0) {
			// The integer overload of Random.Range excludes its maximum, so the index always lies
			// within the list.
			int randomIndex = UnityEngine.Random.Range(0, possibleTargets.Count);
			result =  possibleTargets[randomIndex];
			// Locking the chosen tile keeps the next call from picking it again.
			LockedDestinations.Add(result);
		}
		// Empties every category list but keeps it in Targets, so the next scan starts from
		// nothing while reusing the same lists.
		foreach (RocketTargetType type in Enum.GetValues(typeof(RocketTargetType))) {
			if (Targets.ContainsKey(type)) {
				Targets[type].Clear();
			}
		}

		return result;
	}

	/// <summary>
	/// Adds the tile only when its category ranks at least as high as the best seen so far in this
	/// scan, then lowers the bound to that rank. With CustomPriority [STONE, VALID], a VALID tile
	/// is added (1 ≤ 1), then a STONE tile (0 ≤ 1), then a later VALID tile is refused (1 &gt; 0).
	/// Categories absent from CustomPriority are dropped silently.
	/// </summary>
	private void addTarget(RocketTargetType targetType, TileModel tile) {
		
		if (CustomPriorityDict.ContainsKey(targetType)) {
			int thisPriority = CustomPriorityDict[targetType];
			if (thisPriority <= priorityIndex) {
				if(!Targets.ContainsKey(targetType)) {
					Targets.Add(targetType, new List<TileModel>());
				}
				Targets[targetType].Add(tile);
				priorityIndex = thisPriority;
			}
		} 
		
	}
	private void ClearLockedTiles() {
		LockedDestinations.Clear();
	}

	public void AddRocketsToFire(RocketAndDelay rad)
	{
		// The rocket is marked triggered at once, but its Break is deferred until
		// FirePendingRockets runs.
		rad.Rocket.Triggered = true;
		_rocketsToFire.Add (rad);
	}
	
	public void FirePendingRockets()
	{
		// Breaks each queued rocket with its own delay and effect flag, then empties the queue so
		// no rocket is broken twice.
		for (int i = 0; i < _rocketsToFire.Count; ++i) {
			RocketAndDelay rad = _rocketsToFire[i];
			rad.Rocket.Break (rad.Delay, rad.IgnoreEffect);
		}
		_rocketsToFire.Clear ();
	}

	public ObjectiveWeightModel ActiveWeightBalance {
		get { return _activeWeightBalance; }
	}

	public void ActivateObjectiveWeight(int xi, int yi, int xf, int yf, ObjectiveWeightModel weight) {
		if (weight != null) {
			// Old weights are cleared and spawners reset to zero progress before the new weights
			// are counted, so nothing from a previous weight model leaks in.
			weight.WeightedValues.Clear ();
			weight.WeightedProgress.Clear ();
			broadcastProgress(0f);
			
			Dictionary<BlockModel, int> totalObjectiveValues = weight.GetActiveObjectives();
			
			// Fills the objective dictionary with counts from the given rectangle before
			// CalculateWeightedValues turns those counts into weights.
			CountTypesWithInRange (xi, yi, xf, yf, ref totalObjectiveValues);
			weight.CalculateWeightedValues (totalObjectiveValues);
			
			_activeWeightBalance = weight;

            // to make sure spawners that appeared after this change will be update quality color ratio too
            actionOnSpawners(delegate(SpawnerModel s) {
                s.DynamicBalanceMode = SpawnerModel.ColorBalanceMode.OBJECTIVE;
            });
		}
	}

	public void broadcastProgress(float progress) {
		// Passes the same progress value to every non-null spawner on the board.
		actionOnSpawners (delegate (SpawnerModel s) {
			s.UpdateObjectiveColorRatio(progress);
		});
	}


	/// <summary>
	/// Undoes ActivateObjectiveWeight: clears the weights, resets spawner progress to zero and
	/// drops the active model. It does nothing when no weight model is active.
	/// </summary>
	private void disableWeightBalance() {
		if (_activeWeightBalance != null) {
			
			_activeWeightBalance.WeightedValues.Clear ();
			_activeWeightBalance.WeightedProgress.Clear ();
			broadcastProgress(0f);
			_activeWeightBalance = null;
			
			Log.Debug (null, "Disabling weight balance");
		}
	}

	/// <summary>
	/// Does nothing when SpawnersOnBoard is null, and skips null entries in the list.
	/// </summary>
	private void actionOnSpawners(SpawnerMapMethod method) {
		if (SpawnersOnBoard != null) {
			for (int i = 0; i < SpawnersOnBoard.Count; ++i) {
				SpawnerModel spawner = SpawnersOnBoard[i];
				if (spawner != null) {
					method(spawner);
				}
			}
		}
	}

	#region PublicVars

	public ObjectiveWeightModel ObjectiveWeight { 
		get { return _objectiveWeight; }
		set { _objectiveWeight = value; }
	}

	public bool NeedMoveObstacleSources {
		get { return _needMoveObstacleSources;}
		set { 
			_needMoveObstacleSources = value;
		}
	}
	
	public TopBoardState TopState {
		get { return _topState; }
		// Any TopState change recomputes the hint state, because hints depend on both TopState and
		// MyState.
		set { 
			_topState = value;
			updateHintState();
		}
	}

	public BoardState MyState {
		get { return _myState; }
		set {
			BoardState oldState = _myState;
			_myState = value;
			// Side effects and the state-change event run only on a real change, so setting the
			// same state again is a no-op.
			if (_myState != oldState) {
				if(_myState == BoardState.AWAITING_MOVE) {
					// DDNA-32497 - Controller will be reenabled when exiting settings menu
					if(MenuManager.GetMenu("SettingsInGameMenu") == null ) {
						SwapController.CanSwap = true;
					}
					// On entering AWAITING_MOVE on a playable board, a board with no valid move is
					// shuffled before hints resume.
					if (TopState == TopBoardState.PLAYABLE) {
						if (!HasValidMove ()) {
							Shuffle ();
						}
						updateHintState();
					}
				} else {
					SwapController.CanSwap = false;
					// While the board is not AWAITING_MOVE, swaps are blocked and hints are paused.
					CurrentHintState = HintState.HINT_PAUSED;
				}
				
				// Subscribers are notified after swap permission and hint state are already
				// updated for the new state.
				_boardStateChangeEvent(_myState);
			}
		}
	}
	
	private void updateHintState() {
		// Hints wait only when the board is playable and awaiting a move; in every other
		// combination they are paused.
		if (_topState == TopBoardState.PLAYABLE &&
			_myState == BoardState.AWAITING_MOVE) {
			CurrentHintState = HintState.HINT_WAITING;
		} else {
			CurrentHintState = HintState.HINT_PAUSED;
		}
	}
	
	private event CascadeFinishedHandler _cascadeFinishedEvent;
	public void RegisterForCascadeFinished(CascadeFinishedHandler handler) {
		// Removing before adding keeps one subscription even when the same handler registers
		// twice. Most other Register methods here add directly, so a repeated registration is
		// invoked repeatedly.
		_cascadeFinishedEvent -= handler;
		_cascadeFinishedEvent += handler;
	}
	
	public void UnregisterForCascadeFinished(CascadeFinishedHandler handler) {
		_cascadeFinishedEvent -= handler;
	}

	private event BalanceDoneHandler _balanceDoneEvent;
	public void RegisterForBalanceDoneEvent(BalanceDoneHandler handler) {
		_balanceDoneEvent += handler;
	}
	public void UnregisterForBalanceDoneEvent(BalanceDoneHandler handler) {
		_balanceDoneEvent -= handler;
	}

	private event ShuffleBoardHandler _shuffleBoardEvent;
	public void RegisterForShuffleBoardEventEvent(ShuffleBoardHandler handler) {
		_shuffleBoardEvent += handler;
	}
	public void UnregisterForShuffleBoardEventEvent(ShuffleBoardHandler handler) {
		_shuffleBoardEvent -= handler;
	}

	private event HintSwapHandler _hintSwapEvent;
	public void RegisterForHintSwapEvent(HintSwapHandler handler) {
		_hintSwapEvent += handler;
	}
	public void UnregisterForHintSwapEvent(HintSwapHandler handler) {
		_hintSwapEvent -= handler;
	}

	private event BoardStateEventHandler _boardStateChangeEvent;
	public void RegisterForBoardStateChangeEvent(BoardStateEventHandler handler) {
		_boardStateChangeEvent += handler;
	}
	public void UnregisterForBoardStateChangeEvent(BoardStateEventHandler handler) {
		_boardStateChangeEvent -= handler;
	}

	private event SwapEventHandler _swapEvent;
	private event SwapEventHandler _invalidSwapEvent;
	public void RegisterForSwapEvent(SwapEventHandler handler) {
		_swapEvent += handler;
	}
	public void UnregisterForSwapEvent(SwapEventHandler handler) {
		_swapEvent -= handler;
	}
	public void RegisterForInvalidSwapEvent(SwapEventHandler handler) {
		_invalidSwapEvent += handler;
	}
	public void UnregisterForInvalidSwapEvent(SwapEventHandler handler) {
		_invalidSwapEvent -= handler;
	}
	
	private event SpawnBlockFromMatchEventHandler _spawnBlockEvent;
	public void RegisterForSpawnBlockFromMatchEvent(SpawnBlockFromMatchEventHandler handler) {
		_spawnBlockEvent += handler;
	}
	public void UnregisterForSpawnBlockFromMatchEvent(SpawnBlockFromMatchEventHandler handler) {
		_spawnBlockEvent -= handler;
	}
	
	private event AnimateBlocksFallingEventHandler _animateBlocksFallingEvent;
	public void RegisterForBlocksFallingEvent(AnimateBlocksFallingEventHandler handler) {
		_animateBlocksFallingEvent += handler;
	}
	public void UnregisterForBlocksFallingEvent(AnimateBlocksFallingEventHandler handler) {
		_animateBlocksFallingEvent -= handler;
	}

	private event DestroyLargeBlockHandler _destroyLargeBlock;
	public void RegisterForDestroyLargeBlockEvent(DestroyLargeBlockHandler handler) {
		// Remove-then-add guards against duplicate subscription, as in RegisterForCascadeFinished.
		_destroyLargeBlock -= handler;
		_destroyLargeBlock += handler;
	}
	public void UnregisterForDestroyLargeBlockEvent(DestroyLargeBlockHandler handler) {
		_destroyLargeBlock -= handler;
	}

	#endregion

	private event TrophyMoveEventHandler _trophyMoveEvent;
	public void RegisterForTrophyMoveEvent(TrophyMoveEventHandler handler) {
		_trophyMoveEvent += handler;
	}
	public void UnregisterForTrophyMoveEvent(TrophyMoveEventHandler handler) {
		_trophyMoveEvent -= handler;
	}
	
	public int TileWidth {
		get;  set;
	}
	
	public int TileHeight {
		get;  set;
	}
	
	public int ActiveMinX {
		get;  set;
	}
	
	public int ActiveMaxX {
		get;  set;
	}
	
	public int ActiveMinY {
		get;  set;
	}
	
	public int ActiveMaxY {
		get;  set;
	}
	
	public void InitAfterJsonParse() {
		// Seeds key "0" with InitialColorRatio only when a parsed map exists but is empty, then
		// refreshes the default spawners.
		if(ColorRatioMap != null && ColorRatioMap.Count == 0 && !ColorRatioMap.ContainsKey("0")) {
			ColorRatioMap.Add("0", InitialColorRatio);
		}
		UpdateDefaultSpawners ();
	}

	public void SetInitialColorRatio() {
		// When no initial ratio is set, it is taken from key "0" of the map, or from the equal
		// defaults with a warning if that key is absent.
		if (InitialColorRatio == null && ColorRatioMap != null) {
			if(ColorRatioMap.ContainsKey("0")) {
				InitialColorRatio = ColorRatioMap["0"];
			} else {
				InitialColorRatio = LevelDefinition.DefaultColorRatios();
				Log.Warning(this, "Initial Color Ratio is not set up! Using equal color balance");
			}
		}
		// With no map at all, one is created holding the initial ratio under key "0".
		if (ColorRatioMap == null) {
			ColorRatioMap = new Dictionary<string, Dictionary<string, float>>();
			ColorRatioMap.Add ("0", InitialColorRatio);
		}
	}

	/// <summary>
	/// Returns the ratio stored under "0". When a map exists but lacks that key the result is null;
	/// the equal defaults are used only when the map itself is null.
	/// </summary>
	public Dictionary<string, float> GetBoardColorRatio() {
		Dictionary<string, float> result = null;
		if (ColorRatioMap != null) {
			if(ColorRatioMap.ContainsKey("0")) {
				result = ColorRatioMap["0"];
			}
		} else {
			result = LevelDefinition.DefaultColorRatios();
		}
		return result;
	}

	/// <summary>
	/// The order matters: the colour ratio is settled before the spawner fixes, the spawner update
	/// and setupBoard, and gateway loot chosen in setupBoard reads ColorRatios.
	/// </summary>
	public void InitBoardInGame () {
		_lootSpawnQueue = new Queue<LootDrop> ();
		SetInitialColorRatio ();
		FixSpecialDropSpawners ();
		UpdateDefaultSpawners ();
		setupBoard();
		GodModeCheat = false;
	}

	/// <summary>
	/// A focal weight model overrides the level's ObjectiveWeight. Weighting is switched off only
	/// when neither exists, and it is always measured over the active area.
	/// </summary>
	public void SetObjectWeightForFocalPoint(ObjectiveWeightModel focalWeightModel = null) {
		if (focalWeightModel != null) {
			ActivateObjectiveWeight(ActiveMinX, ActiveMinY, ActiveMaxX, ActiveMaxY, focalWeightModel);
		} else if (ObjectiveWeight != null) {
			ActivateObjectiveWeight(ActiveMinX, ActiveMinY, ActiveMaxX, ActiveMaxY, ObjectiveWeight);
		} else if (focalWeightModel == null) {
			disableWeightBalance();
		}
	}

	/// <summary>
	/// The managers are set up first, then one pass over all tiles collects special blocks into the
	/// board's lists.
	/// </summary>
	private void setupBoard() {
		InitConveyorSystem();
		InitTimedBlockManagerData();
		initObstacleSpreaderManager();
		initGatewayData();
		initContainerManager();
		
		ForAllTiles( delegate( TileModel tile )
			{
			// Every timed block found at setup has its timer switched on and is tracked in
			// TimedBlocks.
			TimedBlockModel timedBlock= tile.SwappableBlock() as TimedBlockModel;
			if (timedBlock != null) {
				if (!timedBlock.TimerActive) {
					timedBlock.TimerActive = true;
				}
				TimedBlocks.Add(timedBlock);
			}

			ObstacleCarrierModel  blocker = tile.BuilderBlock() as ObstacleCarrierModel;
			if (blocker!= null) {
				// The first matching type wins, so each carrier joins at most one of the three
				// lists; carriers of other types are not collected.
				if (blocker is AdjacentBuilderModel) {
					AdjacentBuilders.Add (blocker as AdjacentBuilderModel);
				} else if (blocker is ZoomCloudModel) {
					ZoomClouds.Add (blocker as ZoomCloudModel);
				} else if (blocker is ObstacleBuilderModel) {
					ObstacleSources.Add (blocker as ObstacleBuilderModel);
				}
			}
			
			AlternatorModel alternator = tile.SwappableBlock() as AlternatorModel;
			if (alternator != null) {
				ActivateAlternator(alternator);
			}

			GeneratorModel generator = tile.GetGenerator();
			if (generator != null) {
				GeneratorBlocks.Add(generator);
			}

			GatewayModel gateway = tile.ContainerBlock() as GatewayModel;
			if (gateway != null) {
				if (LootPools != null) {
					// The gateway's spawn pool is looked up by its pool id, but only when the
					// level defines loot pools.
					gateway.PowerupSpawns = LootPools [gateway.PowerupPoolId];
				}
				Gateways.Add (gateway);
				// A gateway tile open for warp-in gets a random loot block at once. The assert
				// reports a gateway whose pool produced nothing.
				if (tile.IsOpenForWarpIn ()) {
                    BlockModel selectedLoot = SelectRandomLoot(gateway.PowerupSpawns, ColorRatios, BlockColors.NONE);
                    Assert.That(selectedLoot != null, "Gateway at " + tile.ToString() + " has empty loot pool! Please fix!");
					tile.AddBlock (selectedLoot, false, false);
				}
			}
			
			MovingContainerModel movingContainer = tile.ContainerBlock() as MovingContainerModel;
			if (movingContainer != null) {
				MovingLocks.Add (movingContainer);
			}

			VineModel vine = tile.ContainerBlock() as VineModel;
			if (vine != null)
			{
				// Vine and cannon lists are created on first use, so they remain null on boards
				// that have none.
				if (VinesOnBoard == null)
				{
					VinesOnBoard = new List<VineModel>();
				}
				VinesOnBoard.Add(vine);
			}
			
			CoverCannonModel cannon = tile.GetStationaryBlock() as CoverCannonModel;
			if (cannon != null) {
				if (CoverCannonsOnBoard == null) {
					CoverCannonsOnBoard = new List<CoverCannonModel>();
				}
				CoverCannonsOnBoard.Add(cannon);
			}
		});
	}

	public void AddMoveForInfinitePathGoal()
	{
		// Grants one extra move. When the companion path is not empty, it also raises
		// PlusMovesBreakEvent at the path's last tile with a zero delay and a value of 1.
		_addMovesEvent(1);

		TileModel companionPathEndTile = null;
		//retrieve the last tile on the companion path
		if (CompanionPath != null && CompanionPath.Count > 0) {
			int lastPath = CompanionPath.Count - 1;
			companionPathEndTile = GetTile (CompanionPath [lastPath].x, CompanionPath [lastPath].y);
			PlusMovesBreakEvent.Invoke(companionPathEndTile, 0f, 1);
		}


	}

	public void StartNewInfinitePathBoard()
	{
		// Setting TopState to PLAYABLE also refreshes the hint state through its setter.
		TopState = TopBoardState.PLAYABLE;
		if(BoardUtil.InGameView != null && BoardUtil.InGameView.InGameMenu != null) {
			BoardUtil.InGameView.InGameMenu.UnRegister();
			BoardUtil.InGameView.InGameMenu.Register();
		}
		// Re-binds the booster controller to this board and re-registers its events before the
		// board starts.
		if (BoosterController.instance != null) {
			BoosterController.instance.UnRegister ();
			BoosterController.instance.Board = this;
			BoosterController.instance.RegisterForEvents ();
			BoosterController.instance.SetAllBoardReady (true);
		}
		StartBoard ();
	}

	public void StartBoard()
	{
		StartSwapBalance();
	}

	public bool IsActiveRange(int x, int y)
	{
		// Bounds are min-inclusive and max-exclusive: with ActiveMinX 1 and ActiveMaxX 8, x = 8
		// gives false.
		bool result = x < ActiveMinX || x >= ActiveMaxX || y < ActiveMinY || y >= ActiveMaxY;
		return !result;
	}

	public bool IsBoardRange(int x, int y) {
		// Valid coordinates run from 0 up to TileWidth - 1 and TileHeight - 1.
		bool result = x < 0 || x >= TileWidth || y < 0 || y >= TileHeight;
		return !result;
	}


	public void NormalizeSpawners() {
		if (SpawnersOnBoard != null) {
			// A single equal-ratio dictionary comes from one call and is assigned to every
			// spawner.
			Dictionary<string, float> equalColorRatio = LevelDefinition.DefaultColorRatios ();
			for (int i = 0; i < SpawnersOnBoard.Count; ++i) {
				SpawnerModel spawner = SpawnersOnBoard[i];
				if (spawner != null) {
					spawner.ColorRatios = equalColorRatio;
					// Dynamic maps are dropped and every table and queue cleared, so spawners fall
					// back to the plain equal ratio.
					spawner.DColorRatioMap = null;
					spawner.DynamicSpawnTable = null;
					if (spawner.SpawnTable != null) {
						spawner.SpawnTable.Clear();
					}
					if (spawner.ForcedQueue != null) {
						spawner.ForcedQueue.Clear();
					}
					if (spawner.Restricted != null) {
						spawner.Restricted.Clear();
					}
					if (spawner.RestrictedEntries != null) {
						spawner.RestrictedEntries.Clear();
					}
				}
			}
		}
	}

	public void DeactivateGenerators() {
		// Looks only at the active area. A generator found by block type is marked inactive, so
		// GetRocketDestination no longer files it as GENERATOR.
		BoardUtil.ForAllActive ((x,y) => {
			TileModel tile = GetTile(x,y);
			if (tile != null) {
				BlockModel generator = tile.GetStationaryBlock();
				if (generator != null && generator.Type == BlockTypes.GENERATOR) {
					GeneratorModel gen = generator as GeneratorModel;
					gen.IsActive = false;
				}
			}
		});
	}

	public BlockColors GetRandomColorOnBoard() {
		BlockColors color = BlockColors.NONE;
		List<BlockColors> colorsOnBoard = new List<BlockColors> ();
		// Collects each distinct colour once, so the pick is uniform over colours present, not
		// weighted by how many blocks share a colour.
		BoardUtil.ForAllActive ((x,y) => {
			TileModel tile = GetTile(x,y);
			if (tile != null && tile.HasSwappableBlock()) {
				BlockModel block = tile.SwappableBlock();
                if (block != null && block.Color != BlockColors.NONE && !colorsOnBoard.Contains(block.Color))
                {
                    colorsOnBoard.Add(block.Color);
				}
			}
		});
		// Returns NONE when the active area holds no coloured swappable block.
		if (colorsOnBoard.Count > 0) {
			color = colorsOnBoard[UnityEngine.Random.Range(0, colorsOnBoard.Count)];
		}
		return color;
	}

}
