/*
 * A board block that gives the zoom cloud a direction to travel, optionally only once. It sits on
 * the playground layer and cannot be broken: Break logs an error and returns false. It serializes
 * either as a compact object holding its name string, direction and single-use flag, or as
 * JsonUtility output, and Copy round-trips the JsonUtility form.
 */
using System;
using System.Text;
using LitJson;
using UnityEngine;

/// <summary>
/// A wayppoint that zoom cloud travels to.
/// </summary>
[System.Serializable]
public class WayPointModel : BlockModel 
{
  public const string JSON_DIRECTION = "dir";
  /// <summary>
  /// Key under which SingleUse is written.
  /// </summary>
  public const string JSON_DURABLE = "single_use";

  public BoardModel.Direction MyDirection;
  public bool SingleUse;

  public WayPointModel() 
  {
    Type = BlockTypes.WAYPOINT;
    //this is temporary since zoom cloud probably shouldn't have to
    //go to swappble blocks 
    TileLayer = (int)BlockLayers.PLAYGROUND;
    Breakable = false;
  }

  public override bool Break(float delay = 0f, bool ignoreEffect = false)
  {
    //waypoints are immune to most breaking effects
    //case where breaking effetcs are assigned intentionally!
    Log.Error(this, "A way point is getting broken! This should never happen!");
    return false;
  }

  public override string ToString() 
  {
    // Example: a reusable waypoint pointing LEFT becomes "waypoint_left_loop"; a single-use one
    // drops the suffix.
    string jsonString = Type.ToString().ToLower() + "_" + MyDirection.ToString().ToLower();
    if(!SingleUse) 
    {
      jsonString += "_loop";
    }
    return jsonString;
  }

  public override string ToJson(bool compressed = false, JsonWriter wr = null)
  {
    string serializedJson = string.Empty;

    if(compressed)
    {
      StringBuilder json = new StringBuilder();
      JsonWriter jsonWriter = null;
      if(wr == null)
      {
         // Only this writer is attached to the builder. With a caller's writer, the text goes
         // there and an empty string is returned.
         jsonWriter = new JsonWriter(json);
      } 
      else 
      {
        jsonWriter = wr;
      }

      jsonWriter.WriteObjectStart();
      jsonWriter.WritePropertyName("name");
      jsonWriter.Write(ToString());
      jsonWriter.WritePropertyName(JSON_DIRECTION);
      // Direction is written as its integer value.
      jsonWriter.Write((long)(int)MyDirection);
      jsonWriter.WritePropertyName(JSON_DURABLE);
      jsonWriter.Write(SingleUse);
      jsonWriter.WriteObjectEnd();
      serializedJson = json.ToString();
    } else {
      serializedJson = JsonUtility.ToJson(this);
    }

    return serializedJson;
  }

  public override BlockModel Copy()
  {
    WayPointModel copy = JsonUtility.FromJson<WayPointModel>(ToJson());
    return copy; 
  }
}
