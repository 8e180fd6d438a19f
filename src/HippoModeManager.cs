/*
 * Runs an animal-spawning board mode. A dictionary of per-type animal managers holds remaining
 * spawns, per-type board counts and bubble stock, while MaxOnBoard and OnBoard cap how many
 * animals exist at once. AnimalStep picks a random active spawner, builds the matching
 * large-obstacle model, places it on the board and updates counts. It then calls itself until the
 * cap is reached or no spawner is active, and hands bubbles out to animals on the board.
 * RemoveAnimalSpawn and GetManagerType count CROCMIRROR under the CROC manager. A compact LitJson
 * form keyed by each type's integer value backs saving and Copy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

using LitJson;

[System.Serializable]
public class HippoModeManager
{
    /// <summary>
    /// Cap checked against OnBoard in CanSpawnAnimal; zero or less blocks every spawn, and IsValid
    /// treats zero as invalid unless managers exist.
    /// </summary>
    public int MaxOnBoard;
    /// <summary>
    /// Animals of all types currently counted on the board; AnimalStep adds one per spawn, and Copy
    /// sets it by hand because the compact JSON does not hold it.
    /// </summary>
    public int OnBoard;

    /// <summary>
    /// One manager per type; AddAnimalManager ignores a second manager for a type already present,
    /// so the first one added wins.
    /// </summary>
    public Dictionary<BlockTypes, HippoModeAnimalManager> AnimalManagerDict = new Dictionary<BlockTypes, HippoModeAnimalManager>();

    /// <summary>
    /// Used by FromJsonData, which then fills the fields from JSON.
    /// </summary>
    public HippoModeManager() { }

    public HippoModeManager(int max)
    {
        MaxOnBoard = max;
    }

    /// <summary>
    /// Sums TotalSpawns, which IncrementOnBoardForType lowers on every spawn, so the result counts
    /// spawns still to come; null managers are skipped.
    /// </summary>
    public int GetTotalSpawns()
    {
        int count = 0;
        foreach (HippoModeAnimalManager manager in AnimalManagerDict.Values)
        {
            if (manager != null)
            {
                count += manager.TotalSpawns;
            }
        }

        return count;
    }

    /// <summary>
    /// Weights each type's remaining spawns by its breaks, e.g. 2 hippos and 3 crocs left give 2*6
    /// + 3*5 = 27.
    /// </summary>
    public int GetGoalCount()
    {
        int count = 0;
        foreach (KeyValuePair<BlockTypes, HippoModeAnimalManager> pair in AnimalManagerDict)
        {
            if (pair.Value != null)
            {
                count += pair.Value.TotalSpawns * GetBreaksForAnimalType(pair.Key);
            }
        }

        return count;
    }

    /// <summary>
    /// Each child named with "hippospawner" has its type read from the second underscore part of
    /// its name, and that manager drops the spawn at this tile's X,Y; types without a manager are
    /// skipped.
    /// </summary>
    public void RemoveAnimalSpawn(TileView tv)
    {
        for (int i = 0; i < tv.transform.childCount; i++)
        {
            if (tv.transform.GetChild(i).name.Contains("hippospawner"))
            {
                string unboxName = tv.transform.GetChild(i).name;

                BlockTypes animalType = HippoModeSpawner.GetTypeFromSpawnerStr(unboxName);
                // Mirror crocs share the CROC manager.
                if (animalType == BlockTypes.CROCMIRROR)
                {
                    animalType = BlockTypes.CROC;
                }

                if (AnimalManagerDict.ContainsKey(animalType))
                {
                    AnimalManagerDict[animalType].RemoveAnimalSpawn(new Vector2Int(tv.X, tv.Y));
                }
            }
        }
    }

    // return true if a hippo was spawned successfully, false if not
    public bool AnimalStep(BoardModel bm)
    {
        bool ret = false;
        // A null board skips spawning and bubbles alike, since spawnBubbles also checks for null.
        if (bm != null && CanSpawnAnimal())
        {
            List<HippoModeSpawner> spawns = GetActiveSpawnLocations(bm);
            if (spawns != null && spawns.Count > 0)
            {
                // The integer overload excludes the upper bound, so index lies in 0 to Count-1.
                int index = UnityEngine.Random.Range(0, spawns.Count);
                HippoModeSpawner spawner = spawns[index];
                Vector2Int origin = new Vector2Int(spawner.Origin.x, spawner.Origin.y);
                TileModel toTile = bm.GetTile(origin.x, origin.y);
                LargeObstacleModel obs = null;
                // A spawner type outside these five leaves obs null, so nothing is placed and ret
                // stays false.
                if (spawner.Type == BlockTypes.HIPPO)
                {
                    obs = new HippoModel(origin.x, origin.y, spawner.Direction);
                }
                else if (spawner.Type == BlockTypes.CROC)
                {
                    obs = new CrocModel(origin.x, origin.y, spawner.Direction);
                }
                else if (spawner.Type == BlockTypes.LSNAKE)
                {
                    obs = new LargeSnakeModel(origin.x, origin.y, spawner.Direction);
                }
                else if (spawner.Type == BlockTypes.SSNAKE)
                {
                    obs = new SmallSnakeModel(origin.x, origin.y, spawner.Direction);
                }
                else if (spawner.Type == BlockTypes.CROCMIRROR)
                {
                    obs = new CrocMirrorModel(origin.x, origin.y, spawner.Direction);
                }

                // A missing origin tile also leaves the step without a spawn and ret false.
                if (toTile != null && obs != null)
                {
                    ret = true;

                    bm.BreakHippo(obs, 0f); // pass in the hippo model so that we skip it when we do the break checks. We just spawned the thing so it shouldn't break!

                    toTile.ReplaceBlock(6, obs, 0f); // replace whatever block is there before we spawn our hippo
                    bm.AddLargeObstacleAt(origin.x, origin.y, obs); // add it to our list of hippos: needed for break checks, etc

                    // The indexer below needs a manager registered for this type and throws
                    // KeyNotFoundException otherwise, unlike IncrementOnBoardForType, which skips
                    // unknown types.
                    BlockTypes managerType = obs.ManagerType();
                    IncrementOnBoardForType(managerType);

                    AnimalManagerDict[managerType].IncrementSpawnerIndex();
                    // OnBoard rises by one per successful spawn, which limits the recursive call
                    // below to at most MaxOnBoard minus the starting OnBoard further spawns; ret
                    // reports only this first spawn.
                    OnBoard++;

                    ServiceManager.Analytics.HippoSpawned(origin);

                    // if we just spawned an animal on the board we need to immediately try spawning another one to fill the slot we just
                    // used up -- this will increment our lastSpawnerIndex
                    AnimalStep(bm);
                }
            }
        }

        // Runs at the end of every call, nested ones included, so an outer step that spawns n
        // animals makes n+1 bubble passes over the board.
        spawnBubbles(bm);

        return ret;
    }

    /// <summary>
    /// For each large obstacle whose type has a manager, moves one bubble from the manager's stock
    /// to the board when the manager has one and the obstacle accepts it.
    /// </summary>
    void spawnBubbles(BoardModel bm)
    {
        if (bm != null)
        {
            foreach (LargeObstacleModel lom in bm.LargeObstacles)
            {
                if (lom != null)
                {
                    BlockTypes type = lom.ManagerType();
                    if (AnimalManagerDict.ContainsKey(type))
                    {
                        bool shouldSpawn = AnimalManagerDict[type].HasBubble();
                        bool canSpawn = lom.CanAddBubble();

                        if (shouldSpawn && canSpawn)
                        {
                            lom.AddBubble();
                            AnimalManagerDict[type].CurrentBubblesOnBoard++;
                            AnimalManagerDict[type].TotalBubbles--;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the on-board count drops; TotalBubbles is left as is, so a popped bubble does not go
    /// back into stock.
    /// </summary>
    public void BubblePoppedForAnimal(BlockTypes type)
    {
        if (AnimalManagerDict.ContainsKey(type))
        {
            AnimalManagerDict[type].CurrentBubblesOnBoard--;
        }
    }

    /// <summary>
    /// A spawn counts as one more on the board and one fewer left to spawn; unknown types are
    /// ignored.
    /// </summary>
    public void IncrementOnBoardForType(BlockTypes type)
    {
        if (AnimalManagerDict.ContainsKey(type))
        {
            AnimalManagerDict[type].OnBoard++;
            AnimalManagerDict[type].TotalSpawns--;
        }
    }

    /// <summary>
    /// Lowers only the per-type count; TotalSpawns and the manager-wide OnBoard are left unchanged.
    /// </summary>
    public void DecrementOnBoardForType(BlockTypes type)
    {
        if (AnimalManagerDict.ContainsKey(type))
        {
            AnimalManagerDict[type].OnBoard--;
        }
    }

    /// <summary>
    /// E.g. MaxOnBoard 3 with OnBoard 3 gives false.
    /// </summary>
    public bool CanSpawnAnimal()
    {
        return OnBoard < MaxOnBoard;
    }

    /// <summary>
    /// Joins every manager's list in dictionary order; AnimalStep picks uniformly from the joined
    /// list, so a type with more active spawners is chosen more often.
    /// </summary>
    public List<HippoModeSpawner> GetActiveSpawnLocations(BoardModel board)
    {
        List<HippoModeSpawner> ret = new List<HippoModeSpawner>();
        foreach (BlockTypes bt in AnimalManagerDict.Keys)
        {
            ret.AddRange(AnimalManagerDict[bt].GetActiveSpawnLocations(board));
        }

        return ret;
    }

    /// <summary>
    /// Same joining as above, but the managers' lists are taken without a board to check against.
    /// </summary>
    public List<HippoModeSpawner> GetAllSpawnLocations()
    {
        List<HippoModeSpawner> ret = new List<HippoModeSpawner>();
        foreach (BlockTypes bt in AnimalManagerDict.Keys)
        {
            ret.AddRange(AnimalManagerDict[bt].GetAllSpawnLocations());
        }

        return ret;
    }

    /// <summary>
    /// Null managers and types already present are ignored; a null dictionary is rebuilt first.
    /// </summary>
    public void AddAnimalManager(HippoModeAnimalManager animalManager)
    {
        if (animalManager != null)
        {
            if (AnimalManagerDict == null)
            {
                AnimalManagerDict = new Dictionary<BlockTypes, HippoModeAnimalManager>();
            }

            if (!AnimalManagerDict.ContainsKey(animalManager.Type))
            {
                AnimalManagerDict.Add(animalManager.Type, animalManager);
            }
        }
    }

    /// <summary>
    /// Compact form is {"Max":n,"Managers":{"&lt;type int&gt;":{...}}} without OnBoard; with a
    /// caller's writer the text goes to that writer and the returned string is empty. The other
    /// branch uses Unity JsonUtility, which does not serialize Dictionary fields.
    /// </summary>
    public virtual string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        string ret = string.Empty;
        if (compressed)
        {
            StringBuilder sbJson = new StringBuilder();
            JsonWriter writer;
            if (wr == null)
            {
                writer = new JsonWriter(sbJson);
            }
            else
            {
                writer = wr;
            }

            writer.WriteObjectStart();
            // Max
            writer.WritePropertyName("Max");
            writer.Write(MaxOnBoard);

            // Managers
            writer.WritePropertyName("Managers");
            writer.WriteObjectStart();

            foreach (BlockTypes bt in AnimalManagerDict.Keys)
            {
                // FromJsonData ignores these keys and takes each type from the manager's own data.
                writer.WritePropertyName(((int)bt).ToString());
                AnimalManagerDict[bt].ToJson(true, writer);
            }

            writer.WriteObjectEnd();

            writer.WriteObjectEnd();

            ret = sbJson.ToString();
        }
        else
        {
            ret = JsonUtility.ToJson(this);
        }

        return ret;
    }

    /// <summary>
    /// Absent keys leave MaxOnBoard at 0 and the dictionary empty; OnBoard always starts at 0.
    /// </summary>
    public static HippoModeManager FromJsonData(JsonData jsonData)
    {
        HippoModeManager ret = new HippoModeManager();

        if (jsonData.Keys.Contains("Max"))
        {
            ret.MaxOnBoard = (int)jsonData["Max"];
        }

        if (jsonData.Keys.Contains("Managers"))
        {
            foreach (string key in jsonData["Managers"].Keys)
            {
                ret.AddAnimalManager(HippoModeAnimalManager.FromJsonData(jsonData["Managers"][key]));
            }
        }

        return ret;
    }

    /// <summary>
    /// Unlisted types fall back to 5, the same as CROC and CROCMIRROR.
    /// </summary>
    public static int GetBreaksForAnimalType(BlockTypes type)
    {
        int ret = 0;

        switch (type)
        {
            case BlockTypes.HIPPO:
                ret = 6;
                break;

            case BlockTypes.CROC:
                ret = 5;
                break;

            case BlockTypes.LSNAKE:
                ret = 4;
                break;

            case BlockTypes.SSNAKE:
                ret = 3;
                break;

            case BlockTypes.CROCMIRROR:
                ret = 5;
                break;

            default:
                ret = 5;
                break;
        }

        return ret;
    }

    /// <summary>
    /// Unlisted types return an empty list.
    /// </summary>
    public static List<Vector2Int> GetLocationsForType(BlockTypes type, Vector2Int pos, BoardModel.Direction dir)
    {
        List<Vector2Int> ret = new List<Vector2Int>();

        switch (type)
        {
            case BlockTypes.CROC:
                ret = CrocModel.GetLocationsForPos(pos, dir);
                break;

            case BlockTypes.LSNAKE:
                ret = LargeSnakeModel.GetLocationsForPos(pos, dir);
                break;

            case BlockTypes.SSNAKE:
                ret = SmallSnakeModel.GetLocationsForPos(pos, dir);
                break;

            case BlockTypes.CROCMIRROR:
                ret = CrocMirrorModel.GetLocationsForPos(pos, dir);
                break;

            case BlockTypes.HIPPO:
                ret = HippoModel.GetLocationsForPos(pos, dir);
                break;

            default:
                break;
        }

        return ret;
    }

    /// <summary>
    /// Only CROCMIRROR is remapped, matching the folding in RemoveAnimalSpawn.
    /// </summary>
    public static BlockTypes GetManagerType(BlockTypes type)
    {
        BlockTypes ret;
        switch (type)
        {
            case BlockTypes.CROCMIRROR:
                ret = BlockTypes.CROC;
                break;

            default:
                ret = type;
                break;
        }

        return ret;
    }

    /// <summary>
    /// Compares every pair, returning at the first shared cell; an empty list on either side gives
    /// false.
    /// </summary>
    public static bool Intersects(List<Vector2Int> a, List<Vector2Int> b)
    {
        for (int i = 0; i < a.Count; i++)
        {
            for (int j = 0; j < b.Count; j++)
            {
                if (a[i] == b[j])
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// E.g. an emerge delay of 0.5 and a break delay of 0.25 give (0.5 + 0.25) * 2 = 1.5.
    /// </summary>
    public static float HippoEmergeDelay()
    {
        return (GameConfig.instance.Board.HippoEmergeDelay + GameConfig.instance.Board.HippoEmergeBreakDelay) * 2f;
    }

    /// <summary>
    /// Copies through the compact JSON.
    /// </summary>
    public HippoModeManager Copy()
    {
        HippoModeManager ret = FromJsonData(JsonMapper.ToObject(ToJson(true)));
        ret.OnBoard = OnBoard;
        return ret;
    }

    /// <summary>
    /// Valid with a positive cap or at least one manager, even if the other is missing.
    /// </summary>
    public bool IsValid()
    {
        return MaxOnBoard > 0 || (AnimalManagerDict != null && AnimalManagerDict.Count > 0);
    }

}
