/*
 * SmallSnakeModel is a large obstacle that covers three cells in a line from its anchor, with the
 * line's direction set by Direction, and it needs three breaks to clear. InitLocations builds the
 * instance's cells, and GetLocationsForPos computes the same cells for any position without an
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SmallSnakeModel : LargeObstacleModel
{
	public const int NUM_BREAKS = 3;
	/// <summary>
	/// The parameterless form uses the default anchor and direction. Breaks is set after
	/// InitLocations, from the same NUM_BREAKS that fixes the cell count.
	/// </summary>
	public SmallSnakeModel(){
		Type = BlockTypes.SSNAKE;
		InitLocations();
		Breaks = NUM_BREAKS;
	}

	public SmallSnakeModel(int x, int y, BoardModel.Direction dir):base(x, y){
		Type = BlockTypes.SSNAKE;
		_direction = dir;
		InitLocations();
		Breaks = NUM_BREAKS;
	}
	
	/// <summary>
	/// The cells run from the anchor away from Direction. Anchor (4,5) with UP gives (4,5), (4,4)
	/// and (4,3). RIGHT gives x 4, 3 and 2. LEFT gives x 4, 5 and 6. Any other direction gives y 5,
	/// 6 and 7.
	/// </summary>
	protected override void InitLocations ()
	{
		base.InitLocations ();
		if(Direction == BoardModel.Direction.UP){
			for(int i = Y; i > (Y - NUM_BREAKS); i--){
				AddLocation(X, i);
			}
		}else if(Direction == BoardModel.Direction.RIGHT){
			for(int i = X; i > (X - NUM_BREAKS); i--){
				AddLocation(i, Y);
			}
		}else if(Direction == BoardModel.Direction.LEFT){
			for(int i = X; i < (X + NUM_BREAKS); i++){
				AddLocation(i, Y);
			}
		}else{
			for(int i = Y; i < (Y + NUM_BREAKS); i++){
				AddLocation(X, i);
			}
		}
	}
    /// <summary>
    /// Keep this in step with InitLocations: both must give the same cells for the same anchor and
    /// direction.
    /// </summary>
    public static List<Vector2Int> GetLocationsForPos(Vector2Int pos, BoardModel.Direction dir)
    {
        var locations = new List<Vector2Int>();
        if (dir == BoardModel.Direction.UP)
        {
            for (int i = pos.y; i > (pos.y - NUM_BREAKS); i--)
            {
                locations.Add(new Vector2Int(pos.x, i));
            }
        }
        else if (dir == BoardModel.Direction.RIGHT)
        {
            for (int i = pos.x; i > (pos.x - NUM_BREAKS); i--)
            {
                locations.Add(new Vector2Int(i, pos.y));
            }
        }
        else if (dir == BoardModel.Direction.LEFT)
        {
            for (int i = pos.x; i < (pos.x + NUM_BREAKS); i++)
            {
                locations.Add(new Vector2Int(i, pos.y));
            }
        }
        else
        {
            for (int i = pos.y; i < (pos.y + NUM_BREAKS); i++)
            {
                locations.Add(new Vector2Int(pos.x, i));
            }
        
        }
        return locations;
    }
	/// <summary>
	/// ShortName and ToString both give the lower-cased block type name.
	/// </summary>
	public override string ShortName ()
	{
		return ToString();
	}
	public override string ToString ()
	{
		return Type.ToString().ToLower();
	}
	public override BlockModel Copy ()
	{
		return JsonUtility.FromJson<SmallSnakeModel>(this.ToJson());
	}
}
