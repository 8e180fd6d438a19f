/*
 * Chooses which block a spawner produces next and keeps the tables that drive that choice: a
 * forced queue, goal-driven spawns, a weighted spawn table and color ratios. SpawnBlock asks these
 * sources in a fixed order and keeps the first non-null block. It then raises the timed-block
 * event and updates the shoe counters held in ShoeMgr. The active color ratio and spawn table can
 * be swapped by a move key or by objective progress, depending on DynamicBalanceMode. ToJson
 * writes either a compact form with short keys or a full reflection dump, and FromJsonData reads
 * the compact form back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using LitJson.Extensions;

[System.Serializable]
public class SpawnerModel
{
    /// <summary>
    /// Selects which update method may change ColorRatios: MOVE lets UpdateMoveColorRatio switch by
    /// key, and OBJECTIVE lets UpdateObjectiveColorRatio switch by progress threshold. Each method
    /// does nothing under the other mode, and MOVE is the default value.
    /// </summary>
    public enum ColorBalanceMode
    {
        MOVE = 0,
        OBJECTIVE = 1,
    }
    
    public ColorBalanceMode DynamicBalanceMode;
    
    /// <summary>
    /// Each location carries a distinct integer value. In the code shown, only TOP is assigned, by
    /// every constructor.
    /// </summary>
    public enum SpawnerLocation
    {
        TOP = 90,
        BOTTOM = 270,
        RIGHT = 0,
        LEFT = 180
    }
    
    public SpawnerLocation MyLocation;
    /// <summary>
    /// Maps a move key or a progress threshold, kept as a string, to a table of color-name weights.
    /// ColorRatios holds the table in use and is assigned by reference from this map.
    /// GetStringFromRatio therefore removes the non-color keys from the map entry itself.
    /// </summary>
    public Dictionary<string, Dictionary<string, float>> DColorRatioMap;
    public Dictionary<string, float> ColorRatios;
    public List<BlockModel> ForcedQueue;
    /// <summary>
    /// Restricted holds block names as read from "RestrictedSpawns". RestrictedEntries holds the
    /// resolved BlockModels that isRestricted actually checks.
    /// </summary>
    public List<String> Restricted;
    public List<BlockModel> RestrictedEntries;
    
    /// <summary>
    /// Weighted entries for GetBlockFromSpawnEntries. _originalSpawnTableCopy is set only by the
    /// copy constructor and is used to restore the table when no dynamic threshold applies.
    /// DynamicSpawnTable is keyed by progress thresholds as strings.
    /// </summary>
    public List<BlockValuePair> SpawnTable;
    private List<BlockValuePair> _originalSpawnTableCopy;
    public Dictionary<string, List<BlockValuePair>> DynamicSpawnTable;

    /// <summary>
    /// Optional. When it is null, shoes from the spawn table are not blocked, GetShoeBlock returns
    /// null and SpawnGoal spawns nothing.
    /// </summary>
    public DropdownManager ShoeMgr;
    /// <summary>
    /// The OnBoard counts of these trackers are summed in SpawnGoal, and any goal block on the
    /// board stops goal spawning.
    /// </summary>
    public List<GoalTrackerModel> GoalTrackers;

    /// <summary>
    /// SpawnBlock compares this with "default" to choose between its two source arrays.
    /// </summary>
    public string Name;
    public bool Active;

    /// <summary>
    /// DColorRatioMap and ShoeMgr stay null here, so ColorRatios is simply the default table.
    /// </summary>
    public SpawnerModel () {
        MyLocation = SpawnerLocation.TOP;
        GoalTrackers = new List<GoalTrackerModel>();
        Active = true;
        Name = "default";
        ColorRatios = LevelDefinition.DefaultColorRatios();
        SpawnTable = new List<BlockValuePair>();
        DynamicSpawnTable = new Dictionary<string, List<BlockValuePair>>();
        ForcedQueue = new List<BlockModel>();
        Restricted = new List<string>();
        RestrictedEntries = new List<BlockModel>();
    }

    /// <summary>
    /// Copies the tables as new containers holding the same element references. The inner ratio
    /// dictionaries and the BlockValuePair objects stay shared with sm. GoalTrackers is not copied
    /// and starts empty. If sm is null, or one of its lists is null, the matching fields here stay
    /// null, and Name stays null unless sm has a non-empty name.
    /// </summary>
    public SpawnerModel (SpawnerModel sm) {
        MyLocation = SpawnerLocation.TOP;
        GoalTrackers = new List<GoalTrackerModel>();
        Active = true;

        // Convert the string list
        if (sm != null) {
            if (sm.DColorRatioMap != null) {
                DColorRatioMap = new Dictionary<string, Dictionary<string, float>>(sm.DColorRatioMap);
            }
            // Must run after DColorRatioMap is copied, because it picks ColorRatios from that map.
            InitColorRatio();
            if (sm.SpawnTable != null) {
                SpawnTable = new List<BlockValuePair>(sm.SpawnTable);
                // A separate list from SpawnTable, so the original entries can be restored after
                // UpdateObjectiveColorRatio points SpawnTable at a dynamic list.
                _originalSpawnTableCopy = new List<BlockValuePair>(sm.SpawnTable);
            }
            if (sm.DynamicSpawnTable != null) {
                DynamicSpawnTable = new Dictionary<string, List<BlockValuePair>>(sm.DynamicSpawnTable);
            }
            if (sm.ForcedQueue != null) {
                ForcedQueue = new List<BlockModel>(sm.ForcedQueue);
            }
            if (sm.ShoeMgr != null) {
                // A new DropdownManager is built from sm.ShoeMgr rather than sharing the
                // reference.
                ShoeMgr = new DropdownManager(sm.ShoeMgr);
            }
            if (sm.RestrictedEntries != null) {
                RestrictedEntries = new List<BlockModel>(sm.RestrictedEntries);
            } else if (Restricted != null) {
                for (int i = 0; i < Restricted.Count; i++)
                {
                    BlockModel bm = GameResourceManager.instance.GetBlockModel(Restricted[i]);
                    RestrictedEntries.Add(bm);
                }
            }
    
            if (!string.IsNullOrEmpty(sm.Name)) {
                Name = sm.Name;
            }
        }
    }

    /// <summary>
    /// Lists and dictionaries passed in are stored by reference, so later changes by the caller,
    /// and ForcedQueue removals made here, are visible on both sides. Null arguments become empty
    /// containers, while Restricted and ShoeMgr stay null.
    /// </summary>
    public SpawnerModel (Dictionary<string, Dictionary<string, float>> colorRatios, List<BlockValuePair> spawnTable = null, 
                          List<BlockModel> forcedQueue = null, List<BlockModel> restrictedSpawns = null,
                          Dictionary<string, List<BlockValuePair>> dynamicSpawnTable = null)
    {
        MyLocation = SpawnerLocation.TOP;
        GoalTrackers = new List<GoalTrackerModel>();
        Active = true;
        Name = "Custom";
        DColorRatioMap = colorRatios;
        InitColorRatio();

        if (spawnTable != null) {
            SpawnTable = spawnTable;
        }
        else {
            SpawnTable = new List<BlockValuePair>();
        }

        if (forcedQueue != null) {
            ForcedQueue = forcedQueue;
        }
        else {
            ForcedQueue = new List<BlockModel>();
        }

        if (restrictedSpawns != null) {
            RestrictedEntries = restrictedSpawns;
        }
        else {
            RestrictedEntries = new List<BlockModel>();
        }

        if (dynamicSpawnTable != null) {
            DynamicSpawnTable = dynamicSpawnTable;
        }
        else {
            DynamicSpawnTable = new Dictionary<string, List<BlockValuePair>>();
        }
    }

    // ## EVENTS ## //
    public delegate void TimedBlockSpawnedHandler( TimedBlockModel tbm );

    /// <summary>
    /// Starting with an empty delegate keeps the event non-null even after every handler is
    /// removed, so SpawnBlock can invoke it without a null check.
    /// </summary>
    private event TimedBlockSpawnedHandler _timedBlockSpawned = delegate {};

    public void RegisterForTimedBlockSpawnedEvent( TimedBlockSpawnedHandler handler ) {
        _timedBlockSpawned += handler;
    }

    public void UnregisterForTimedBlockSpawnedEvent( TimedBlockSpawnedHandler handler ) {
        _timedBlockSpawned -= handler;
    }


    /// <summary>
    /// Prefers the "0" entry, otherwise takes whichever key the dictionary enumerates first. A null
    /// or empty map leaves LevelDefinition's defaults in place.
    /// </summary>
    public  void    InitColorRatio()
    {
        ColorRatios = LevelDefinition.DefaultColorRatios();
        if (DColorRatioMap != null) {
            if (DColorRatioMap.ContainsKey("0")) {
                ColorRatios = DColorRatioMap["0"];

            } else {
                // Grab the first valid matching  color ratio we can
                    foreach (string key in DColorRatioMap.Keys) {
                        ColorRatios = DColorRatioMap[key];
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Returns true when the map is null, when the key is missing or when every weight is zero. For
    /// example, {"RED":0,"BLUE":0.5} gives false.
    /// </summary>
    public  bool    HasEmptyColorRatio(string move)    {
        bool isEmpty = true;
        if (DColorRatioMap != null && DColorRatioMap.ContainsKey(move)) {

            Dictionary<string, float> moveColorRatio = DColorRatioMap[move];
            foreach (string key in moveColorRatio.Keys) {
                if (moveColorRatio[key] != 0) {
                    isEmpty = false;
                    break;
                }
            }
        }
        return isEmpty;
    }

    /// <summary>
    /// Removes the resource and KEY entries from the dictionary it is given, not from a copy, then
    /// makes a weighted pick over the remaining keys. For example, with {"RED":1,"BLUE":3} the
    /// total is 4; a roll of 2.5 passes RED (running total 1) and stops at BLUE (running total 4
    /// &gt; 2.5).
    /// </summary>
    public  static  string    GetStringFromRatio(Dictionary<string,float> colorRatios) {

        colorRatios.Remove("RESOURCE2");
        colorRatios.Remove("RESOURCE3");
        colorRatios.Remove("RESOURCE1");
        colorRatios.Remove("KEY");

        string  retColor = string.Empty;
        float   max = 0;

        foreach (string key in colorRatios.Keys) {
            float cr = (float) colorRatios [key];
            max += cr;
        }

        // With an empty or all-zero table, no pick is made and string.Empty is returned after a
        // warning.
        if (max == 0) {
            Log.Warning(typeof(SpawnerModel), "Trying to get GetStringFromRatio from empty ratio");
        } else {
            // Unity's float Random.Range includes both ends, so rand can equal the total. In that
            // case no running total exceeds it and the loop ends on the last key.
            float   rand = UnityEngine.Random.Range (0f, 1f) * max;
            max = 0;
            
            foreach (string key in colorRatios.Keys) {
                retColor = key;
                max += (float) colorRatios [key];
                
                if (max > rand) {
                    break;
                }
            }
        }

        return retColor;
    }

    /// <summary>
    /// The picked key is turned into an enum value by Util.ParseEnum, so ratio keys are expected to
    /// be BlockColors names.
    /// </summary>
    public static BlockColors    GetColorFromRatio (Dictionary<string, float> colorRatios) {

        string retColor = GetStringFromRatio (colorRatios);
        return Util.ParseEnum<BlockColors>(retColor);
    }

    /// <summary>
    /// Weighted pick over SpawnTable in which null entries weigh 0. For example, values [2, null,
    /// 6] total 8, and a roll of 5 reaches running totals 2, 2 and 8, selecting index 2. If every
    /// weight is zero, the rand and running total stay 0 and the last index is chosen.
    /// </summary>
    public  BlockModel  GetBlockFromSpawnEntries() {
        BlockModel  model = null;
        if (SpawnTable != null && SpawnTable.Count > 0) {
            int     index = 0;
            float   max = 0;
            for (int i = 0; i < SpawnTable.Count; i++) {
                float v = 0;
                if (SpawnTable [i] != null) {
                    v = SpawnTable [i].Value;
                }
                max += v;
            }

            float   rand = UnityEngine.Random.Range (0f, 1f) * max;
            max = 0;
            
            for (int i = 0; i < SpawnTable.Count; i++) {
                index = i;
                if (SpawnTable [i] != null) {
                    max += SpawnTable [i].Value;
                }
                if (max > rand) {
                    break;
                }
            }
            // Returns null, so SpawnBlock moves on, when the chosen entry or its block is null, or
            // when it is a shoe that ShoeMgr currently declines. The block is copied so that
            // setting its color does not change the table entry.
            if (SpawnTable[index] != null && SpawnTable[index].Block != null && !IsBreakingBoardConstraints(SpawnTable[index].Block.Type)) {
                try {
                    model = SpawnTable[index].Block.Copy();
                }
                catch (Exception e) {
                    int lvlId = GameManager.GetCurrentLevelNumber();
                    Log.Error(typeof(SpawnerModel), string.Format("Error spawning {0} from SpawnTable on level {1}. Error: {2}", SpawnTable[index].Block.ToString(), lvlId.ToString(), e.Message));
                    model = null;
                }
                
                if (BlockModel.IsAnyColoredType(model)) {
                    model.Color = GetColorFromRatio(ColorRatios);
                }
            }
        }
        return  model;
    }

    /// <summary>
    /// Only shoes can break the constraint, and only when a ShoeMgr exists that says no dropdown
    /// should spawn now.
    /// </summary>
    private bool IsBreakingBoardConstraints(BlockTypes type) {

        bool result = false;
        if (type == BlockTypes.SHOE) {
            if (ShoeMgr != null) {
                result = !ShoeMgr.ShouldSpawnDropdown();
            }
        }

        return result;
    }

    private bool IsSpecialPiece(BlockModel m) {
        return m != null && m.Type == BlockTypes.SHOE;
    }

    /// <summary>
    /// Copies the head of the queue and removes it, so queued blocks come out once each and in
    /// order. Types that cannot have color are forced to NONE. A colorable block keeps a preset
    /// color and receives a ratio color only when it has NONE.
    /// </summary>
    public  BlockModel  GetBlockFromForcedQueue() {
        BlockModel  model = null;
        if (ForcedQueue != null && ForcedQueue.Count > 0 && ForcedQueue[0] != null) {
            model = ForcedQueue[0].Copy();
            ForcedQueue.RemoveAt(0);
        }
        if (model != null) {
            if (!BlockModel.CanHaveColor(model.Type))
            {
                // The forced queue has already set the color
                // for some reason when its not needed make sure we clear it out
                model.Color = BlockColors.NONE;
            }
            else if (model.Color == BlockColors.NONE) {
                model.Color = GetColorFromRatio(ColorRatios);
            }
        } 
        return  model;
    }

    /// <summary>
    /// An entry matches when its type equals the block's type and either its ToString contains
    /// "any", which matches every color of that type, or its color is the same.
    /// </summary>
    private bool isRestricted(BlockModel bm) {
        bool result = false;
        
        if (bm != null) {
            if (RestrictedEntries != null) {
                for (int i = 0; i < RestrictedEntries.Count; i++) {
                    if (RestrictedEntries[i].ToString().Contains("any") && RestrictedEntries[i].Type == bm.Type) {
                        result = true;
                        break;
                    } else if (RestrictedEntries[i].Color == bm.Color && RestrictedEntries[i].Type == bm.Type) {
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Always builds a new MATCH block on tile layer 0, so as the last source in SpawnBlock it
    /// supplies a block whenever the earlier ones return null.
    /// </summary>
    public BlockModel GetBlockFromColorRatio() {

        BlockModel result = new BlockModel();
        result.Type = BlockTypes.MATCH;
        result.TileLayer = 0;
        result.Color = GetColorFromRatio(ColorRatios);
        return result;
    }

    public BlockModel GetShoeBlock() {
        // Default to not forcing spawning
        return GetShoeBlock(false);
    }

    /// <summary>
    /// Returns the shoe block.
    /// </summary>
    public BlockModel GetShoeBlock(bool force) {

        BlockModel result = null;
        if (ShoeMgr != null)
        {
            // If we aren't surpassing  the board currently and force spawning is off,
            // Spawn whatever else you may have
            if (ShoeMgr.ShouldSpawnDropdown() || force)
            {
                result = GameResourceManager.instance.GetBlockModel("any_shoe");
                if (BlockModel.IsAnyColoredType(result))
                {
                    result.Color = GetColorFromRatio(ColorRatios);
                }
                // Don't spawn it if its restricted. That should be handled later 
                if (isRestricted(result))
                {
                    result = null;
                }
            }
        }
        return result;
    }

    public void ResetMovesSinceLastCollect() {

    }

    /// <summary>
    /// Acts only when a ShoeMgr exists, it wants a dropdown, no shoe is on the board and the goal
    /// trackers' OnBoard counts add up to 0. Otherwise it returns null and SpawnBlock falls through
    /// to the spawn table.
    /// </summary>
    public  BlockModel  SpawnGoal() {
        BlockModel  model = null;

        int     onBoardCount = 0;
        for (int i = 0; i < GoalTrackers.Count; i++) {
            // For example, two trackers with OnBoard values 1 and 0 sum to 1, which stops goal
            // spawning until that block leaves the board.
            onBoardCount += GoalTrackers[i].OnBoard;
        }

        if (ShoeMgr != null && ShoeMgr.ShouldSpawnDropdown() && ShoeMgr.OnBoard == 0 && onBoardCount == 0) {
            List<BlockModel>    toSpawn = new List<BlockModel> ();
            if (SpawnTable != null) {
                for (int i = 0; i < SpawnTable.Count; i++) {
                    BlockValuePair bvp = SpawnTable[i];
                    if (bvp != null && BlockModel.IsGoalBlock(bvp.Block, GoalTrackers)) {
                        toSpawn.Add(bvp.Block);
                    }
                }
            }
            
            if (toSpawn.Count > 0) {
                // The int overload of Random.Range excludes the upper bound, so each goal block in
                // the table is equally likely and the table's weights are ignored.
                int index = UnityEngine.Random.Range(0, toSpawn.Count);
                model = toSpawn[index].Copy();
                if (BlockModel.IsAnyColoredType(model)) {
                    model.Color = GetColorFromRatio(ColorRatios);
                }
            } else if (ShoeMgr != null && ShoeMgr.OnBoard == 0) {
                // Force shoe spawning
                model = GetShoeBlock(true);
            } else {
                List<GoalTrackerModel>  trackerList = new List<GoalTrackerModel>();
                int     i;
                for (i = 0; i < GoalTrackers.Count; i++) {
                    if (GoalTrackers[i].MyGoal.BlockType != BlockTypes.ROCK &&
                        GoalTrackers[i].MyGoal.BlockType != BlockTypes.POPSICLE) {
                        trackerList.Add(GoalTrackers[i]);
                    }
                }

                int count = trackerList.Count;
                if (count > 0) {
                    int     index = UnityEngine.Random.Range (0, count);
                    model = GameResourceManager.instance.GetBlockModel(trackerList[index].MyGoal.BlockType);
                    if (model != null) {
                        model.Color = GetColorFromRatio(ColorRatios);
                        trackerList[index].OnBoard++;
                    }
                }
            }
        }
        return  model;
    }

    /// <summary>
    /// Instantiates and returns a block using the defined spawning tables for the level
    /// </summary>
    /// <returns>block model to use</returns>
    public BlockModel SpawnBlock() {

        // Sources are tried in this order: forced queue, goal spawn, weighted spawn table, then a
        // plain ratio-colored block. The first non-null result wins, so later sources run only
        // when earlier ones return null.
        Func<BlockModel>[] table = new Func<BlockModel>[] {
            GetBlockFromForcedQueue,
            SpawnGoal,
            GetBlockFromSpawnEntries,
            GetBlockFromColorRatio
        };
        
        // Used for individual Tutorials
        Func<BlockModel>[] default_table = new Func<BlockModel>[] {
            GetBlockFromForcedQueue,
            SpawnGoal,
            GetBlockFromSpawnEntries,
            GetBlockFromColorRatio
        };
        
        BlockModel retVal = null;
        // Both arrays list the same four sources in the same order, so either branch spawns alike.
        if (Name == "default")
        {
            for (int i = 0; i < table.Length; i++)
            {
                retVal = table[i]();
                if (retVal != null)
                {
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < default_table.Length; i++)
            {
                retVal = default_table[i]();
                if (retVal != null)
                {
                    break;
                }
            }
        }
        
        if (retVal == null) {
            Log.Error(this, string.Format("Spawner did not spawn anything!"));
        }

        // The event fires before the shoe counters are updated, and handlers receive the same
        // instance that is returned.
        if (retVal is TimedBlockModel) {
            _timedBlockSpawned(retVal as TimedBlockModel);
        }

        // A spawned shoe raises ShoeMgr.OnBoard, resets MovesSinceLastCollect to 0 and decrements
        // NotSpawned. SpawnGoal needs OnBoard to be 0, so its shoe path stays closed until OnBoard
        // is lowered again.
        IncrementOnBoardForBlockModel(retVal);
        if (retVal.Type == BlockTypes.SHOE && ShoeMgr != null) {
            ShoeMgr.MovesSinceLastCollect = 0;
            ShoeMgr.NotSpawned--;
        }
        return retVal;
    }

    private void IncrementOnBoardForBlockModel(BlockModel bm) {
        if (bm != null) {
            if (bm.Type == BlockTypes.SHOE) {
                if (ShoeMgr != null) {
                    ShoeMgr.OnBoard++;
                }
            }
        }
    }



    /// <summary>
    /// Only in MOVE mode. An empty or unknown key leaves the current ratio unchanged, and a match
    /// is assigned by reference.
    /// </summary>
    public void UpdateMoveColorRatio(string key) {
        if (DynamicBalanceMode == ColorBalanceMode.MOVE && !string.IsNullOrEmpty(key) && DColorRatioMap != null && DColorRatioMap.ContainsKey(key))
        {
            ColorRatios = DColorRatioMap[key];
        }
    }

    public void UpdateObjectiveColorRatio(float progress) {
        // Check if we need to change the color ratio
        if (DynamicBalanceMode == ColorBalanceMode.OBJECTIVE) {
            if ( DColorRatioMap != null) {
                // Every key whose threshold is met overwrites ColorRatios, so the last matching
                // key in enumeration order wins, not the highest. A negative key matches when
                // progress is at or below it. Keys that cannot be parsed are logged and skipped.
                foreach (string key in DColorRatioMap.Keys) {
                    float fKey = 0;
                    bool result = float.TryParse (key, out fKey);
                    if (!result) {
                        Log.Error (this, "Unable to parse " + key + " value in color ratio map");
                    } else if ((fKey >= 0 && progress >= fKey) || (fKey < 0 && progress <= fKey)) {
                        ColorRatios = DColorRatioMap [key];
                    }
                }
            }

            // Also dynamically change the spawn table
            if ( DynamicSpawnTable != null) {
                // Picks the largest positive threshold that progress has reached. For example,
                // with keys "0", "0.25" and "0.75" at progress 0.5, "0.25" is chosen. At progress
                // 0.1 nothing exceeds 0, so thresholdKey stays "0". Negative keys can never beat
                // the starting threshold of 0.
                float   topThreshold = 0.0f;
                string  thresholdKey = "0";
                foreach (string key in DynamicSpawnTable.Keys) {
                    float keyFloat = 0;
                    bool result = float.TryParse (key, out keyFloat);
                    if (!result) {
                        Log.Error (this, "Unable to parse " + key + " value in dynamic spawn table");
                    } else if ((keyFloat >= 0 && progress >= keyFloat) || (keyFloat < 0 && progress <= keyFloat)) {
                        // Check if this key value is a bigger threshold than the curr one
                        if (keyFloat > topThreshold) {
                            thresholdKey = key;
                            topThreshold = keyFloat;
                        }
                    }
                }

                // With no positive match, a "0" entry is used if present; otherwise the table
                // reverts to _originalSpawnTableCopy when the copy constructor has set it. The
                // list is assigned by reference.
                if (DynamicSpawnTable.ContainsKey (thresholdKey)) {
                    // The fallback looks up the literal string "0", so a key written as "0.0" is
                    // not found by it.
                    SpawnTable = DynamicSpawnTable [thresholdKey];
                } else if (thresholdKey == "0" && _originalSpawnTableCopy != null){
                    // Restore to the original spawn table 
                    SpawnTable = _originalSpawnTableCopy;
                }
            }
        }
    }

    /// <summary>
    /// Returns whether the passed in color is a valid color that can be
    /// found in a ratio
    /// </summary>
    public static bool IsColor(string color) {
        bool isColor = false;
        // The comparison is exact and case-sensitive, so "red", "NONE" or resource keys give
        // false.
        if (color == "RED" || color == "ORANGE" || color == "YELLOW" || color == "GREEN" || color == "BLUE" || color == "PURPLE") {
            isColor = true;
        }
        return isColor;
    }

    /// <summary>
    /// Counts keys with a positive weight whether or not they are color names. For example,
    /// {"RED":1,"BLUE":0,"KEY":2} gives 2.
    /// </summary>
    public static int CountColorsInRatio(Dictionary<string, float> colors) {
        int cnt = 0;
        foreach (string key in colors.Keys) {
            if (colors[key] > 0) {
                cnt++;
            }
        }
        return cnt;
    }
   
    /* Json Stuff */
    public string ToJson(bool compressed = false, LitJson.JsonWriter wr = null) {
        // When a writer is passed in, output goes only to that writer and sb stays empty, so the
        // returned string is empty and callers read the JSON from their writer.
        string retVal = string.Empty;
        if (compressed) {
            StringBuilder sb = new StringBuilder();
            LitJson.JsonWriter writer;
            if (wr == null) {
                writer = new LitJson.JsonWriter(sb);
            }
            else {
                writer = wr;
            }
            
            writer.WriteObjectStart();
                writer.WritePropertyName("Name");
                writer.Write(Name);
                if (DColorRatioMap != null) {
                    
                    // The map is written as numbered objects, which ParseColorRatioJson reads
                    // through its SWITCH/DICT branch.
                    ColorRatioMapToJson(writer, COLOR_RATIO_MAP_KEY, DColorRatioMap);
                }
                if (ForcedQueue != null && ForcedQueue.Count > 0) {
                    writer.WritePropertyName("FQ");
                    writer.WriteArrayStart();
                    for (int i = 0; i < ForcedQueue.Count; i++) {
                        if (ForcedQueue[i] != null) {
                            BlockModel bm = ForcedQueue[i];
                            // Layered and timed blocks are written through their own ToJson
                            // methods, and null queue entries are skipped.
                            if (bm is LayeredBlockModel) {
                                LayeredBlockModel lbm = bm as LayeredBlockModel;
                                lbm.ToJson(compressed, writer);
                            } else if ( bm is TimedBlockModel) {
                                TimedBlockModel tbm = bm as TimedBlockModel;
                                tbm.ToJson(compressed,writer);
                            } else {
                                bm.ToJson(compressed, writer);
                            }
                        }
                    }
                    writer.WriteArrayEnd();
                }
                // When this is read back, FromJsonData adds models resolved from these names to
                // RestrictedEntries and then also appends the "RL" entries.
                if (Restricted != null && Restricted.Count > 0) {
                    writer.WritePropertyName("RestrictedSpawns");
                    writer.WriteArrayStart();
                    for (int i = 0; i < Restricted.Count; i++) {
                        writer.Write(Restricted[i]);
                    }
                    writer.WriteArrayEnd();
                }
                if (RestrictedEntries != null && RestrictedEntries.Count > 0) {
                    writer.WritePropertyName("RL");
                    writer.WriteArrayStart();
                    for (int i = 0; i < RestrictedEntries.Count; i++) {
                        if ( RestrictedEntries[i] != null) {
                            BlockModel bm = RestrictedEntries[i];
                            if (bm is LayeredBlockModel) {
                                LayeredBlockModel lbm = bm as LayeredBlockModel;
                                lbm.ToJson (compressed, writer);
                            } else if ( bm is TimedBlockModel) {
                                TimedBlockModel tbm = bm as TimedBlockModel;
                                tbm.ToJson(compressed,writer);
                            } else {
                                bm.ToJson (compressed, writer);
                            }
                        }
                    }
                    writer.WriteArrayEnd();
                }
                if (SpawnTable != null && SpawnTable.Count > 0) {
                    writer.WritePropertyName("ST");
                    writer.WriteArrayStart();
                    for (int i = 0; i < SpawnTable.Count; i++) {
                        if (SpawnTable[i] != null) {
                            SpawnTable[i].ToJson(compressed, writer);
                        }
                    }
                    writer.WriteArrayEnd();
                }
                if (DynamicSpawnTable != null && DynamicSpawnTable.Count > 0) {
                    writer.WritePropertyName("DynamicSpawnTable");
                    writer.WriteObjectStart();
                    foreach (string key in DynamicSpawnTable.Keys) {
                        writer.WritePropertyName(key);
                        writer.WriteArrayStart();
                        for (int i = 0; i < DynamicSpawnTable[key].Count; i++) {
                            if (DynamicSpawnTable[key][i] != null) {
                                DynamicSpawnTable[key][i].ToJson (compressed, writer);
                            }
                        }
                        writer.WriteArrayEnd();
                    }
                    writer.WriteObjectEnd();
                }
            writer.WriteObjectEnd();
            
            retVal = sb.ToString();
         } else {
            // LitJson's reflection mapper writes public members under their own names, such as
            // SpawnTable and ForcedQueue, rather than the short ST and FQ keys that FromJsonData
            // looks for.
            retVal = LitJson.JsonMapper.ToJson(this, false);
        }

        return retVal;
    }
    
    public const string COLOR_RATIO_SWITCH = "SWITCH";
    public const string COLOR_RATIO_DICT = "DICT";
    public const string COLOR_RATIO_MAP_KEY = "DColorRatioMap";
    
    // This function is in case we want to reorder or rename any of the JSON sections of a spawner model
    public static void ColorRatioMapToJson( LitJson.JsonWriter writer, string rootKey, Dictionary<string, Dictionary<string, float>> colorRatioMap) {
        writer.WritePropertyName(rootKey);
        writer.WriteObjectStart();
        int i = 0;
        foreach (string key in colorRatioMap.Keys) {
            writer.WritePropertyName(i.ToString());
            writer.WriteObjectStart();
                writer.WritePropertyName(COLOR_RATIO_SWITCH);
                    writer.Write(key);   
                writer.WritePropertyName(COLOR_RATIO_DICT);
                    writer.WriteFloatDict (colorRatioMap[key]);   
            writer.WriteObjectEnd();
            i++;
        }
        writer.WriteObjectEnd();
    }
    
    /// <summary>
    /// With justName, jsonData must be a bare string, which becomes Name on a default spawner.
    /// Otherwise keys missing from the JSON keep the default constructor's values. DColorRatioMap
    /// is set but InitColorRatio is not called, so ColorRatios keeps the default table until
    /// InitColorRatio or an update method runs.
    /// </summary>
    public static SpawnerModel FromJsonData(LitJson.JsonData jsonData, bool justName = false) {
        SpawnerModel retVal = null;

        if (justName) {
            retVal = new SpawnerModel();
            retVal.Name = (string)jsonData;
        } else {
            retVal = new SpawnerModel();
            
            if (jsonData.Keys.Contains("Name")) {
                retVal.Name = (string)jsonData["Name"];
            }
            if (jsonData.Keys.Contains("ST")) {
                if (retVal.SpawnTable == null) {
                    retVal.SpawnTable = new List<BlockValuePair>();
                }
                for (int i = 0; i < jsonData["ST"].Count; i++) {
                    // Entries are appended to the empty list created by the default constructor.
                    retVal.SpawnTable.Add(BlockValuePair.FromJson(jsonData["ST"][i]));
                }
            }
            
            if (jsonData.Keys.Contains ("DynamicSpawnTable")) {
                retVal.DynamicSpawnTable = new Dictionary<string, List<BlockValuePair>>();
                foreach (string key in jsonData["DynamicSpawnTable"].Keys) {
                    retVal.DynamicSpawnTable.Add(key, new List<BlockValuePair>());
                    for (int i = 0; i < jsonData["DynamicSpawnTable"][key].Count; i++) {
                        retVal.DynamicSpawnTable[key].Add(BlockValuePair.FromJson(jsonData["DynamicSpawnTable"][key][i]));
                    }
                }
            }
            
            if (jsonData.Keys.Contains(COLOR_RATIO_MAP_KEY)) {
                retVal.DColorRatioMap = ParseColorRatioJson(jsonData[COLOR_RATIO_MAP_KEY]);
            } 
            
            if (jsonData.Keys.Contains("FQ")) {
                if (retVal.ForcedQueue == null) {
                    retVal.ForcedQueue = new List<BlockModel>();
                }
                for (int i = 0; i < jsonData["FQ"].Count; i++) {
                    LitJson.JsonData fqData = jsonData["FQ"][i];
                    retVal.ForcedQueue.Add(BlockModel.FromJsonData(fqData));
                }
            }
            
            // Every name is kept in Restricted, but only names that GameResourceManager resolves
            // to a model are added to RestrictedEntries.
            if (jsonData.Keys.Contains("RestrictedSpawns")) {
                for (int i = 0; i < jsonData["RestrictedSpawns"].Count; i++) {
                    string bm = (string)jsonData["RestrictedSpawns"][i];
                    retVal.Restricted.Add(bm);
                    BlockModel rbm = null;
                    rbm = GameResourceManager.instance.GetBlockModel(bm);

                    if (rbm != null) {
                        retVal.RestrictedEntries.Add(rbm);
                    }
                }
            }
            if (jsonData.Keys.Contains("RL")) {
                if (retVal.RestrictedEntries == null) {
                    retVal.RestrictedEntries = new List<BlockModel>();
                }
                for (int i = 0; i < jsonData["RL"].Count; i++) {
                    retVal.RestrictedEntries.Add(BlockModel.FromJsonData(jsonData["RL"][i]));
                }
            }
        }
        return retVal;
    }
    
    /// <summary>
    /// Accepts two shapes per entry. If it has both SWITCH and DICT, the SWITCH value becomes the
    /// key and the outer index is ignored. Otherwise the outer key is the key and the entry's
    /// members are the weights. Two entries with the same resulting key make Dictionary.Add throw
    /// an ArgumentException.
    /// </summary>
    public static Dictionary<string, Dictionary<string, float>> ParseColorRatioJson(LitJson.JsonData colorRatioJson) {
        Dictionary<string, Dictionary<string, float>> retval = new Dictionary<string, Dictionary<string, float>>();
        
        foreach (string key in colorRatioJson.Keys) {
            LitJson.JsonData crData = colorRatioJson[key]; 
            ICollection<string> crKeys = crData.Keys;
            if (crKeys.Contains (COLOR_RATIO_SWITCH) && crKeys.Contains (COLOR_RATIO_DICT)) {
                // Newer format
                string switchVal = crData[COLOR_RATIO_SWITCH].ToString();
                
                retval.Add(switchVal, new Dictionary<string, float>());
                foreach (string colorRatKey in crData[COLOR_RATIO_DICT].Keys) {
                    retval[switchVal].Add(colorRatKey, (float) crData[COLOR_RATIO_DICT][colorRatKey]);
                }   
            }
            else {
                // Original format
                retval.Add(key, new Dictionary<string, float>());
                foreach (string colorRatKey in crData.Keys) {
                    retval[key].Add(colorRatKey, (float) crData[colorRatKey]);
                }
            }
        }
        return retval;
    }

    /// <summary>
    /// Maps the same six exact uppercase names that IsColor accepts, and anything else gives NONE.
    /// </summary>
    public static BlockColors    ColorFromString(string color) {

        BlockColors retVal = BlockColors.NONE;
        
        if (color == "RED") {
            retVal = BlockColors.RED;
        } else if (color == "ORANGE") {
            retVal = BlockColors.ORANGE;
        } else if (color == "YELLOW") {
            retVal = BlockColors.YELLOW;
        } else if (color == "GREEN") {
            retVal = BlockColors.GREEN;
        } else if (color == "BLUE") {
            retVal = BlockColors.BLUE;
        } else if (color == "PURPLE") {
            retVal = BlockColors.PURPLE;
        }
        return retVal;
    }
    
    /// <summary>
    /// Unity's JsonUtility matches field names and does not handle Dictionary fields, so this reads
    /// neither the short keys written by ToJson(true) nor the ratio maps and DynamicSpawnTable.
    /// </summary>
    public static SpawnerModel FromJson(string json) {
        return JsonUtility.FromJson<SpawnerModel>(json);
    }
}
