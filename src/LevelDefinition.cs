/*
 * Holds one puzzle level's settings (goals, move count, board, spawners, focal points, reward
 * scores, tutorial) and converts them to and from JSON in two forms. The compressed form is
 * written key by key through a LitJson JsonWriter, with nested models writing into the same
 * writer, and is read back key by key with defaults for absent keys. The uncompressed form uses
 * JsonMapper reflection and then rebuilds the board on its own. Copy and CopyCompressed clone a
 * level by a round trip through one of the two forms. Other helpers derive a level name, a type
 * label, a mode label and a minimum score from the goals and the board's paths.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using LitJson;
public class LevelDefinition
{
    /// <summary>
    /// ToJson and FromJson share these key names, so changing one stops levels already written
    /// under the old name from loading that value.
    /// </summary>
    public const string  JSON_REVISION                  = "rev";
    public const string JSON_LEVEL_EDITOR_VERSION       = "EditorVersion";
    public const string LEVEL_SPAWNERS_KEY = "LevelSpawners";
    public const string BOARD_MODEL_KEY = "BoardModel";

    public int LevelEditorVersion;
    public int Revision;
    /// <summary>
    /// Only compressed FromJson sets this, and only when a revision key is present: it is "rev"
    /// plus the revision plus the MD5 of the whole input text, and it stays null otherwise.
    /// </summary>
    public string Signature { get; private set; }
    public int LevelNumber;
	public int World;
	public string Tutorial;
	public Goal[] Goals;
    public Goal BoosterGoal;
    public List<BoardFocalPointModel> FocalPoints;
    public bool IsLongLevel;
    public BoardModel BoardModel;
    public int Moves;
    public bool InfinitePath;
    public string MovePattern;
    /// <summary>
    /// Holds one score per reward tier; compressed loading keeps the three values strictly
    /// increasing.
    /// </summary>
    public int[] RewardScores = new int[3];
    public int LocalTier;
    /// <summary>
    /// Keyed by spawner name; UpdateCustomSpawners matches these keys against the names of the
    /// spawners on board tiles.
    /// </summary>
    public Dictionary<string, SpawnerModel> LevelSpawners;

    #region Constructors

    public LevelDefinition()
    {
        this.LevelSpawners = new Dictionary<string, SpawnerModel>();
		Goals = new Goal[0];
        this.Moves = 10;
        this.LocalTier = 0;

        // Default reward scores, overridden by values loaded with the level.
        this.LevelEditorVersion = 1;
        // Gives 500, 1000 and 1500 for tiers 0, 1 and 2.
        for (int i = 0; i < 3; ++i)
        {
            this.RewardScores[i] = 500 + 500 * i;
        }
    }

    /// <summary>
    /// Stores the given goals array as it is, with the same move, tier and reward defaults as the
    /// parameterless constructor.
    /// </summary>
    public LevelDefinition(Goal[] goals)
    {
        this.LevelSpawners = new Dictionary<string, SpawnerModel>();
        this.Goals = goals;
        this.Moves = 10;
        this.LocalTier = 0;

        for (int i = 0; i < 3; ++i)
        {
            this.RewardScores[i] = 500 + 500 * i;
        }
    }

    //
    // Validation
    //

    public bool IsValid()
    {
        return true;
    }

    #endregion

    #region Utilities

	/// <summary>
	/// Joins world and level with an underscore: World 2 and LevelNumber 15 give "2_15".
	/// </summary>
	public string GetLevelName()
    {
        return World + "_" + LevelNumber;
    }

    /// <summary>
    /// With compressed set, builds the object by hand. The optional parts (MovePattern, Goals,
    /// BoosterGoal, LevelSpawners, FocalPoints, Tutorial) are left out when null or empty, and
    /// compressed FromJson reads them back as defaults. Otherwise JsonMapper serializes the public
    /// fields by reflection.
    /// </summary>
    public string ToJson(bool compressed = false)
    {
        if (compressed)
        {
            var sb = new StringBuilder();
            // get access to JsonWriter configuration options
            JsonWriter writer = new JsonWriter(sb);
            // The output is indented by two spaces; the compressed form differs from the
            // uncompressed one in its chosen keys and in nested models writing their short form.
            writer.PrettyPrint = true;
            writer.IndentValue = 2;

            writer.WriteObjectStart();
            writer.WritePropertyName(JSON_LEVEL_EDITOR_VERSION);
            writer.Write(this.LevelEditorVersion);
            writer.WritePropertyName(JSON_REVISION);
            writer.Write(this.Revision);
            writer.WritePropertyName("LevelNumber");
            writer.Write(this.LevelNumber);
            writer.WritePropertyName("World");
            writer.Write(this.World);
            writer.WritePropertyName("Moves");
            writer.Write(this.Moves);
            writer.WritePropertyName("InfinitePath");
            writer.Write(this.InfinitePath);
            if (!string.IsNullOrEmpty(this.MovePattern))
            {
                writer.WritePropertyName("MovePattern");
                writer.Write(this.MovePattern);
            }
            writer.WritePropertyName("LocalTier");
            writer.Write(this.LocalTier);
            writer.WritePropertyName(BOARD_MODEL_KEY);
            if (this.BoardModel != null)
            {
                // Nested models receive this same writer and write their value straight after the
                // property name already written.
                this.BoardModel.ToJson(true, writer);
            }
            
            if (Goals != null && Goals.Length > 0)
            {
                writer.WritePropertyName("Goals");
                writer.WriteArrayStart();
                
                for  (int i = 0; i < Goals.Length; i++)
                {
                    Goals[i].ToJson(true, writer);
                }

                writer.WriteArrayEnd();
            }

            if(BoosterGoal != null)
            {
                writer.WritePropertyName("BoosterGoal");
                BoosterGoal.ToJson(true, writer);
            }

            if (this.LevelSpawners != null && this.LevelSpawners.Keys.Count > 0)
            {
                writer.WritePropertyName(LEVEL_SPAWNERS_KEY);
                writer.WriteObjectStart();
                // Each spawner is written under its dictionary key, which FromJson then uses as
                // the key again.
                foreach (string key in this.LevelSpawners.Keys)
                {
                    writer.WritePropertyName(key);
                    this.LevelSpawners[key].ToJson(true, writer);
                }
                writer.WriteObjectEnd();
            }

            if (this.FocalPoints != null && this.FocalPoints.Count > 0)
            {
                writer.WritePropertyName("FocalPoints");
                writer.WriteArrayStart();
                for (int i = 0; i < FocalPoints.Count; i++)
                {
                    FocalPoints[i].ToJson(true, writer);
                }
                writer.WriteArrayEnd();
            }

            writer.WritePropertyName("RewardScores");
            writer.WriteArrayStart();
            for (int i = 0; i < this.RewardScores.Length; ++i)
            {
                writer.Write(this.RewardScores[i]);
            }
            writer.WriteArrayEnd();

            if (!string.IsNullOrEmpty(Tutorial))
            {
                writer.WritePropertyName("Tutorial");
                writer.Write(this.Tutorial);
            }

            writer.WriteObjectEnd();
            return sb.ToString();
        }
        else
        {
            return JsonMapper.ToJson(this);
        }

	}

	// Copy the structure of JSON, but with bare mimimum info
    public static LevelDefinition EditorDefaultLevel()
    {
        var ld = new LevelDefinition();
        
        var goal = new Goal(Goal.GoalTypes.Break, BlockColors.RED, BlockTypes.MATCH, 10, 0);
        ld.Goals = new Goal[] { goal };
        ld.Moves = 10;
        ld.LocalTier = 0;

        for (int i = 0; i < 3; ++i)
        {
            ld.RewardScores[i] = 500 + 500 * i;
        }

        ld.LevelNumber = 1;
        ld.World = 1;
        ld.BoardModel = new BoardModel(9, 9);

        // All four pool ids are set to -1 and the colour ratios come from DefaultColorRatios, both
        // before the board is filled.
        ld.BoardModel.ColorRatios = DefaultColorRatios();
        ld.BoardModel.RewardPoolId = -1;
        ld.BoardModel.PenaltyPoolId = -1;
        ld.BoardModel.DualAltLootPoolId = -1;
        ld.BoardModel.LargeLootPoolId = -1;

        ld.BoardModel.FillBoardWithAnyMatchObjects();

        ld.Tutorial = null;

        return ld;
    }

    // Ripped this out of the editor. Used when we don't have a server response
    public static Dictionary<string, float> DefaultColorRatios()
    {
        Dictionary<string, float> dict = new Dictionary<string, float>();
        foreach (BlockColors c in Enum.GetValues(typeof(BlockColors)))
        {
            if (c >= BlockColors.RED && c < BlockColors.COUNT_NORMAL)
            {
                dict.Add(Enum.GetName(typeof(BlockColors), c), 1.0f);
            }
            else if (c >= BlockColors.COUNT_NORMAL)
            {
                dict.Add(Enum.GetName(typeof(BlockColors), c), 0.0f);
            }
        }

        return dict;
    }

    /// <summary>
    /// Wraps the default ratios in a map with the single key "0".
    /// </summary>
    public static Dictionary<string, Dictionary<string, float>> DefaultColorRatioMap()
    {
        var map = new Dictionary<string, Dictionary<string, float>>();
        map.Add("0", DefaultColorRatios());

        return map;
    }

    /// <summary>
    /// Compressed reading starts from a default level and overwrites only the fields whose keys are
    /// present, so absent keys keep the constructor defaults (10 moves, tier 0, rewards
    /// 500/1000/1500). LevelEditorVersion falls back to 1 and InfinitePath to false.
    /// </summary>
    public static LevelDefinition FromJson(string json, bool compressed = false)
    {
        LevelDefinition ld;
        if (compressed)
        {
            ld = new LevelDefinition();
            JsonData jsonData = JsonMapper.ToObject(json);
            if (jsonData.Keys.Contains(JSON_LEVEL_EDITOR_VERSION))
                ld.LevelEditorVersion = (int)jsonData[JSON_LEVEL_EDITOR_VERSION];
            else
                ld.LevelEditorVersion = 1;

            if (jsonData.Keys.Contains(JSON_REVISION))
            {
                ld.Revision = (int)jsonData[JSON_REVISION];
                // The signature ties the revision to this exact input text, so any change to the
                // JSON, even in whitespace, gives a different signature.
                ld.Signature = string.Format("rev{0}-{1}", ld.Revision, Util.MD5(json));
            }

            if (jsonData.Keys.Contains("LevelNumber"))
                ld.LevelNumber = (int)jsonData["LevelNumber"];
            if (jsonData.Keys.Contains("World"))
                ld.World = (int)jsonData["World"];
            if (jsonData.Keys.Contains("Moves"))
                ld.Moves = (int)jsonData["Moves"];
            if (jsonData.Keys.Contains("InfinitePath"))
                ld.InfinitePath = (bool)jsonData["InfinitePath"];
            else
                ld.InfinitePath = false;
            if (jsonData.Keys.Contains("MovePattern"))
                ld.MovePattern = (string)jsonData["MovePattern"];
            if (jsonData.Keys.Contains("LocalTier"))
                ld.LocalTier = (int)jsonData["LocalTier"];

            // The board is read before the spawners and focal points, because UpdateCustomSpawners
            // walks its tiles and the focal points are attached to it.
            if (jsonData.Keys.Contains(BOARD_MODEL_KEY))
            {
                BoardModel bm = BoardModel.FromJsonData(jsonData[BOARD_MODEL_KEY]);
                ld.BoardModel = bm;
            }

            if (jsonData.Keys.Contains("Goals"))
            {
                ld.Goals = new Goal[jsonData["Goals"].Count];
                for (int i = 0; i < jsonData["Goals"].Count; i++) {
                    ld.Goals[i] = Goal.FromJsonData(jsonData["Goals"][i]);
                }
            }
            
            if (jsonData.Keys.Contains("BoosterGoal")) {
                ld.BoosterGoal = Goal.FromJsonData(jsonData["BoosterGoal"]);
            }

            // Each spawner is added under its JSON key. UpdateCustomSpawners then replaces the
            // board tile spawners of the same name with models built from these.
            if (jsonData.Keys.Contains(LEVEL_SPAWNERS_KEY))
            {
                foreach (var key in jsonData[LEVEL_SPAWNERS_KEY].Keys)
                {
                    var model = SpawnerModel.FromJsonData(jsonData[LEVEL_SPAWNERS_KEY][key], false);
                    ld.LevelSpawners.Add(key, model);
                }
                if (ld != null && ld.LevelSpawners != null)
                    ld.UpdateCustomSpawners();
            }

            // Focal points mark a long level; the same list object is also assigned to the board,
            // so both see later changes to it.
            if (jsonData.Keys.Contains("FocalPoints"))
            {
                if (ld.FocalPoints == null)
                    ld.FocalPoints = new List<BoardFocalPointModel>();
                for (int i = 0; i < jsonData["FocalPoints"].Count; i++)
                {
                    ld.FocalPoints.Add(BoardFocalPointModel.FromJsonData(jsonData["FocalPoints"][i]));
                }

                ld.BoardModel.FocalPoints = ld.FocalPoints;
                ld.IsLongLevel = true;
            }
            else
            {
                ld.IsLongLevel = false;
            }

            // At most three scores are read, and each is forced above the one before: [1000, 800,
            // 2000] becomes 1000, 1001, 2000. Tiers beyond the JSON's count keep their defaults.
            if (jsonData.Keys.Contains("RewardScores"))
            {
                int lastRewardScore = 0;
                for (int i = 0; i < Mathf.Min(jsonData["RewardScores"].Count, 3); ++i)
                {
                    int newRewardScore = (int)jsonData["RewardScores"][i];

                    // For tiers 1->2->3, keep increasing the reward score.
                    if (newRewardScore <= lastRewardScore)
                        newRewardScore = lastRewardScore + 1;

                    ld.RewardScores[i] = newRewardScore;
                    lastRewardScore = newRewardScore;
                }
            }

            if (jsonData.Keys.Contains("Tutorial"))
                ld.Tutorial = (string)jsonData["Tutorial"];
        }
        else
        {
            // Reflection fills the plain fields, then the board is rebuilt from its own JSON
            // subtree with BoardModel.FromJson.
            ld = JsonMapper.ToObject<LevelDefinition>(json);
            var jsonData = JsonMapper.ToObject(json);
            ld.BoardModel = BoardModel.FromJson(jsonData[BOARD_MODEL_KEY].ToJson());
        }

        return ld;
    }

    /// <summary>
    /// Clones by writing the uncompressed JSON and parsing it back, so only what that form carries
    /// reaches the copy.
    /// </summary>
    public static LevelDefinition Copy(LevelDefinition ld)
    {
        // Using our JSON serialization
        var json = ld.ToJson(false);
        return FromJson(json);
    }

    /// <summary>
    /// Uses the compressed form instead; because that form always writes the revision, the copy
    /// always gets a Signature.
    /// </summary>
    public static LevelDefinition CopyCompressed(LevelDefinition ld)
    {
        // Using our JSON serialization
        var json = ld.ToJson(true);
        return FromJson(json, true);
    }

    /// <summary>
    /// A board with a non-empty companion path scores 2500 per point past the first (5 path points
    /// give 10000), and its goals are ignored. Otherwise each goal of a listed block type replaces
    /// the score, so the last such goal decides: WAFFLE 3 then GOLD 2 gives 8000. Goals of other
    /// types leave the score unchanged, and with no listed type the result is 0.
    /// </summary>
    public int CalculateMinimumScoreTier()
    {
        int score = 0;
        if (BoardModel != null && BoardModel.CompanionPath != null && BoardModel.CompanionPath.Count > 0)
        {
            score = (BoardModel.CompanionPath.Count - 1) * 2500;
            return score;
        }

        if (Goals != null)
        {
            for (int i = 0; i < Goals.Length; i++)
            {
                var goal = Goals[i];
                if (goal == null) continue;

                switch (goal.BlockType)
                {
                    case BlockTypes.WAFFLE: score = goal.Value * 1000; break;
                    case BlockTypes.GOLD: score = goal.Value * 4000; break;
                    case BlockTypes.POPSICLE: score = goal.Value * 5000; break;
                    case BlockTypes.HIPPO: score = goal.Value * 1000; break;
                    default:
                        break;
                }
            }
        }

        return score;
    }

    #endregion

    /// <summary>
    /// For every spawner name, scans all tiles of the board. Each tile whose top spawner has that
    /// name gets a new SpawnerModel built from the level's entry, so the tiles do not share one
    /// instance. BoardModel must be set before this runs.
    /// </summary>
    public void UpdateCustomSpawners()
    {
        if (this.LevelSpawners != null)
        {
            foreach (var key in this.LevelSpawners.Keys)
            {
                var spawnerModel = this.LevelSpawners[key];
                for (int y = 0; y < BoardModel.TileHeight; ++y)
                {
                    for (int x = 0; x < BoardModel.TileWidth; ++x)
                    {
                        var tileModel = BoardModel.GetActiveTile(x, y);
                        if (tileModel.GetSpawnerTop() != null && tileModel.GetSpawnerTop().Name == key)
                        {
                            tileModel.SetSpawnerTop(new SpawnerModel(spawnerModel));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The board's paths give "path", or "race" when a rival path also exists, and goals then
    /// override that. WAFFLE wins at once and stops the scan, while gold, pop, goo and hippo
    /// replace each other, so the last one seen counts. Goals GOLD then HIPPO give "hippo", and
    /// GOLD then WAFFLE give "waffle". With no matching goal the result stays "order" or the path
    /// label.
    /// </summary>
    public string GetLevelType()
    {
        string type = "order";
        if (BoardModel != null && BoardModel.CompanionPath != null && BoardModel.CompanionPath.Count > 0)
        {
            type = "path";
            if (BoardModel.RivalPath != null && BoardModel.RivalPath.Count > 0)
                type = "race";
        }

        if (Goals != null)
        {
            for (int i = 0; i < Goals.Length; i++)
            {
                if (Goals[i].BlockType == BlockTypes.WAFFLE)
                {
                    type = "waffle";
                    break;
                }
                else if (Goals[i].BlockType == BlockTypes.GOLD)
                {
                    type = "gold";
                }
                else if (Goals[i].BlockType == BlockTypes.POPSICLE)
                {
                    type = "pop";
                }
                else if (Goals[i].BlockType == BlockTypes.GOO_SPREADER)
                {
                    type = "goo";
                }
                else if (Goals[i].BlockType == BlockTypes.HIPPO)
                {
                    type = "hippo";
                }
            }
        }

        return type;
    }

    /// <summary>
    /// Follows the same precedence as GetLevelType with different labels, except that an infinite
    /// path clears the result to an empty string whatever else was found.
    /// </summary>
    public string GetLevelModeName()
    {
        string type = "order";
        if (BoardModel != null && BoardModel.CompanionPath != null &&  BoardModel.CompanionPath.Count > 0)
        {
            type = "tortoise";
            if (BoardModel.RivalPath != null && BoardModel.RivalPath.Count > 0)
                type = "hare";
        }

        if (Goals != null)
        {
            for (int i = 0; i < Goals.Length; i++)
            {
                if (Goals[i].BlockType == BlockTypes.WAFFLE)
                {
                    type = "panda";
                    break;
                }
                else if (Goals[i].BlockType == BlockTypes.GOLD)
                {
                    type = "penguin";
                }
                else if (Goals[i].BlockType == BlockTypes.POPSICLE)
                {
                    type = "parakeet";
                }
                else if (Goals[i].BlockType == BlockTypes.GOO_SPREADER)
                {
                    type = "goo";
                }
                else if (Goals[i].BlockType == BlockTypes.HIPPO)
                {
                    type = "frog";
                }
            }
        }

        if (InfinitePath)
        {
            type = string.Empty;
        }

        return type;
    }   
}
