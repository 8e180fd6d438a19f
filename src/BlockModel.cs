/*
 * Models one block on the match board: its grid position, color and type, modifier flags, break
 * state and the pooled events that listeners subscribe to. ToString turns color and type into a
 * lowercase name. BlockName strips property suffixes from that name, and ToJson's compressed form
 * writes it with the flags. FromJsonData reads that form back by asking GameResourceManager for a
 * block of that name, then applies flags and fields that belong to subclasses. Break marks a block
 * broken once, tells its board and tile, then raises BreakEvent, and subclasses override it to add
 * effects. Static helpers classify block types for spawning, shuffling, goals and boosters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class BlockModel
{
    /// <summary>
    /// Suffixes that BlockName removes from a name; each entry starts with an underscore, and
    /// matching uses the text after it.
    /// </summary>
    public static string[] PropertyList = { "_plus2", "_timed" };

    /// <summary>
    /// Each value is an index into _properties, and the array length comes from the number of
    /// values here, so a new value also adds a flag slot to new instances.
    /// </summary>
    public enum BlockModifier
    {
        PLUS2,
        STUN,
        SHADE
    }

    [SerializeField] private Vector2Int BoardPos;
    /// <summary>
    /// One flag per BlockModifier, three in all, read by casting the enum to int; ToJson and
    /// FromJsonData use the same indexes.
    /// </summary>
    [SerializeField] private bool[] _properties = new bool[Enum.GetNames(typeof(BlockModifier)).Length];
    public bool Swappable = true;
    public bool Matchable = true;
	[LitJson.JsonIgnore]
	public string Id;
	/// <summary>
	/// Holds only the last result of IsContained, which recomputes it on every read.
	/// </summary>
	private bool _contained;
    public bool Transportable;
    public int TileLayer;
    public BlockColors Color;
    /// <summary>
    /// Cache for ColorString: the string is rebuilt only when Color no longer equals _cachedColor
    /// or no string has been built yet.
    /// </summary>
    [LitJson.JsonIgnore]
    private BlockColors _cachedColor;
    [LitJson.JsonIgnore]
    private string _colorString;
    /// <summary>
    /// Writing _type directly, as SimplifiedClone and ColoredPieModel's constructor do, skips
    /// ChangeTypeEvent; the Type setter raises it.
    /// </summary>
    [LitJson.JsonIgnore]
    public BlockTypes _type;
    /// <summary>
    /// Cache for TypeString, kept the same way as the color cache above.
    /// </summary>
    [LitJson.JsonIgnore]
    private BlockTypes _cachedType;
    [LitJson.JsonIgnore]
    private string _typeString;
    [LitJson.JsonIgnore, HideInInspector]
    public int stepCount;
    [LitJson.JsonIgnore, HideInInspector]
    public float balanceTime;
    [LitJson.JsonIgnore, HideInInspector]
    public int LastMove = 1;
    [HideInInspector, LitJson.JsonIgnore]
    public List<Vector2Int> MovePath = new List<Vector2Int>(); //Store path traveled so you can clean up blocks on your way.
    /// <summary>
    /// Set by Break and checked by it, so a block's break work runs at most once.
    /// </summary>
    [HideInInspector, LitJson.JsonIgnore]
    public bool Broken;
    [LitJson.JsonIgnore, HideInInspector]
    public bool IgnoreBreakEffect = false;
    public bool Breakable = true;
    /// <summary>
    /// The base value is 100; subclasses set their own in their constructors, such as 300, 500 or
    /// 2000.
    /// </summary>
    protected int _pointValue;
    private MatchCombo _destroyCombo;
    private BlockModel _breakerSource;
    /// <summary>
    /// NonSerialized keeps Unity's serializer from writing these links, so a block made by Copy or
    /// FromJson starts with no board and no tile.
    /// </summary>
    [NonSerialized]
    private BoardModel _myBoardModel;
    [NonSerialized]
    protected TileModel _myTileModel;

    public readonly LANVANIAEventPooled<float> BreakEvent = new LANVANIAEventPooled<float>();
    public readonly LANVANIAEventPooled<float, int, int> BreakFromButterflyEvent = new LANVANIAEventPooled<float, int, int>();
    public readonly LANVANIAEventPooled<float, Vector3> StationaryBlockBlockingEvent = new LANVANIAEventPooled<float, Vector3>();
    public readonly LANVANIAEventPooled ChangeTypeEvent = new LANVANIAEventPooled();
    public readonly LANVANIAEventPooled ClearPathEvent = new LANVANIAEventPooled();
    public readonly LANVANIAEventPooled<float, bool, Vector3> RainbowImpactEvent = new LANVANIAEventPooled<float, bool, Vector3>();
    public readonly LANVANIAEventPooled<float> BoosterRainbowImpactEvent = new LANVANIAEventPooled<float>();

    /// <summary>
    /// Color is NONE and _type keeps the enum default; the Type setter is not used, so
    /// ChangeTypeEvent is not raised here.
    /// </summary>
    public BlockModel()
    {
        _pointValue = 100;
        Color = BlockColors.NONE;
        _colorString = null;
        _typeString = null;
    }

    public BlockModel(BlockColors c, BlockTypes t)
    {
        _pointValue = 100;
        Color = c;
        // This goes through the Type setter, so ChangeTypeEvent fires during construction.
        Type = t;
        _colorString = null;
        _typeString = null;
    }

    /// <summary>
    /// PlusTwo and Stun read and write single slots of _properties; the SHADE slot has no property
    /// of its own and is reached through Properties.
    /// </summary>
    public bool PlusTwo
    {
        get
        {
            return _properties[(int)BlockModifier.PLUS2];
        }

        set
        {
            _properties[(int)BlockModifier.PLUS2] = value;
        }
    }

    public bool Stun
    {
        get
        {
            return _properties[(int)BlockModifier.STUN];
        }

        set
        {
            _properties[(int)BlockModifier.STUN] = value;
        }
    }

    /// <summary>
    /// The setter swaps in the caller's array. ToJson and FromJsonData index it by BlockModifier,
    /// so it needs at least one slot per value.
    /// </summary>
    public bool[] Properties
    {
        get { return _properties; }
        set { _properties = value; }
    }

    /// <summary>
    /// X and Y edit the serialized BoardPos field in place.
    /// </summary>
    public int X
    {
        get { return BoardPos.x; }
        set { BoardPos.x = value; }
    }

    public int Y
    {
        get { return BoardPos.y; }
        set { BoardPos.y = value; }
    }

    /// <summary>
    /// A block is contained when its tile reports a container block. Without a tile this gives
    /// false, and a contained block is never swappable.
    /// </summary>
    public bool IsContained
    {
        get
        {
            _contained = (MyTileModel != null && MyTileModel.ContainerBlock() != null);
            return _contained;
        }
    }

    public bool IsSwappable { get { return (Swappable && !IsContained); } }

    /// <summary>
    /// ColorString and TypeString call Enum.ToString only when the value changed since the last
    /// read, so repeated ToString calls reuse the same strings.
    /// </summary>
    public string ColorString
    {
        get
        {
            if (_cachedColor != Color || _colorString == null)
            {
                _cachedColor = Color;
                _colorString = Color.ToString();
            }
            return _colorString;
        }
    }
    public BlockTypes Type
    {
        set
        {
            _type = value;
            ChangeTypeEvent.Invoke();
        }
        get
        {
            return _type;
        }
    }

	public string TypeString
	{
		get
		{
			if (_cachedType != Type || _typeString == null)
			{
				_cachedType = Type;
				_typeString = Type.ToString();
			}
			return _typeString;
		}
	}

	/// <summary>
	/// These flags return fixed defaults here and are overridden by subclasses; for example, the
	/// bomb and column breakers return true for IsPowerUp.
	/// </summary>
	public virtual bool IsRainbow
	{
		get { return (Type == BlockTypes.RAINBOW); }
	}

	public virtual bool IsLarge
	{
		get { return false; }
	}

	public virtual bool IsLayered
	{
		get { return false; }
	}

	public virtual bool IsAlternator
	{
		get { return false; }
	}

	public virtual bool IsStationary
	{
		get { return false; }
	}

	public virtual bool IsSpecialType
	{
		get { return false; }
	}

	public virtual bool IsPowerUp
	{
		get { return false; }
	}

	public virtual bool IsContainer
	{
		get { return false; }
	}

	public virtual bool AdjacentlyBreakable
	{
		get { return false; }
	}

	public virtual bool IsPenetrable
	{
		get { return true; }
	}

	/// <summary>
	/// Matches by name text only: any name containing "mystery_box" counts, and a null name throws.
	/// The overload that takes a BlockModel checks the type instead.
	/// </summary>
	public static bool IsTimedBlock(string name)
	{
		bool isTimed = false;
		if (name.Contains("mystery_box"))
		{
			isTimed = true;
		}
		return isTimed;
	}

    public int Points { get { return _pointValue; } }

    public MatchCombo DestroyCombo
    {
        get { return _destroyCombo; }
        set { _destroyCombo = value; }
    }

    public BlockModel BreakerSource
    {
        get { return _breakerSource; }
        set { _breakerSource = value; }
    }

	[LitJson.JsonIgnore]
	public virtual BoardModel MyBoardModel
    {
        get
        {
            return _myBoardModel;
        }
        set
        {
            _myBoardModel = value;
        }
    }

	[LitJson.JsonIgnore]
	public virtual TileModel MyTileModel
    {
        get
        {
            return _myTileModel;
        }
        set
        {
            _myTileModel = value;
        }
    }

    /// <summary>
    /// Splits the name at underscores and removes each part that contains a PropertyList key, with
    /// its leading underscore. For example, a name "red_plus2" gives parts "red" and "plus2";
    /// "_plus2" is found and removed, leaving "red". Nothing matches "timed", so that key changes
    /// nothing.
    /// </summary>
    public string BlockName()
    {
        string str = this.ToString();
        string[] split = str.Split('_');
        for (int i = 0; i < PropertyList.Length; i++)
        {
            string propertySubString = "_";
            for(int j = 0; j < split.Length; j++)
            {
                if (split[j].Contains(PropertyList[i].Substring(1, PropertyList[i].Length - 1)))
                {
                    propertySubString += split[j];
                }
            }
            if (propertySubString == "_" && str.IndexOf(PropertyList[i]) >= 0)
            {
                propertySubString = str.Substring(str.IndexOf(PropertyList[i]), PropertyList[i].Length);
            }
            // The remove step runs only when a suffix was built and still appears in the string,
            // so names without suffixes come back unchanged.
            if (propertySubString != "_" && str.IndexOf(propertySubString) >= 0)
            {   
                str = str.Remove(str.IndexOf(propertySubString), propertySubString.Length);
            }
        }
        return str;
    }

	/// <summary>
	/// With no color, RANDOM gives "random" and MATCH gives "any". A type allowed by
	/// CanHaveAnyColor gives "any_" plus the type, such as "any_row_breaker", and any other type
	/// gives its name alone, such as "waffle". With a color, MATCH gives the color alone, and a
	/// colorable type gives the color, an underscore and the type. Other types drop the color. The
	/// result is always lowercased.
	/// </summary>
	public override string ToString()
    {
        string str = string.Empty;
        if (Color == BlockColors.NONE)
        {

            if (Type == BlockTypes.RANDOM)
            {
                str = "random";
            }
            else
            {
                str = "any";
                if (Type != BlockTypes.MATCH)
                {
                    str += ("_" + TypeString);

                    if (!CanHaveAnyColor(Type))
                    {
                        str = TypeString;
                    }
                }
            }
        }
        else
        {
            str = ColorString;
            if (Type != BlockTypes.MATCH)
            {
                str += ("_" + TypeString);

                if (!CanHaveColor(Type))
                {
                    str = TypeString;
                }
            }
        }
        str = str.ToLower();
        return str;
    }

    /// <summary>
    /// Runs only for a breakable block that is not yet broken. It notifies the board with the
    /// delay, frees the tile layer, then raises BreakEvent. The return value is Broken, which is
    /// also true when an earlier call already broke the block.
    /// </summary>
    public virtual bool Break(float delay = 0f, bool ignoreEffect = false)
    {
        if (Breakable && !Broken)
        {
            Broken = true;
            IgnoreBreakEffect = ignoreEffect;

            if (MyBoardModel != null)
            {
                MyBoardModel.BreakBlockEvent(this, ignoreEffect, delay);
            }

            if (MyTileModel != null)
            {
                MyTileModel.RemoveBlockFromLayer(TileLayer);
            }
            BreakEvent.Invoke(delay);
        }
        return Broken;
    }

    /// <summary>
    /// The base version only raises BreakFromButterflyEvent with the tile coordinates and leaves
    /// Broken unchanged; subclasses run their effect first and then call this.
    /// </summary>
    public virtual void BreakAsButterflyCombo(TileModel tile, BoardModel board, float delay)
    {
        BreakFromButterflyEvent.Invoke(delay, tile.X, tile.Y);
    }

    /// <summary>
    /// Lets subclasses raise BreakEvent without the rest of Break's work, as
    /// ColoredPieModel.BreakForColor does on every accepted color.
    /// </summary>
    protected void breakEvent(float delay)
    {
        BreakEvent.Invoke(delay);
    }

    /// <summary>
    /// Empty hook; subclasses may override it to finish setup after spawning, optionally using the
    /// color ratios.
    /// </summary>
    public virtual void FinalizeSpawn(Dictionary<string, float> colorRatio = null) { }

    public void StorePathPoint(int x, int y)
    {
        MovePath.Add(new Vector2Int(x, y));
    }

    /// <summary>
    /// Empties the recorded path filled by StorePathPoint and tells listeners through
    /// ClearPathEvent.
    /// </summary>
    public void ClearPath()
    {
        MovePath.Clear();
        ClearPathEvent.Invoke();
    }

    /// <summary>
    /// Compares only color and type, ignoring position, flags and break state; a null argument
    /// gives false. This overloads rather than overrides object.Equals.
    /// </summary>
    public virtual bool Equals(BlockModel bm)
    {
        bool retVal = false;
        if (bm != null)
        {
            retVal = (Color == bm.Color && Type == bm.Type);
        }
        return retVal;
    }

    /// <summary>
    /// Takes the first three characters of ToString, so "any_row_breaker" gives "any".
    /// </summary>
    public virtual string ToStringSymbol()
    {
        string str = ToString();
        string retVal = str.Substring(0, 3);
        return retVal;
    }

	/// <summary>
	/// Uses the same color and type key as Equals, so hash sets and dictionaries group blocks by
	/// color and type; both arguments must be non-null.
	/// </summary>
	public class EqualityComparer : IEqualityComparer<BlockModel>
	{
		public EqualityComparer()
		{
		}

		public bool Equals(BlockModel a, BlockModel b)
		{
			return a.Type == b.Type && a.Color == b.Color;
		}

		public int GetHashCode(BlockModel block)
		{
			// Mixes the two enum hashes with a factor of 31, so a swapped type and color rarely
			// collide.
			return block.Type.GetHashCode() * 31 + block.Color.GetHashCode();
		}
	}

	/// <summary>
	/// Copies only the listed fields into a plain BlockModel, even when called on a subclass. Flags
	/// start all false, board, tile and path links are empty, and _type is set directly, so no
	/// ChangeTypeEvent fires.
	/// </summary>
	public BlockModel SimplifiedClone()
    {
        BlockModel clone = new BlockModel();
        clone.BoardPos = BoardPos;
        clone._type = _type;
        clone.Color = Color;
        clone.TileLayer = TileLayer;
        clone.Swappable = Swappable;
        clone.Matchable = Matchable;
        clone.Broken = Broken;
        clone.Breakable = Breakable;
        return clone;
    }

    /// <summary>
    /// Round-trips through the uncompressed JsonUtility form. Subclasses override this to
    /// deserialize into their own type, and the NonSerialized board and tile links are not carried
    /// over.
    /// </summary>
    public virtual BlockModel Copy()
    {
        string json = ToJson();
        return JsonUtility.FromJson<BlockModel>(json);
    }

    public void Dispose()
    {
        BreakEvent.Dispose();
        ClearPathEvent.Dispose();
        ChangeTypeEvent.Dispose();
        RainbowImpactEvent.Dispose();
        BoosterRainbowImpactEvent.Dispose();
    }

    /// <summary>
    /// The compressed form holds only the name plus "p2", "stun" and "rdm" set to 1 for each set
    /// flag, such as {"name":"any","p2":1}. When a writer is passed in, output goes to that writer
    /// and the returned string is empty. The uncompressed form is JsonUtility over the serialized
    /// fields.
    /// </summary>
    public virtual string ToJson(bool compressed = false, LitJson.JsonWriter wr = null)
    {
        string str = string.Empty;
        if (compressed)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            LitJson.JsonWriter writer;
            if (wr == null)
            {
                writer = new LitJson.JsonWriter(sb);
            }
            else
            {
                writer = wr;
            }
            writer.WriteObjectStart();
            writer.WritePropertyName("name");
            writer.Write(ToString());
            if (Properties[(int)BlockModifier.PLUS2])
            {
                writer.WritePropertyName("p2");
                writer.Write(1L);
            }
            if (Properties[(int)BlockModifier.STUN])
            {
                writer.WritePropertyName("stun");
                writer.Write(1L);
            }
            if (Properties[(int)BlockModifier.SHADE])
            {
                writer.WritePropertyName("rdm");
                writer.Write(1L);
            }
            writer.WriteObjectEnd();
            str = sb.ToString();
        }
        else
        {
            str = JsonUtility.ToJson(this);
        }
        return str;
    }

	public static BlockModel FromJsonData(LitJson.JsonData bd)
	{
		BlockModel retVal = null;

		// Gives null when the data is null or no GameResourceManager exists. Otherwise the name
		// selects a block from the resource manager, and the keys that follow change only that
		// returned instance.
		if (bd != null && GameResourceManager.instance != null)
		{
			// An object with a "name" key is parsed with its extra keys; any other entry is read
			// as a bare block name.
			if (bd.IsObject && bd.Keys.Contains("name"))
			{
                retVal = GameResourceManager.instance.GetBlockModel((string)bd["name"]);
				if (retVal != null)
				{
					if (bd.Keys.Contains("p2"))
					{
						retVal.Properties[(int)BlockModifier.PLUS2] = true;
					}

					if (bd.Keys.Contains("stun"))
					{
						retVal.Properties[(int)BlockModifier.STUN] = true;
					}

					if (bd.Keys.Contains("rdm"))
					{
						retVal.Properties[(int)BlockModifier.SHADE] = true;
					}

					if (bd.Keys.Contains("hit"))
					{
						LayeredBlockModel layered = retVal as LayeredBlockModel;
						if (layered != null)
						{
							// "hit" is parsed from its text, so the number ToJson writes and a
							// quoted one both read.
							layered.Breaks = Util.StringToInt(bd["hit"].ToString());
						}
					}

					// The timer is applied only when the named block is a TimedBlockModel; other
					// types ignore it.
					if (bd.Keys.Contains("timer"))
					{
						TimedBlockModel timed = retVal as TimedBlockModel;
						if (timed != null)
						{
							timed.SetTimerTickCount((int)bd["timer"]);
						}
					}

					// Each of the keys from here on belongs to one block subclass: "l_t" to
					// gateways, "hid" and "hblock" to block hiders, the "p" keys to popsicles, and
					// "dir" to waypoints.
					if (bd.Keys.Contains("l_t"))
					{
						GatewayModel gateway = retVal as GatewayModel;
                        gateway.PowerupPoolId = (int)bd["l_t"];
					}

					if (bd.Keys.Contains("hid"))
					{
						BlockHiderModel hider = retVal as BlockHiderModel;
						hider.BlockPoolId = (int)bd["hid"];
					}

					if (bd.Keys.Contains("hblock"))
					{
						BlockHiderModel hider = retVal as BlockHiderModel;
						// The hidden block is parsed by this same method, so it may carry its own
						// flags and keys.
						hider.HiddenBlock = FromJsonData(bd["hblock"]);
					}

					if (bd.Keys.Contains("pWidth"))
					{
						PopsicleModel popsicle = retVal as PopsicleModel;
						popsicle.Width = (int)bd["pWidth"];
					}

					if (bd.Keys.Contains("pHeight"))
					{
						PopsicleModel popsicle = retVal as PopsicleModel;
						popsicle.Height = (int)bd["pHeight"];
					}

					if (bd.Keys.Contains("pId"))
					{
						PopsicleModel popsicle = retVal as PopsicleModel;
						popsicle.PopsicleId = (int)bd["pId"];
					}

					if (bd.Keys.Contains("dir"))
					{
						WayPointModel wayPoint = retVal as WayPointModel;
						wayPoint.MyDirection = (BoardModel.Direction)(int)bd["dir"];

						// "single_use" is read only inside the "dir" branch, so without "dir" it
						// is ignored.
						if (bd.Keys.Contains("single_use"))
						{
							wayPoint.SingleUse = (bool)bd["single_use"];
						}
					}
				}
			}
			else
			{
				retVal = GameResourceManager.instance.GetBlockModel((string)bd);
			}
		}

		return retVal;
	}

	/// <summary>
	/// Unlike FromJsonData, this skips the resource manager and builds a plain BlockModel from
	/// JsonUtility output.
	/// </summary>
	public static BlockModel FromJson(string json)
    {
        return JsonUtility.FromJson<BlockModel>(json);
    }

	/// <summary>
	/// The types that may appear as "any_" plus the type when uncolored; CanHaveColor is the same
	/// list plus MATCH.
	/// </summary>
	public static bool CanHaveAnyColor(BlockTypes t)
    {
        return (t == BlockTypes.ROW_BREAKER || t == BlockTypes.COLUMN_BREAKER || t == BlockTypes.X_BREAKER ||
            t == BlockTypes.BOMB_BREAKER || t == BlockTypes.SHOE ||
            t == BlockTypes.ROCKET || t == BlockTypes.MYSTERY_BOX ||
            t == BlockTypes.STATIONARY_COLOR_BLOCK);
    }

    public static bool CanHaveColor(BlockTypes t)
    {
        return (t == BlockTypes.MATCH || t == BlockTypes.ROW_BREAKER || t == BlockTypes.COLUMN_BREAKER || t == BlockTypes.X_BREAKER ||
            t == BlockTypes.BOMB_BREAKER || t == BlockTypes.SHOE ||
            t == BlockTypes.ROCKET || t == BlockTypes.MYSTERY_BOX ||
            t == BlockTypes.STATIONARY_COLOR_BLOCK);
    }

    /// <summary>
    /// This is the CanHaveAnyColor list without MYSTERY_BOX and STATIONARY_COLOR_BLOCK, and
    /// TypeStrFromTypeColor uses it to decide whether a color or "any" prefix stays.
    /// </summary>
    public static bool DoesBlockHaveAnyVariants(BlockTypes type)
    {
        return (type == BlockTypes.ROW_BREAKER || type == BlockTypes.COLUMN_BREAKER || type == BlockTypes.X_BREAKER ||
            type == BlockTypes.BOMB_BREAKER || type == BlockTypes.ROCKET || type == BlockTypes.SHOE);
    }

    /// <summary>
    /// Covers the two small breakers but not SHOE, so it is not the same set as the one
    /// GetRandomPowerUp picks from.
    /// </summary>
    public static bool IsPowerUpType(BlockTypes type)
    {
        return (type == BlockTypes.ROW_BREAKER || type == BlockTypes.COLUMN_BREAKER || type == BlockTypes.X_BREAKER ||
            type == BlockTypes.BOMB_BREAKER || type == BlockTypes.ROCKET || type == BlockTypes.SMALL_X_BREAKER ||
            type == BlockTypes.SMALL_BOMB_BREAKER);
    }

    public static bool IsAnimalType(BlockTypes type)
    {
        return (type == BlockTypes.HIPPO || type == BlockTypes.CROC || type == BlockTypes.LSNAKE || type == BlockTypes.SSNAKE || type == BlockTypes.CROCMIRROR);
    }

    public static BlockTypes GetRandomPowerUp()
    {
        BlockTypes[] powerUpTypes = new BlockTypes[] { BlockTypes.ROW_BREAKER, BlockTypes.COLUMN_BREAKER, BlockTypes.X_BREAKER, BlockTypes.BOMB_BREAKER, BlockTypes.ROCKET };
        // Random.Range with int arguments excludes the upper bound, so each of the five types has
        // a one in five chance.
        return powerUpTypes[UnityEngine.Random.Range(0, powerUpTypes.Length)];
    }

    /// <summary>
    /// Builds a name close to ToString, with some differences. Uncolored WAFFLE, GOLD and ROCK map
    /// to "waffle", "gold_showing" and "rocks". MYSTERY_BOX gives "mystery_box" with or without a
    /// color, where ToString would give "any_mystery_box".
    /// </summary>
    public static string TypeStrFromTypeColor(BlockTypes type, BlockColors color)
    {
        string str = string.Empty;
        string bt = type.ToString();
        if (color == BlockColors.NONE)
        {
            str = "any";
            if (type == BlockTypes.MATCH)
            {
                str = "any";
            }

            else if (DoesBlockHaveAnyVariants(type))
            {
                str = str + "_" + bt;
            }
            else if (type == BlockTypes.WAFFLE)
            {
                str = "waffle";
            }
            else if (type == BlockTypes.GOLD)
            {
                str = "gold_showing";
            }

            else if(type == BlockTypes.ROCK)
            {
                str = "rocks";
            }

            else
            {
                str = bt;
            }
        }
        else
        {
            str = color.ToString();
            if (type != BlockTypes.MATCH)
            {
                if (DoesBlockHaveAnyVariants(type))
                {
                    str = str + "_" + bt;
                }
                else
                {
                    str = bt;
                }
            }
        }
        return str.ToLower();
    }

    /// <summary>
    /// True only for an uncolored MATCH block, named "any", with every flag clear.
    /// </summary>
    public static bool IsDefaultSpawnEntry(BlockModel bm)
    {
        bool default_tile = (bm.Color == BlockColors.NONE && bm.Type == BlockTypes.MATCH);
        for (int i = 0; i < bm.Properties.Length; i++)
        {
            if (bm.Properties[i])
            {
                default_tile = false;
                break;
            }
        }
        return default_tile;
    }

    public static bool IsTimedBlock(BlockModel bm)
    {
        bool isTimed = false;
        if (bm != null && bm.Type == BlockTypes.MYSTERY_BOX)
        {
            isTimed = true;
        }
        return isTimed;
    }

    /// <summary>
    /// A SHOE block always counts. Otherwise a goal counts when its block type matches and its
    /// color either matches or is NONE, which works as a wildcard.
    /// </summary>
    public static bool IsGoalBlock(BlockModel bm, List<GoalTrackerModel> goals)
    {
        bool isGoal = (bm != null && bm.Type == BlockTypes.SHOE);

        if (!isGoal && bm != null && goals != null)
        {
            for (int i = 0; i < goals.Count; ++i)
            {
                if (bm.Type == goals[i].MyGoal.BlockType)
                {
                    if (bm.Color == goals[i].MyGoal.Color || goals[i].MyGoal.Color == BlockColors.NONE)
                    {
                        isGoal = true;
                        break;
                    }
                }
            }
        }

        return isGoal;
    }

    /// <summary>
    /// True for an uncolored block whose type is on the CanHaveColor list.
    /// </summary>
    public static bool IsAnyColoredType(BlockModel m)
    {
        return (m != null && m.Color == BlockColors.NONE &&
            (m.Type == BlockTypes.SHOE ||
             m.Type == BlockTypes.ROW_BREAKER || m.Type == BlockTypes.COLUMN_BREAKER || m.Type == BlockTypes.X_BREAKER ||
             m.Type == BlockTypes.BOMB_BREAKER || m.Type == BlockTypes.ROCKET || m.Type == BlockTypes.MYSTERY_BOX ||
             m.Type == BlockTypes.MATCH || m.Type == BlockTypes.STATIONARY_COLOR_BLOCK));
    }

    /// <summary>
    /// Shuffling skips FLAN, while the pregame booster check below skips RAINBOW instead; both skip
    /// alternators and contained blocks.
    /// </summary>
    public static bool CanShuffleBlock(BlockModel bm)
    {
        return (bm != null && bm.Type != BlockTypes.DROPDOWN && bm.Type != BlockTypes.FLAN && bm.Type != BlockTypes.SHOE && bm.Type != BlockTypes.BLOCK_HIDER && !bm.IsAlternator && !bm.IsContained);
    }

    public static bool CanReplaceAsPregameBooster(BlockModel bm)
    {
        return (bm != null && bm.Type != BlockTypes.DROPDOWN && bm.Type != BlockTypes.SHOE && bm.Type != BlockTypes.BLOCK_HIDER && bm.Type != BlockTypes.RAINBOW && !bm.IsAlternator && !bm.IsContained);
    }

    /// <summary>
    /// A rainbow breaks here only when the breaker is an animal type or the effect is ignored; a
    /// null breaker counts only with ignoreEffect.
    /// </summary>
    public static bool IsBreakableRainbow(BlockModel swappableBlock, BlockModel breaker, bool ignoreEffect)
    {
        bool breakableRainbow = (swappableBlock != null && swappableBlock.IsRainbow && ((breaker != null && BlockModel.IsAnimalType(breaker.Type)) || ignoreEffect));
        return breakableRainbow;
    }
}
