/*
 * Describes a match-board block: its color, type, board position, move path and flags. It
 * announces breaks, morphs, type changes and path clears through four subscribable events. Setting
 * Type always fires the change-type event, so Morph raises change-type before morph. The class
 * also builds lowercase names from color and type, writes a compact or a full JSON form, and
 * offers a generic binary deep clone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using LitJson;
using UnityEngine;


public class BlockModelExample : ScriptableObject {
	
	public enum BlockColors {
		NONE = -1, BLUE, RED, GREEN, ORANGE, PURPLE, YELLOW
	}

	public enum BlockTypes : int {
		MATCH = 0,
		ROW_BREAKER,
		COLUMN_BREAKER,
		X_BREAKER,
		BOMB_BREAKER,
		RAINBOW,
		SMALL_X_BREAKER,
		SMALL_BOMB_BREAKER,
		WAFFLE,
		ICE,
		DROPDOWN,
		POPSICLE
	}

	public delegate void BreakHandler( float delay );
	public delegate void MorphHandler();
	public delegate void ChangeTypeEventHandler();
	public delegate void ClearPathHandler();

	/// <summary>
	/// Each event starts with an empty lambda so it can be raised without a null check.
	/// </summary>
	private event BreakHandler _breakEvent = ( float delay ) => {};
	private event MorphHandler _morphEvent = () => {};
	private event ChangeTypeEventHandler	_changeTypeEvent = () => {};
	private event ClearPathHandler	_clearPathEvent = () => {};

	/// <summary>
	/// X and Y read and write this field directly. Because it is a field, assigning to a component
	/// of the Vector2Int struct changes the stored value.
	/// </summary>
	[SerializeField]
	private Vector2Int BoardPos;		// Position on board

	[JsonIgnore]
	public const float SHRINK_TIME = 0.7f;
	[JsonIgnore]
	public const float MORPH_TIME = 0.5f;

	[JsonIgnore]
	public string Id;

	[JsonIgnore]
	public BlockTypes _type;
	public int TileLayer;

	public BlockColors	Color;
	public bool Swappable = true;
	public bool Matchable = true;
	[JsonIgnore]
	public int LastMove = 1;
	[JsonIgnore]
	public List<Vector2Int> MovePath = new List<Vector2Int>();
	public bool Breakable = true;

	[JsonIgnore]
	public int PointValue = 10;
	[JsonIgnore]
	public bool	Broken = false;
	
	[JsonIgnore]
	static public readonly int		NUM_VALID_COLORS = Enum.GetValues(typeof(BlockColors)).Length - 1;

	public void RegisterForBreakEvent( BreakHandler handler )
	{
		_breakEvent += handler;
	}

	public void UnregisterForBreakEvent( BreakHandler handler )
	{
		_breakEvent -= handler;
	}

	public void RegisterForMorphEvent( MorphHandler handler )
	{
		_morphEvent += handler;
	}

	public void UnregisterForMorphEvent( MorphHandler handler )
	{
		_morphEvent -= handler;
	}
	
	public void RegisterForChangeTypeEvent( ChangeTypeEventHandler handler )
	{
		_changeTypeEvent += handler;
	}

	public void UnregisterForChangeTypeEvent( ChangeTypeEventHandler handler )
	{
		_changeTypeEvent -= handler;
	}

	public void RegisterForClearPathEvent( ClearPathHandler handler )
	{
		_clearPathEvent += handler;
	}

	public void UnregisterForClearPathEvent( ClearPathHandler handler )
	{
		_clearPathEvent -= handler;
	}

	public int X
	{
		get
		{
			return BoardPos.x;
		}
		set
		{
			BoardPos.x = value;
		}
	}

	public int	Y
	{
		get
		{
			return BoardPos.y;
		}
		set
		{
			BoardPos.y = value;
		}
	}

	public BlockTypes Type
	{
		get
		{
			return _type;
		}

		set
		{
			_type = value;
			_changeTypeEvent();
		}
	}

	public override string ToString()
	{
		string response = string.Empty;
		// RED with MATCH gives "red", RED with ROW_BREAKER gives "red_row_breaker", and NONE with
		// MATCH gives "any". RAINBOW, SMALL_X_BREAKER, SMALL_BOMB_BREAKER and DROPDOWN give only
		// the type name, whatever the color.
		if (Color == BlockColors.NONE)
		{
			response = "any";
			if (Type != BlockTypes.MATCH)
			{
				response = response + "_" + Type.ToString();
				if (Type == BlockTypes.RAINBOW
				    || Type == BlockTypes.SMALL_X_BREAKER
				    || Type == BlockTypes.SMALL_BOMB_BREAKER
				    || Type == BlockTypes.DROPDOWN)
				{
					response = Type.ToString();
				}
			}
		}
		else
		{
			response = Color.ToString();
			if (Type != BlockTypes.MATCH)
			{
				response = response + "_" + Type.ToString();
				if (Type == BlockTypes.RAINBOW
				    || Type == BlockTypes.SMALL_X_BREAKER
				    || Type == BlockTypes.SMALL_BOMB_BREAKER
				    || Type == BlockTypes.DROPDOWN)
				{
					response = Type.ToString();
				}
			}
		}
		return response.ToLower();
	}

	public void Morph( BlockTypes newType )
	{
		Type = newType;
		_morphEvent();
	}

	virtual public void Break( float delay = 0.0f )
	{
		// Broken is set before the event fires, so handlers see the block as broken.
		Broken = true;
		_breakEvent(delay);
	}

	public void StorePathPoint(int x, int y)
	{
		MovePath.Add(new Vector2Int( x, y ));
	}

	public void ClearPath()
	{
		// The path is emptied before the event fires, so handlers see an empty MovePath.
		MovePath.Clear();
		_clearPathEvent();
	}

	public virtual string ToJson( bool compressed = false)
	{
		string json = string.Empty;
		
		if( compressed )
		{
			// The compact form stores both enums as ints. RED with ROW_BREAKER gives
			// {"c":1,"t":1}, because NONE is -1 and BLUE is 0.
			StringBuilder sb = new StringBuilder();
			JsonWriter writer = new JsonWriter( sb );
			writer.WriteObjectStart();
			writer.WritePropertyName( "c" );
			writer.Write( ( int )Color );
			writer.WritePropertyName( "t" );
			writer.Write( ( int )Type );
			writer.WriteObjectEnd();
			json = sb.ToString();
		}
		else
		{
			json = JsonUtility.ToJson( this );
		}
		
		return json;
	}
	
	public static BlockModel FromJson( string json )
	{
		BlockModel block = ( BlockModel )JsonUtility.FromJson<BlockModel>( json );
		
		return block;
	}

	public static T DeepClone<T>( T obj )
	{
		// Serializes obj into memory and reads it back, so the copy shares no references with obj.
		// obj's type must be marked serializable, or Serialize throws.
		using ( var ms = new MemoryStream() )
		{
			var formatter = new BinaryFormatter();
			formatter.Serialize( ms, obj );
			ms.Position = 0;

			return ( T ) formatter.Deserialize( ms );
		}
	}

	public static string TypeStrFromTypeColor( BlockTypes type, BlockColors color )
	{
		string response = string.Empty;
		
		// This differs from ToString. NONE with MATCH gives "any_match" and NONE with WAFFLE gives
		// "waffle_1". A colored type other than the four line and bomb breakers gives only the
		// type name, so RED with ICE gives "ice".
		if( color == BlockColors.NONE )
		{
			response = "any";

			if( type == BlockTypes.MATCH ||
			   type == BlockTypes.ROW_BREAKER || 
			   type == BlockTypes.COLUMN_BREAKER || 
			   type == BlockTypes.X_BREAKER || 
			   type == BlockTypes.BOMB_BREAKER )
			{
				response = response + "_" + type.ToString();
			}
			else if ( type == BlockTypes.WAFFLE )
			{
				response = "waffle_1";
			}
			else
			{
				response = type.ToString();
			}
		}
		else
		{
			response = color.ToString();

			if( type != BlockTypes.MATCH )
			{
				if( type == BlockTypes.ROW_BREAKER || 
				   	type == BlockTypes.COLUMN_BREAKER || 
					type == BlockTypes.X_BREAKER || 
					type == BlockTypes.BOMB_BREAKER )
				{
					response = response + "_" + type.ToString();
				}
				else
				{
					response = type.ToString();
				}
			}
		}

		return response.ToLower();
	}
}
