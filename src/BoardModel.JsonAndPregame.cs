/*
 * Builds a BoardModel from level JSON and then answers board queries and applies pre-game
 * boosters. FromJsonData reads each known key into the model and returns null when the board size
 * is missing. FromJson maps the top-level fields with JsonMapper and re-reads only the tile array.
 * Copy writes the model out and reads it back through FromJsonData. The random tile pickers share
 * a cached, shuffled index array (_shuffledTiles with its cursor and range fields) that persists
 * between calls. The booster path runs from DoWinStreakActionsToBoard or
 * DoOutOfLivesActionsToBoard into CreatePregameActions, which records every tile it picks in
 * _chosenTileList so that isTileReplaceable can skip those tiles on later picks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public partial class BoardModel : MatchFinderBoardContext {
    //Should expect any return write to be checked for null, as if json will not parse
    public static BoardModel FromJsonData( JsonData jsonData ) {
        // The model stays null unless both board dimensions are present, so callers must
        // null-check the result.
        BoardModel returnModel = null;

        // When either dimension key is missing, every other key is ignored and the method returns
        // null.
        if ( jsonData.Keys.Contains( "TileHeight" ) && jsonData.Keys.Contains( "TileWidth" ) ) {
            // The constructor takes width first, then height, while the JSON keys are checked in
            // the opposite order.
            returnModel = new BoardModel( (int) jsonData[ "TileWidth" ], (int) jsonData[ "TileHeight" ] );

            TileModel[ , ] returnTileArr = new TileModel[ returnModel.TileWidth, returnModel.TileHeight ];

            if ( jsonData.Keys.Contains( "Tiles" ) ) {
                // The gold and waffle position lists are replaced only when a tile array is
                // present; otherwise they keep whatever the constructor set.
                returnModel.StartingGoldPositions = new List<Vector2Int>();
                returnModel.StartingWafflePositions = new List<Vector2Int>();
                for ( int i = 0; i < jsonData[ "Tiles" ].Count; i++ ) {
                    // The tile array is read row by row using the width: the quotient is the row
                    // (named x here) and the remainder is the column (named y). For example, with
                    // TileWidth 9, i = 20 gives x = 2 and y = 2, and i = 11 gives x = 1 and y = 2.
                    int x = ( int ) Mathf.Floor( i / returnModel.TileWidth );
                    int y = i % returnModel.TileWidth;
                    // The same column and row pair that indexes the array is passed to the tile
                    // and reused for the gold and waffle positions below, so all three agree on
                    // the [column, row] order.
                    TileModel tmpTile = TileModel.FromJsonData( jsonData[ "Tiles" ][ i ], returnModel, y, x );
                    returnTileArr[ y, x ] = tmpTile;
                    if ( tmpTile.HasPopsicleLayer() ) {
                        // The popsicle list is created only when the first popsicle tile appears,
                        // so it stays null on boards without popsicles.
                        if ( returnModel._popsicles == null ) {
                            returnModel._popsicles = new List<PopsicleModel>();
                        }
                        PopsicleModel pm = tmpTile.PopsicleBlock();
                        returnModel._popsicles.Add( pm );
                    }
                    if ( tmpTile.HasGold() ) {
                        returnModel.StartingGoldPositions.Add( new Vector2Int(y,x));
                    }
                    if ( tmpTile.HasWaffleLayer() ) {
                        returnModel.StartingWafflePositions.Add( new Vector2Int( y, x ) );
                    }
                }

                // Tiles is assigned only here. The conveyor, path and large-obstacle steps below
                // look up tiles, so they depend on this step having run first.
                returnModel.Tiles = returnTileArr;
            }

            //Load Default Spawn Table
            if ( jsonData.Keys.Contains( "ST" ) ) {
                // returnModel is new, so the list is non-null here only if the constructor created
                // one; entries are appended in JSON order.
                if ( returnModel.SpawnTable == null ) {
                    returnModel.SpawnTable = new List<BlockValuePair>();
                }
                for ( int i = 0; i < jsonData[ "ST" ].Count; i++ ) {

                    returnModel.SpawnTable.Add( BlockValuePair.FromJson( jsonData[ "ST" ][ i ] ) );

                }
            }

            //Load Loot Reward
            if ( jsonData.Keys.Contains( JSON_REWARD_LOOT ) ) {
                if ( returnModel.RewardLoots == null ) {
                    returnModel.RewardLoots = new List<BlockValuePair>();
                }
                for ( int i = 0; i < jsonData[ JSON_REWARD_LOOT ].Count; i++ ) {
                    returnModel.RewardLoots.Add( BlockValuePair.FromJson( jsonData[ JSON_REWARD_LOOT ][ i ] ) );
                }
            }

            //Load Loot Penalty
            if ( jsonData.Keys.Contains( JSON_PENALTY_LOOT ) ) {
                if ( returnModel.PenaltyLoots == null ) {
                    returnModel.PenaltyLoots = new List<BlockValuePair>();
                }
                for ( int i = 0; i < jsonData[ JSON_PENALTY_LOOT ].Count; i++ ) {
                    returnModel.PenaltyLoots.Add( BlockValuePair.FromJson( jsonData[ JSON_PENALTY_LOOT ][ i ] ) );
                }
            }

            // -1 marks a pool id that the JSON does not supply. Each id below overwrites it only
            // when its key exists.
            returnModel.RewardPoolId = -1;
            returnModel.PenaltyPoolId = -1;
            returnModel.DualAltLootPoolId = -1;
            returnModel.LargeLootPoolId = -1;
            //Load Loot Id's
            if ( jsonData.Keys.Contains( JSON_MB_REWARD_LOOT ) ) {
                returnModel.RewardPoolId = ( int ) jsonData[ JSON_MB_REWARD_LOOT ];
            }
            if ( jsonData.Keys.Contains( JSON_MB_PENALTY_LOOT ) ) {
                returnModel.PenaltyPoolId = ( int ) jsonData[ JSON_MB_PENALTY_LOOT ];
            }
            if ( jsonData.Keys.Contains( JSON_DUAL_ALT_LOOT ) ) {
                returnModel.DualAltLootPoolId = (int) jsonData[ JSON_DUAL_ALT_LOOT ];
            }
            if ( jsonData.Keys.Contains( JSON_LARGE_LOOT ) ) {
                returnModel.LargeLootPoolId = (int) jsonData[ JSON_LARGE_LOOT ];
            }

            //Load Loot Pools
            if ( jsonData.Keys.Contains( JSON_LOOT_POOLS ) ) {
                if (returnModel.LootPools == null) {
                    returnModel.LootPools = new List<List<BlockValuePair>>();
                }

                // Iterate over array of loot pools
                for (int index = 0; index < jsonData[JSON_LOOT_POOLS].Count; index++) {
                    List<BlockValuePair> lootPool = new List<BlockValuePair>();

                    JsonData jsonLootPool = jsonData[JSON_LOOT_POOLS][index];

                    // Get all loot pool entries from jsonLootPool
                    for (int poolIndex = 0; poolIndex < jsonLootPool.Count; poolIndex++) {
                        lootPool.Add(BlockValuePair.FromJson(jsonLootPool[poolIndex]));
                    }

                    // Add lootPool to LootPools
                    returnModel.LootPools.Add(lootPool);
                }
            }

            //Load Conveyor Belts
            if ( jsonData.Keys.Contains( JSON_CONVEYOR_BELTS ) ) {
                if ( returnModel.ConveyorBelts == null ) {
                    returnModel.ConveyorBelts = new List<ConveyorModel>();
                }
                for ( int i = 0; i < jsonData[ JSON_CONVEYOR_BELTS ].Count; i++ ) {
                    JsonData beltData = jsonData[ JSON_CONVEYOR_BELTS ][ i ];
                    // Belt entries without both X and Y are skipped. The belt model is not built
                    // from JSON here; it is taken from the CONVEYOR layer of the tile that was
                    // already loaded at that position.
                    if (beltData.Keys.Contains("X") && 
                        beltData.Keys.Contains("Y")) {
                        TileModel tmprm = returnModel.GetActiveTile( (int)beltData[ "X" ], (int)beltData[ "Y" ] );
                        if (tmprm != null) {
                            // The "as" cast yields null when the block on the conveyor layer is
                            // not a ConveyorModel, and that null is still added to the list.
                            returnModel.ConveyorBelts.Add( tmprm.GetBlockFromLayer( TilesLayers.Layer.CONVEYOR ) as ConveyorModel);
                        }
                    }
                }
            }

            //Conveyor Links
            if ( jsonData.Keys.Contains( JSON_CONVEYOR_LINKS ) ) {
                if ( returnModel.ConveyorLinks == null ) {
                    returnModel.ConveyorLinks = new List<ConveyorLink>();
                }
                for ( int i = 0; i < jsonData[ JSON_CONVEYOR_LINKS ].Count; i++ ) {
                    JsonData belt = jsonData[ JSON_CONVEYOR_LINKS ][ i ];
                    // Links that ConveyorLinkFromJson rejects come back as null and are left out.
                    ConveyorLink cl = ConveyorLink.ConveyorLinkFromJson( belt );
                    if ( cl != null ) {
                        returnModel.ConveyorLinks.Add( cl );
                    }
                }
            }

            //Load Large Blockers
            if ( jsonData.Keys.Contains( JSON_LARGE_OBSTACLE ) ) {
                    if ( returnModel.LargeObstacles == null ) {
                        returnModel.LargeObstacles = new List<LargeObstacleModel>();
                    }
                    for ( int i = 0; i < jsonData[JSON_LARGE_OBSTACLE].Count; i++ ) {
                        JsonData lObsJSON = jsonData[ JSON_LARGE_OBSTACLE ][ i ];
                        LargeObstacleModel lObs = LargeObstacleModel.LargeObstacleFromJson(lObsJSON);
                        if (lObs != null) {
                            // Each obstacle is placed at the X and Y read from its own JSON,
                            // through the same AddLargeObstacleAt call used elsewhere on the
                            // model.
                            returnModel.AddLargeObstacleAt( lObs.X, lObs.Y, lObs );
                        }
                    }
                }
            

            if ( jsonData.Keys.Contains( JSON_RANDOM_COLOR_GROUP ) ) {
                if ( returnModel.RandomColorPieceGroups == null ) {
                    returnModel.RandomColorPieceGroups = new Dictionary<int, List<Vector2Int>>();
                }

                // The group JSON is an object keyed by group number as text. int.Parse turns each
                // key into the dictionary key and throws on a key that is not an integer.
                foreach (string key in jsonData[JSON_RANDOM_COLOR_GROUP].Keys ) {
                    List<Vector2Int> returnList = new List<Vector2Int>();
                    JsonData innerJson = jsonData[ JSON_RANDOM_COLOR_GROUP ][ key ];
                    // A group with no coordinates gets no dictionary entry at all. Unlike the tile
                    // loop above, X and Y are stored here in the order they are read.
                    if (innerJson.Count > 0) { 
                        for (int i = 0; i < innerJson.Count; i++) {
                            int x = (int) innerJson[ i ][ "X" ];
                            int y = (int) innerJson[ i ][ "Y" ];
                            returnList.Add(new Vector2Int(x, y));
                        }
                    
                        returnModel.RandomColorPieceGroups.Add( int.Parse(key), returnList );
                    }
                }
            }

            if (jsonData.Keys.Contains(COLOR_RATIO_MAP_KEY)) {
                returnModel.ColorRatioMap = SpawnerModel.ParseColorRatioJson(jsonData[COLOR_RATIO_MAP_KEY]);
            }

            if (jsonData.Keys.Contains("InitialColorRatio")) {
                // The ratio dictionary is replaced rather than appended to, and each value is cast
                // to float.
                returnModel.InitialColorRatio = new Dictionary<string, float>();
                foreach(string key in jsonData["InitialColorRatio"].Keys) {
                    returnModel.InitialColorRatio.Add(key, (float) jsonData["InitialColorRatio"][key]);
                }
            }

            if (jsonData.Keys.Contains("objectives")) {
                returnModel.ObjectiveWeight = ObjectiveWeightModel.FromJson(jsonData["objectives"]);
            }
            if ( jsonData.Keys.Contains( "FQ" ) ) {
                if ( returnModel.ForcedQueue == null ) {
                    returnModel.ForcedQueue = new List<BlockModel>();
                }
                // Forced-queue blocks are appended in JSON order through BlockModel.FromJsonData.
                for ( int i = 0; i < jsonData[ "FQ" ].Count; i++ ) {
                    returnModel.ForcedQueue.Add( BlockModel.FromJsonData( jsonData[ "FQ" ] [ i ] ) );
                }
            }
            if ( jsonData.Keys.Contains( "ShoeMgr" ) ) {
                returnModel.ShoeMgr = DropdownManager.FromJsonData( jsonData[ "ShoeMgr" ] );
            }
            if (jsonData.Keys.Contains( "HippoModeMgr" ) ) {
                returnModel.HippoModeMgr = HippoModeManager.FromJsonData( jsonData[ "HippoModeMgr" ] );    
            }
            if ( jsonData.Keys.Contains( "CompanionPath" ) ) {
                if (returnModel.CompanionPath == null) {
                    returnModel.CompanionPath = new List<Vector2Int>();
                }
                for (int i = 0; i < jsonData["CompanionPath"].Count; i++) {
                    // Path points use lowercase x and y keys, unlike the conveyor entries. Each
                    // point must land on an active tile, because the result of GetActiveTile is
                    // used without a null check to set the tile's path flag.
                    Vector2Int path = new Vector2Int((int) jsonData["CompanionPath"][i]["x"], (int) jsonData["CompanionPath"][i]["y"]);
                    returnModel.GetActiveTile( path.x, path.y).IsCompanionPathTile = true;
                    returnModel.CompanionPath.Add(path);
                }
            }

            if (jsonData.Keys.Contains("RivalPath")) {
                if (returnModel.RivalPath == null) {
                    returnModel.RivalPath = new List<Vector2Int>();
                }
                for (int i = 0; i < jsonData["RivalPath"].Count; i++) {
                    Vector2Int path = new Vector2Int((int) jsonData["RivalPath"][i]["x"], (int) jsonData["RivalPath"][i]["y"]);
                    returnModel.GetActiveTile(path.x, path.y).IsRivalPathTile = true;
                    returnModel.RivalPath.Add(path);
                }
            }

            // MaxObstacleLayers is assigned only when the key exists; otherwise it keeps its
            // constructed value.
            if(jsonData.Keys.Contains(JSON_MAX_OBSTACLE_LAYER)) {
                returnModel.MaxObstacleLayers = (int)jsonData[JSON_MAX_OBSTACLE_LAYER];
            }
            if(jsonData.Keys.Contains(JSON_OBSTACLE_CARRIER_PATH)) {
                if (returnModel.ObstacleCarrierPath == null) {
                    returnModel.ObstacleCarrierPath = new List<Vector2Int>();
                }
                for (int i = 0; i < jsonData[JSON_OBSTACLE_CARRIER_PATH].Count; i++) {
                    Vector2Int path = new Vector2Int((int) jsonData[JSON_OBSTACLE_CARRIER_PATH][i]["x"], (int) jsonData[JSON_OBSTACLE_CARRIER_PATH][i]["y"]);
                    returnModel.GetActiveTile(path.x, path.y).IsCarrierPathTile = true;
                    returnModel.ObstacleCarrierPath.Add(path);
                }
            }
            // Runs once all tiles and layers are in place, even when the JSON had no tile array.
            returnModel.PopulatePopsicles();
        }

        return returnModel;
    }

    public static BoardModel FromJson( string json ) {
        // JsonMapper fills the public fields directly from the string. The same string is then
        // parsed a second time into JsonData, because the tile grid must be built separately.
        BoardModel returnModel = JsonMapper.ToObject<BoardModel>( json );

        // Load tiles
        JsonReader readString = new JsonReader( json );
        JsonData readData = JsonMapper.ToObject( readString );

        TileModel[ , ] returnTileArr = new TileModel[ returnModel.TileWidth, returnModel.TileHeight ];
        if ( readData.Keys.Contains( "Tiles" ) ) {
            for ( int i = 0; i < readData[ "Tiles" ].Count; i++ ) {
                TileModel tmpTile = TileModel.FromJson( readData[ "Tiles" ][ i ].ToJson() );
                // This path expects column-major tile order and divides by the height. For
                // example, with TileHeight 8, i = 10 gives x = 1 and y = 2, stored at [1, 2].
                int x = (int) Mathf.Floor( i / returnModel.TileHeight );
                int y = i % returnModel.TileHeight;
                returnTileArr[ x, y ] = tmpTile;
            }
            returnModel.Tiles = returnTileArr;
        } else {
            // Without a tile array, an error is logged and Tiles keeps whatever JsonMapper left;
            // the two calls below still run.
            Log.Error( typeof( BoardModel ), "Error parsing BoardModel json - no Tiles exist" );
        }
        returnModel.PopulatePopsicles();
        // PopulatePopsicles and InitAfterJsonParse run after Tiles is set, so they see the
        // finished grid.
        returnModel.InitAfterJsonParse();
        return returnModel;
    }

    public static BoardModel Copy(BoardModel ld)
    {
        // The copy is built only from what ToJson writes. Any state ToJson does not serialize is
        // absent from the returned board, and the board that was passed in is not changed.
        string json = ld.ToJson(true, null);

        JsonData writtenValues = JsonMapper.ToObject(json);       
        // A copy goes through the keyed loader, so it returns null when the written JSON lacks
        // TileWidth or TileHeight.
        return FromJsonData(writtenValues);
    }

    

    public void FillBoardWithAnyMatchObjects()
    {
        // Covers the whole grid from 0 to TileHeight and TileWidth, not just the active range, and
        // asks the resource manager for the "any" block once per cell.
        for (int y = 0; y < this.TileHeight; y++)
        {
            for (int x = 0; x < this.TileWidth; x++)
            {               
                BlockModel bm = GameResourceManager.instance.GetBlockModel("any");
                this.AddBlockAt(x, y, bm);
            }
        }
    }

    public bool HasSpawners() {
        bool hasSpawners = false;
        // Scans every cell with no early exit. Cells where GetActiveTile returns null are skipped.
        for (int y = 0; y < TileHeight; y++) {
            for (int x = 0; x < TileWidth; x++) {
                TileModel tm = GetActiveTile(x, y);
                if (tm != null && tm.HasSpawner()) {
                    hasSpawners = true;
                }
            }
        }
        return hasSpawners;
    }

    //for challenge goals and goal types
    public int CountTypeOnBoard( string typeName, int xMin, int xMax, int yMin, int yMax ) {
        // Bounds are half-open: x runs over [xMin, xMax) and y over [yMin, yMax). The "hippo" case
        // ignores the bounds entirely.
        int returnCount = 0;
        if (typeName == "gold_showing") {
            //we want to count the goal blocks that is layered with gold can
            for (int x = xMin; x < xMax; x++) {
                for (int y = yMin; y < yMax; y++) {
                    TileModel tm = this.GetActiveTile( x, y );
                    // Counts each tile in range that reports gold. The tile is dereferenced before
                    // anything else, so every coordinate in the range must give a tile.
                    if (this.Tiles != null && tm.HasGold()) {
                        returnCount++;
                    }
                }    
            }
        } else if (typeName == "hippo") {
            if (HippoModeMgr != null) {
                returnCount = HippoModeMgr.GetGoalCount();
            } else {
                returnCount = 0;
            }
        } else {

            // The named block acts as a template. Its TileLayer picks which layer to read on each
            // tile, and its Type and Color are compared against the block found there.
            BlockModel retrievedBlockModel = GameResourceManager.instance.GetBlockModel(typeName);
            for (int b = xMin; b < xMax; b++) {
                for (int i = yMin; i < yMax; i++) {
                    TileModel tm = this.GetActiveTile(b, i);
                    if (this.Tiles != null) {

                        BlockModel boardBlock = tm.GetBlockFromLayer(retrievedBlockModel.TileLayer);
                        if (boardBlock != null) {
                            // A template with color NONE matches on type alone. Layered matches
                            // add their Breaks value rather than 1, so a layered block with Breaks
                            // 3 adds 3 to the count.
                            if (retrievedBlockModel.Color == BlockColors.NONE) {
                                if (boardBlock.Type == retrievedBlockModel.Type) {
                                    if (boardBlock.IsLayered) {
                                        LayeredBlockModel lbm = (LayeredBlockModel)boardBlock;
                                        returnCount += lbm.Breaks;
                                    } else {
                                        returnCount++;
                                    }
                                }
                            } else if (boardBlock.Type == retrievedBlockModel.Type && boardBlock.Color == retrievedBlockModel.Color) {
                                returnCount++;
                            }
                        }
                    }
                }
            }
        }
        return returnCount;
    }

    public void ShiftRandomGroupsForResize(Vector2Int dir) {
        if (RandomColorPieceGroups != null) {
            foreach (int key in RandomColorPieceGroups.Keys) {
                List<Vector2Int> coords = RandomColorPieceGroups[key];
                if (coords != null) {
                    for (int i = 0; i < coords.Count; i++) {
                        // Vector2Int is a struct, so the sum is written back into the list slot.
                        // For example, (2,3) shifted by (1,0) becomes (3,3).
                        coords[i] += dir;
                    }
                }
            }
        }
    }

    public void AddToRandomGroup( int n, Vector2Int coord ) {
        if ( RandomColorPieceGroups != null ) {
            // When the dictionary itself is null, nothing happens. An existing group gains the
            // coordinate only if it is not already listed, which keeps each group free of
            // duplicates.
            if ( RandomColorPieceGroups.ContainsKey( n ) ) {
                bool found = false;
                List<Vector2Int> coordList = RandomColorPieceGroups[ n ];
                if (coordList != null) {
                    for (int i = 0; i < coordList.Count; i++) {
                        Vector2Int key = coordList[i];
                            if (key.x == coord.x && coordList[ i ].y == coord.y) {
                                found = true;
                                break;
                            }
                        }
                    if (!found) {
                        coordList.Add(coord);
                    }
                }
                
            } else {
                // A new group number gets a fresh list that starts with this one coordinate.
                List<Vector2Int> coordList = new List<Vector2Int>();
                RandomColorPieceGroups.Add( n, coordList );
                coordList.Add( coord );
            }
        }
    }

    public void RemoveFromRandomGroup(Vector2Int coord) {
        if (RandomColorPieceGroups != null) {
            // Removes the first matching coordinate from every group that holds it. Groups left
            // empty keep their key.
            foreach (int groupNum in RandomColorPieceGroups.Keys) {
                List<Vector2Int> coords = RandomColorPieceGroups[groupNum];
                if (coords != null) {
                    for (int i = 0; i < coords.Count; i++) {
                        Vector2Int key = coords[i];
                        if (key.x == coord.x && coords[i].y == coord.y) {
                            coords.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }
    }

    public TileModel GetLootDestination(TileModel[] excludes) {
        TileModel returnTile = null;
        // A buffable block is preferred. Only when none exists is a random empty tile chosen
        // instead, and the result is null when neither exists.
        BlockModel replaceableBlock = GetBlockToBuff(excludes);
        if (replaceableBlock != null) {
            returnTile = GetTile( replaceableBlock.X, replaceableBlock.Y );
        } else {
            List<TileModel> empties = new List<TileModel>();
            ForAllActiveTiles( (t) => {
                // Only unoccupied, active, replaceable tiles are candidates. Exclusion is by X and
                // Y, not by reference.
                if (!t.IsOccupied && t.Active && TileModel.CanReplaceTile(t)) {
                    //Only add empty tiles if they are not excluded by loot spawn rules
                    if (excludes != null) {
                        bool excluded = false;
                        for (int i = 0; i < excludes.Length; i++) {
                            if (excludes[i].X == t.X && excludes[i].Y == t.Y) {
                                excluded = true;
                                break;
                            }
                        }
                        if (!excluded) {
                            empties.Add(t);
                        }
                    } else {
                        empties.Add(t);
                    }
                }
            });

            if (empties.Count > 0) {
                // The integer form of Random.Range excludes its upper bound, so every index from 0
                // to Count - 1 can be picked.
                int num = UnityEngine.Random.Range(0,empties.Count);
                returnTile = empties[num];
            }
        }
        return returnTile;
    }

    void forTilesInRange(int x1, int y1, int x2, int y2, TileOp op) {
        // Both corners must pass IsActiveRange, or the operation runs on no tile. The loop treats
        // x2 and y2 as exclusive bounds.
        if (IsActiveRange(x1,y1) && IsActiveRange(x2, y2)) {
            for (int i = x1; i < x2; i++) {
                for (int j = y1; j < y2; j++) {
                    TileModel tm = GetTile(i, j);
                    op(tm);
                }
            }
        }
    }

    bool canGenerateLootOnBlock(TileModel tile, BlockModel block) {
        bool generateOnBlock = false;
        if (block != null) {
            // Loot may go only on a plain match block that is not a goal block, not contained, not
            // under a builder, and has both of its first two Properties flags false. Any other
            // block, or null, rejects the tile.
            if (!BlockModel.IsGoalBlock( block, MyGoalTrackers)) {
                if (block.Type == BlockTypes.MATCH) {
                    if (!block.IsContained) {
                        if (tile.BuilderBlock() == null) {
                            if (!block.Properties[0] && !block.Properties[1] ) {
                                generateOnBlock = true;
                            }
                        }
                    }
                }
            }
        }
        return generateOnBlock;
    }

    public BlockModel GetBlockToBuff(TileModel[] excludes) {
        BlockModel returnModel = null;
        List<BlockModel> candidates = new List<BlockModel>();
        // Collects the swappable block of every replaceable tile that passes
        // canGenerateLootOnBlock and is not listed in excludes (compared by X and Y), then picks
        // one uniformly at random, or returns null when there are no candidates.
        ForAllActiveTiles( (t) => {
            if (TileModel.CanReplaceTile(t)) {
                BlockModel bm = t.SwappableBlock();
                if (canGenerateLootOnBlock( t, bm)) {
                    //Only add tiles if they are not excluded by loot spawn rules
                    if (excludes != null) {
                        bool excluded = false;
                        for (int i = 0; i < excludes.Length; i++) {
                            if (excludes[i].X == t.X && excludes[i].Y == t.Y) {
                                excluded = true;
                                break;
                            }
                        }
                        if (!excluded) {
                            candidates.Add(bm);
                        }
                    } else {
                        candidates.Add(bm);
                    }
                }
            }
        });
        if (candidates.Count > 0) {
            int num = UnityEngine.Random.Range(0,candidates.Count);
            returnModel = candidates[num];
        }
        return returnModel;
    }

    public TileModel GetAnimalBoosterTile() {
        TileModel returnModel = null;
        List<TileModel> candidates = new List<TileModel>();
        // Candidate tiles need an uncontained match block with no builder and no block hider.
        // Unlike GetBlockToBuff, goal blocks, the Properties flags and excludes are not checked
        // here.
        ForAllActiveTiles( (t) => {
            if (TileModel.CanReplaceTile( t )) {
                BlockModel bm = t.SwappableBlock();
                if (bm != null) {
                    if (bm.Type == BlockTypes.MATCH)
                    {
                        if (!bm.IsContained)
                        {
                            if (t.BuilderBlock() == null)
                            {
                                if (t.GetBlockHider() == null)
                                {
                                    candidates.Add(t);
                                }
                            }
                        }
                    }
                }
            }
        });
        if (candidates.Count > 0) {
            int num = UnityEngine.Random.Range(0,candidates.Count);
            returnModel = candidates[num];
        }
        return returnModel;
    }

    public TileModel GetRandomTile(Func<TileModel, bool> predicate, int maxTries = 1000)
    {
        // Rebuilds the shuffled index table only when the size of the active range has changed.
        CheckShuffle();

        TileModel tile = null;
        while (tile == null || !predicate(tile))
        {
            // The try counter is reduced before each draw, so at most maxTries - 1 tiles are
            // examined. With maxTries 1000 that is 999 draws, and with maxTries 1 the result is
            // null without any draw.
            maxTries--;
            if (maxTries <= 0)
            {
                tile = null;
                break;
            }

            // The cursor persists between calls, so successive calls continue through the same
            // shuffled sequence and wrap to the start at the end.
            int index = _shuffledTiles[_shuffledIndex++];
            if (_shuffledIndex >= _shuffledTiles.Length)
            {
                _shuffledIndex = 0;
            }

            // The index is turned into coordinates using the active range width. For example, with
            // ActiveMinX 1 and a range width of 6, index 14 gives x = 1 + 2 = 3 and y = ActiveMinY
            // + 2.
            int x = ActiveMinX + (index % _shuffledRangeX);
            int y = ActiveMinY + (index / _shuffledRangeX);

            tile = GetActiveTile(x, y);
        }

        return tile;
    }

    void CheckShuffle()
    {
        int rangeX = ActiveMaxX - ActiveMinX;
        int rangeY = ActiveMaxY - ActiveMinY;
        if (_shuffledTiles == null || rangeX != _shuffledRangeX || rangeY != _shuffledRangeY)
        {
            // Every cell index from 0 to length - 1 appears ten times before shuffling. For
            // example, a 6 by 5 active range gives 30 cells and 300 entries. The offsets are
            // applied at lookup, so a range that moves without changing size reuses the old table.
            int length = rangeX * rangeY;
            _shuffledTiles = new int[length * 10];
            for (int i = 0; i < _shuffledTiles.Length; i++)
            {
                _shuffledTiles[i] = i % length;
            }
            Util.ShuffleArray<int>(ref _shuffledTiles);

            _shuffledRangeX = rangeX;
            _shuffledRangeY = rangeY;
            _shuffledIndex = 0;
        }
    }

    public TileModel GetTileForBonusMoves(int maxTries = 10)
    {
        TileModel returnTile = null;
        // Each try draws a shuffleable tile and accepts it only when its swappable block is
        // neither a power-up nor a rainbow. If no try succeeds, the last tile drawn is returned
        // anyway, which may be a power-up tile or null.
        for (int i = 0; i < maxTries; i++) {
            returnTile = GetRandomTile(t => t != null && t.Active && t.HasSwappableBlock() && BlockModel.CanShuffleBlock(t.SwappableBlock()), MAX_ITERATIONS);
            if (returnTile != null) {
                if (returnTile.HasSwappableBlock() && !returnTile.SwappableBlock().IsPowerUp
                    && returnTile.SwappableBlock().Type != BlockTypes.RAINBOW) {
                    break;
                }
            }
        }
        return returnTile;
    }
    public bool HasPowerUp()
    {
        bool hasPower = false;
        // Scans the active range column by column, starting each column from its highest row
        // index, and stops at the first power-up or rainbow. Every cell in the range must give a
        // tile, since the tile is used without a null check.
        for (int x = ActiveMinX; x < ActiveMaxX; x++) {
            for (int y = ActiveMaxY - 1; y >= ActiveMinY; y--) {
                TileModel tm = GetActiveTile(x, y);
                if (tm.Active) {
                    BlockModel bm = tm.SwappableBlock();
                    if (bm != null) {
                        if (bm.IsPowerUp || bm.Type == BlockTypes.RAINBOW) {
                            hasPower = true;
                            break;
                        }
                    }
                }
            }
            if (hasPower) {
                break;
            }
        }
        return hasPower;
    }

    public bool IsGoalBlock(BlockModel bm) {
        bool retval = false;
        if (bm != null) {
            // A goal with color NONE accepts any color of its block type. A null block returns
            // false.
            for (int i = 0; i < MyGoalTrackers.Count; i++) {
                if (bm.Type == MyGoalTrackers[i].MyGoal.BlockType) {
                    if (bm.Color == MyGoalTrackers[i].MyGoal.Color || MyGoalTrackers[i].MyGoal.Color == BlockColors.NONE) {
                        retval = true;
                        break;
                    }
                }
            }
        }
        return retval;
    }

    public bool HasResourceBlock(BlockColors type) {
        bool hasThing = false;
        // Returns true as soon as any active tile's swappable block has the given color; the
        // search order matches HasPowerUp.
        for (int x = ActiveMinX; x < ActiveMaxX; x++) {
            for (int y = ActiveMaxY - 1; y >= ActiveMinY; y--) {
                TileModel tm = GetActiveTile(x, y);
                if (tm.Active) {
                    BlockModel bm = tm.SwappableBlock();
                    if (bm != null && bm.Color == type) {
                        hasThing = true;
                        break;
                    }
                }
            }
            if (hasThing) {
                break;
            }
        }
        return hasThing;
    }

    public void QueuePowerUps() {
        for (int x = ActiveMinX; x < ActiveMaxX; x++) {
            for (int y = ActiveMaxY - 1; y >= ActiveMinY; y--) {
                TileModel tm = GetActiveTile(x, y);
                if (tm.Active) {
                    BlockModel bm = tm.SwappableBlock();
                    if (bm != null) {
                        if (bm.IsPowerUp || bm.Type == BlockTypes.RAINBOW) {
                            // Every power-up and rainbow block is appended with no duplicate
                            // check, so calling this twice queues each one twice.
                            ExplodeQueue.Add(bm);
                        }
                    }
                }
            }
        }
    }

    public void DisableInteractionOnBlocks( List<Vector2Int> exceptionList = null) {
        for ( int y = ActiveMinY; y < ActiveMaxY; y++ ) {
            for ( int x = ActiveMinX; x < ActiveMaxX; x++ ) {
                bool exception = false;
                if (exceptionList != null) {
                    for (int i = 0; i < exceptionList.Count; i++) {
                        Vector2Int pos = exceptionList[i];
                        if (pos.x == x && pos.y == y) {
                            exception = true;
                            break;
                        }
                    }
                }
                TileModel tm = GetActiveTile( x, y );
                if (tm != null) {
                    // Excepted tiles are explicitly re-enabled rather than left as they were. A
                    // null list disables every tile in the active range.
                    tm.IsInteractionDisabled = !exception;
                }
            }
        }
    }

    public void EnableInteractionOnAllBlocks() {
        for (int y = ActiveMinY; y < ActiveMaxY; y++) {
            for (int x = ActiveMinX; x < ActiveMaxX; x++) {
                TileModel tm = GetActiveTile(x, y);
                if (tm != null) {
                    // Clears the disabled flag on every tile in the active range, undoing
                    // DisableInteractionOnBlocks.
                    tm.IsInteractionDisabled = false;
                }
            }
        }
    }
    /// <summary>
    /// Apply the win streak booster actions to the board according to the list.
    /// </summary>
    public float DoWinStreakActionsToBoard(List<PregameItemType> pregameItems)
    {
        float jumpDurationTotal = 0f;
        if (pregameItems != null)
        {
            // The first jump waits one sequence jump duration. The total returned is the jump path
            // duration plus the ending jump, or 0 when the list is null.
            float jumpDuration = GameConfig.instance.Board.BoosterSequenceJumpDuration;
            List<BoosterRainbowJumpData> winStreakJumps = CreatePregameActions(pregameItems, jumpDuration);
            
            if (winStreakJumps != null)
            {
                // The event is raised whenever a jump list is returned, even when it holds no
                // jumps.
                WinStreakBoosterUsedEvent.Invoke(winStreakJumps);
                jumpDurationTotal += PregameItemUtils.GetJumpPathDuration(winStreakJumps, jumpDuration);
                jumpDurationTotal += GameConfig.instance.Board.BoosterRainbowEndingJumpDuration;
            }
        }

        return jumpDurationTotal;
    }

    /// <summary>
    /// Apply the out of lives booster actions to the board according to the list.
    /// </summary>
    public void DoOutOfLivesActionsToBoard(List<PregameItemType> pregameItems) {
        if (pregameItems != null) {
            // Here the initial delay is the sum of the jump, anticipation and animal charge
            // durations, and no total is returned to the caller.
            float jumpDuration = GameConfig.instance.Board.BoosterSequenceJumpDuration
                + GameConfig.instance.Board.BoosterSequenceAnticipationDuration
                + GameConfig.instance.Board.BoosterAnimalChargeDuration;
            List<BoosterRainbowJumpData> outOfLifeJump = CreatePregameActions(pregameItems, jumpDuration);
            if (outOfLifeJump != null) {
                OutOfMovesBoosterUsedEvent.Invoke(outOfLifeJump);
            }
        }
    }

    /// <summary>
    /// Do perform actions for pre-game booster items and return jump data list.
    /// </summary>
    /// <param name="pregameItems">list of pre-game booster item types</param>
    /// <param name="initialDelay">initial delay of new jump path</param>
    /// <returns>list of jump data</returns>
    private List<BoosterRainbowJumpData> CreatePregameActions(List<PregameItemType> pregameItems, float initialDelay) {
        JumpPath jumpPath = new JumpPath();

        List<PregameActionData> actionList = new List<PregameActionData>();
        int totalPregameMoves = 0;
        foreach (PregameItemType itemType in pregameItems) {
            // Moves and freeze-hare items are merged into a single count. Freeze-hare counts only
            // in RACE mode and moves count only outside it. For example, [Moves, Moves, Bomb]
            // outside RACE gives a count of 2 plus a bomb action, while [Moves, FreezeHare] in
            // RACE gives a count of 1.
            if (itemType == PregameItemType.PregameMoves || itemType == PregameItemType.PregameFreezeHare) {
                if (itemType == PregameItemType.PregameFreezeHare && MyCompanionMode == CompanionMode.RACE) {
                    totalPregameMoves++;
                } else if (itemType == PregameItemType.PregameMoves && MyCompanionMode != CompanionMode.RACE){
                    totalPregameMoves++;
                }
            }else {
                IPregameStrategy strategy = PregameActionFactory.Create(itemType);
                if (strategy != null) {
                    PregameActionData data = default(PregameActionData);
                    data.action = strategy;
                    data.tile = strategy.ChooseTile(this);
                    // The chosen tile is recorded at once, so strategies that choose afterwards
                    // skip it through isTileReplaceable. This list is not cleared here, so it
                    // keeps growing across calls.
                    _chosenTileList.Add(data.tile);
                    actionList.Add(data);
                }
            }
        }

        if (totalPregameMoves > 0) {
            // All counted items become one action that carries the total count; in RACE mode the
            // freeze-hare action replaces the moves action.
            IPregameStrategy strategy = new PregameMovesAction(totalPregameMoves);
            if (MyCompanionMode == CompanionMode.RACE) {
                strategy = new PregameFreezeHareAction(totalPregameMoves);
            }
            if (strategy != null) {
                PregameActionData data = default(PregameActionData);
                data.action = strategy;
                TileModel t = strategy.ChooseTile(this);
                data.tile = t;
                _chosenTileList.Add(data.tile);
                actionList.Add(data);
            }
        }

        if (actionList.Count > 0) {
            // Sorts by tile Y in descending order, and actions without a tile go last. List.Sort
            // is not stable, so actions sharing a Y may run in any order.
            actionList.Sort((PregameActionData a, PregameActionData b) => {
                int result = 0;
                if (a.tile != null && b.tile != null)
                {
                    result = b.tile.Y.CompareTo(a.tile.Y);
                }
                else if (a.tile != null)
                {
                    result = -1;
                }
                else if (b.tile != null)
                {
                    result = 1;
                }

                return result;
            });

            foreach (PregameActionData data in actionList) {
                IPregameStrategy strategy = data.action;
                TileModel t = data.tile;

                if (strategy != null) {
                    if (t != null) {
                        // The jump for this action is added before the duration is measured, so
                        // each action executes after the delay of every jump up to and including
                        // its own. An action without a tile uses the duration so far.
                        PregameItemUtils.AddJumpData(this, jumpPath, t);
                    }

                    float jumpDurationTotal = PregameItemUtils.GetJumpPathDuration(jumpPath.JumpDataList, initialDelay);
                    strategy.Execute(this, jumpDurationTotal);
                }
            }
        }

        return jumpPath.JumpDataList;
    }

    /// <summary>
    /// Choose a single tile to replace.
    /// </summary>
    public TileModel chooseTile(PregameItemType itemType) {
        TileModel tmr = new TileModel();

        int iterations = 0;
        // Each pass draws a replaceable tile and places the booster block on it, then keeps it
        // only if the board still has a valid move. Otherwise the original block is put back and
        // another pass is tried, up to MAX_ITERATIONS passes.
        do {
            tmr = GetRandomTile(isTileReplaceable, MAX_ITERATIONS);
            if (tmr != null && GameResourceManager.instance != null && iterations < MAX_ITERATIONS) {
                bool isRaceOrPathMode = ( MyCompanionMode == CompanionMode.RACE ||
                                          MyCompanionMode == CompanionMode.PATH );
                string blockType = toBlockType(itemType, isRaceOrPathMode);
                if (!String.IsNullOrEmpty(blockType)) {
                    BlockModel tmp = GameResourceManager.instance.GetBlockModel( blockType );
                    if (tmp != null) {
                        BlockModel sb = tmr.SwappableBlock();
                        if (sb != null && !sb.IsContained && sb.Type == BlockTypes.MATCH) {
                            // The booster takes the color of the match block it replaces, or a
                            // color drawn from ColorRatios if that block has none. A rainbow
                            // always ends with no color.
                            tmp.Color = sb.Color;
                            if (tmp.Color == BlockColors.NONE) {
                                tmp.Color = SpawnerModel.GetColorFromRatio(ColorRatios);
                            }
                            if (tmp.Type == BlockTypes.RAINBOW) {
                                tmp.Color = BlockColors.NONE;
                            }
                            tmr.SetSwappableBlock( tmp );
                        } else {
                            // A tile whose swappable block is contained or not a match block is
                            // skipped without being changed.
                            iterations++;
                            continue;
                        }

                        //Ensure a valid move still exists
                        if (!HasValidMove()) {
                            // The original block is restored. If this was the last allowed pass,
                            // the loop ends and the tile is still returned with its original
                            // block.
                            tmr.SetSwappableBlock(sb);
                            iterations++;
                        } else {
                            break;
                        }
                    }
                } else {
                    // An item type with no block mapping ends the search with null.
                    tmr = null;
                    break;
                }
            } else {
                tmr = null;
                break;
            }
        } while (iterations < MAX_ITERATIONS);
        return tmr;
    }

    bool isTileReplaceable(TileModel tm) {
        // Tiles already picked in this or an earlier booster pass are rejected by reference
        // comparison against _chosenTileList.
        return tm != null && tm.Active && tm.HasSwappableBlock() && tm.CanBeReplaced && canReplaceAsPregameBooster(tm.SwappableBlock()) && _chosenTileList.FindIndex((TileModel l) => { return l == tm; }) < 0;
    }

    bool canReplaceAsPregameBooster(BlockModel bm) {
        // Dropdown, shoe, block-hider, rainbow, alternator and contained blocks are never replaced
        // by a booster.
        return bm != null && bm.Type != BlockTypes.DROPDOWN && bm.Type != BlockTypes.SHOE && bm.Type != BlockTypes.BLOCK_HIDER && !bm.IsAlternator && !bm.IsContained && !(bm.Type == BlockTypes.RAINBOW);
    }

    static string toBlockType(PregameItemType itemType, bool isRaceOrPathMode) {
        string blockType;
        switch (itemType) {
            case PregameItemType.PregameBomb:
                blockType = "any_bomb_breaker";
                break;
            case PregameItemType.PregameRainbow:
                blockType = "rainbow";
                break;
            case PregameItemType.PregameCross:
                blockType = "any_x_breaker";
                break;
            case PregameItemType.PregameLine:
                blockType = "any_column_breaker";
                // The integer Random.Range(0, 2) returns 0 or 1, so a row breaker and a column
                // breaker are equally likely.
                if (UnityEngine.Random.Range(0, 2) == 1) {
                    blockType = "any_row_breaker";
                }
                break;
            case PregameItemType.PregameTortoiseToken:
                // The tortoise token maps to a block only in race or path mode; otherwise it
                // returns null, and chooseTile then returns null as well.
                if (isRaceOrPathMode) {
                    blockType = "any_shoe";
                } else {
                    blockType = null;
                }
                break;
            case PregameItemType.PregameButterfly:
                blockType = "any_rocket";
                break;
            default:
                // Any item type not listed above is logged as a warning and returns null.
                Log.Warning(typeof(BoardModel), "Unknown pre-game booster type.");
                blockType = null;
                break;
        }
        return blockType;
    }
}
