/*
 * BoardFocalPointModel describes a rectangular board region: a corner Point, a Width and a Height,
 * with optional goals, an initial colour ratio table, objective weights and a HippoModeManager.
 * ToJson writes a compact LitJson object with short keys, and FromJsonData reads those same keys
 * back. Absent optional parts are skipped on write and left at their defaults on read.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;
using LitJson.Extensions;
using System.Text;

[System.Serializable]
public class BoardFocalPointModel 
{
    ObjectiveWeightModel _objectiveWeight;		// (Optional) Reference to a pre-defined weight table
    public Dictionary<string, float> InitialColorRatio;
    public HippoModeManager HippoModeMgr;
    public Vector2Int Point;
	public List<Goal> Goals;
	public int Height;
	public int Width;
	/// <summary>
	/// The default region is 1 by 1 at the origin with Goals left null; FromJsonData relies on
	/// this, so a missing "h" or "w" stays 1.
	/// </summary>
	public BoardFocalPointModel ()
	{
		Point  = new Vector2Int(0,0);
		Height = 1;
		Width = 1;
	}
	/// <summary>
	/// The goals list is stored by reference, not copied.
	/// </summary>
	public BoardFocalPointModel (Vector2Int p, int width, int height, List<Goal> goals)
	{
		Point = p;
		Goals = goals;
		Height = height;
		Width = width;
	}

    public ObjectiveWeightModel ObjectiveWeight
    {
        get { return _objectiveWeight; }
        set { _objectiveWeight = value; }
    }

	public int ActiveMinX()
	{
		return Point.x;
	}
	/// <summary>
	/// The max bound is Point plus size: Point.x 2 with Width 4 gives 6, while ActiveMinX gives 2.
	/// </summary>
	public int ActiveMaxX()
	{
		return Point.x + Width;
	}
	public int ActiveMinY()
	{
		return Point.y;
	}
	public int ActiveMaxY()
	{
		return Point.y + Height;
	}
	public void Print()
	{
        Log.Debug(this, "Point - (" + Point.x + ", " + Point.y + ")");
	}

    public string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        string result = string.Empty;

        if (compressed)
        {
            StringBuilder sb = new StringBuilder();

            JsonWriter writer; if ( wr == null ) { writer = new JsonWriter(sb); } else { writer = wr; }

            writer.WriteObjectStart();

            writer.WritePropertyName("x"); writer.Write(Point.x);
            writer.WritePropertyName("y"); writer.Write(Point.y);

            writer.WritePropertyName("h"); writer.Write(Height);
            writer.WritePropertyName("w"); writer.Write(Width);

            // An empty Goals list is not written, so reading the result back yields null Goals
            // rather than an empty list.
            if ( Goals != null && Goals.Count > 0 )
            {
                writer.WritePropertyName("Goals");
                writer.WriteArrayStart();
                for ( int i = 0; i < Goals.Count; ++i ) 
                { 
                    Goals[i].ToJson(true, writer);
                }
                writer.WriteArrayEnd();
            }

            if (InitialColorRatio != null)
            {
                writer.WritePropertyName("ratio");
                writer.WriteFloatDict(InitialColorRatio);
            }

            // The objective weights are wrapped in their own object here, and FromJsonData hands
            // that inner object to ObjectiveWeightModel.FromJson.
            if ((ObjectiveWeight != null))
            {
                writer.WritePropertyName("objectives");
                writer.WriteObjectStart();

                _objectiveWeight.ToJson(writer);

                writer.WriteObjectEnd();
            }

            if (HippoModeMgr != null)
            {
                writer.WritePropertyName("HippoModeMgr");
                HippoModeMgr.ToJson(compressed, writer);
            }


            writer.WriteObjectEnd();

            result = sb.ToString();
        }
        else
        {
            result = JsonUtility.ToJson(this);
        }

        return result;
    }

    /// <summary>
    /// Each key is read only if present. Point can be assigned member by member because it is a
    /// field, so bp.Point.x writes into the stored struct.
    /// </summary>
    public static BoardFocalPointModel FromJsonData(JsonData jsonData)
    {
        BoardFocalPointModel bp = new BoardFocalPointModel();

        if (jsonData.Keys.Contains("x")) { bp.Point.x = (int)jsonData["x"]; }
        if (jsonData.Keys.Contains("y")) { bp.Point.y = (int)jsonData["y"]; }
        if (jsonData.Keys.Contains("h")) { bp.Height = (int)jsonData["h"]; }
        if (jsonData.Keys.Contains("w")) { bp.Width = (int)jsonData["w"]; }

        if (jsonData.Keys.Contains("Goals"))
        {
            if (bp.Goals == null) { bp.Goals = new List<Goal>(); }
            // Goals are appended in array order to a list created on first use.
            for (int i = 0; i < jsonData["Goals"].Count; ++i)
            {
                bp.Goals.Add(Goal.FromJsonData(jsonData["Goals"][i]));
            }
        }

        if (jsonData.Keys.Contains("ratio"))
        {
            if (bp.InitialColorRatio == null) { bp.InitialColorRatio = new Dictionary<string, float>(); }
            // Ratio entries are added with Add, one per key of the "ratio" object.
            foreach (string key in jsonData["ratio"].Keys)
            {
                bp.InitialColorRatio.Add(key, (float)jsonData["ratio"][key]);
            }
        }

        if ( jsonData.Keys.Contains( "objectives" ) )
        {
            bp.ObjectiveWeight = ObjectiveWeightModel.FromJson(jsonData["objectives"]);
        }

        if (jsonData.Keys.Contains("HippoModeMgr"))
        {
            bp.HippoModeMgr = HippoModeManager.FromJsonData(jsonData["HippoModeMgr"]);
        }

        return bp;
    }
}
