using System.Collections.Generic;
using gs.data;

/// <summary>
/// What other players see of a player: name and picture, highest level, favourite animal with its
/// hat and prop. The server keeps it as the player's display record: "name", "image" and a "data"
/// object (FromPlayerState) with the rest.
/// </summary>
public class PlayerData
{
	private const string NAME = "name";
	private const string IMAGE = "image";
	private const string DATA = "data";
	private const string LEVEL = "level";
	private const string CREATURE = "creature";
	private const string HAT = "hat";
	private const string PROP = "prop";
	private const string TIMESTAMP = "ts";

	public PlayerData(string playerId, int highestLevel, string creatureData, string hatData = null, string displayName = null,
		bool specialProp = false, long timestamp = 0, bool isInAnimalMinigame = false)
	{
		PlayerId = playerId;
		HighestLevel = highestLevel;
		CreatureData = creatureData;
		HatData = hatData;
		DisplayName = displayName;
		SpecialProp = specialProp;
		Timestamp = timestamp;
		IsInAnimalMinigame = isInAnimalMinigame;
	}

	public string PlayerId { get; private set; }
	public string DisplayName { get; private set; }
	public string DisplayImage { get; private set; }
	public int HighestLevel { get; private set; }
	public string CreatureData { get; private set; }
	public string HatData { get; private set; }
	public bool SpecialProp { get; private set; }
	public bool IsInAnimalMinigame { get; private set; }

	/// <summary>
	/// When the server last changed the record; sent back so it answers only with newer ones.
	/// </summary>
	public long Timestamp { get; private set; }

	/// <summary>
	/// Takes the other's values; true when any of them differed.
	/// </summary>
	public bool Update(PlayerData other)
	{
		bool changed = DisplayName != other.DisplayName || DisplayImage != other.DisplayImage || HighestLevel != other.HighestLevel
			|| CreatureData != other.CreatureData || HatData != other.HatData || SpecialProp != other.SpecialProp;
		DisplayName = other.DisplayName;
		DisplayImage = other.DisplayImage;
		HighestLevel = other.HighestLevel;
		CreatureData = other.CreatureData;
		HatData = other.HatData;
		SpecialProp = other.SpecialProp;
		Timestamp = other.Timestamp;
		return changed;
	}

	/// <summary>
	/// A display record that carries its own "id".
	/// </summary>
	public static PlayerData FromObject(object obj)
	{
		return Data.Has<string>(obj, "id") ? FromObject(Data.Get<string>(obj, "id"), obj) : null;
	}

	/// <summary>
	/// Null for a null record.
	/// </summary>
	public static PlayerData FromObject(string playerId, object obj)
	{
		PlayerData result = null;
		if (obj != null)
		{
			object data = Data.Opt<object>(obj, DATA, null);
			result = new PlayerData(playerId, Data.Opt(data, LEVEL, 0), Data.Opt<string>(data, CREATURE, null), Data.Opt<string>(data, HAT, null),
				Data.Opt<string>(obj, NAME, null), Data.Opt(data, PROP, false), Data.Opt(obj, TIMESTAMP, 0L));
			result.DisplayImage = Data.Opt<string>(obj, IMAGE, null);
		}
		return result;
	}

	/// <summary>
	/// The local player's "data" object, as it is sent to the server.
	/// </summary>
	public static Dictionary<string, object> FromPlayerState()
	{
		string creature = PlayerState.GetFavoriteCreature();
		return new Dictionary<string, object>
		{
			{ LEVEL, PlayerState.MaxLevelCompleted },
			{ CREATURE, creature },
			{ HAT, PlayerState.GetFavoriteHat(creature) },
			{ PROP, PlayerState.IsSpecialProp(creature) },
		};
	}

	public override string ToString()
	{
		return "[PlayerData PlayerId=" + PlayerId + ", DisplayName=" + DisplayName + ", HighestLevel=" + HighestLevel + "]";
	}
}
