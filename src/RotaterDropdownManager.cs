/*
 * Holds dropdown settings for a rotater, adding three direction flags to the counts inherited from
 * DropdownManager. The settings can be copied and compared field by field. They are written either
 * as a compact LitJson object with short keys or as Unity JsonUtility output. FromJsonData reads
 * the compact form back, so the key names used in ToJson and FromJsonData must stay in step.
 */
using System;
using System.Text;
using LitJson;
using UnityEngine;

[Serializable]
public class RotaterDropdownManager : DropdownManager
{
    /// <summary>
    /// The key shared by the compact writer and reader for the Flipper flag.
    /// </summary>
    private const string JSON_FLIP_FLAG = "Flipper";

    //variable edit in inspector now
    public bool Clockwise = true;
    public bool CounterClockwise = true;
    public bool Flipper = true;

    public RotaterDropdownManager()
    {
    }

    /// <summary>
    /// Copies the five inherited counts and the three flags from oldOne, which is dereferenced and
    /// so must not be null.
    /// </summary>
    public RotaterDropdownManager(RotaterDropdownManager oldOne)
    {
        TotalDropdowns = oldOne.TotalDropdowns;
        OnBoard = oldOne.OnBoard;
        NotSpawned = oldOne.NotSpawned;
        MaxDropdownsOnBoard = oldOne.MaxDropdownsOnBoard;
        MovesToSpawnDropdownAfterCollect = oldOne.MovesToSpawnDropdownAfterCollect;
        Clockwise = oldOne.Clockwise;
        CounterClockwise = oldOne.CounterClockwise;
        Flipper = oldOne.Flipper;
    }

    /// <summary>
    /// Hides object.Equals rather than overriding it, so it runs only when the static type is
    /// RotaterDropdownManager. A null argument gives false; otherwise every copied field must
    /// match.
    /// </summary>
    public new bool Equals(RotaterDropdownManager compared)
    {
        var res = false;
        if (compared != null)
        {
            res = TotalDropdowns == compared.TotalDropdowns &&
                  OnBoard == compared.OnBoard &&
                  NotSpawned == compared.NotSpawned &&
                  MaxDropdownsOnBoard == compared.MaxDropdownsOnBoard &&
                  MovesToSpawnDropdownAfterCollect == compared.MovesToSpawnDropdownAfterCollect &&
                  Clockwise == compared.Clockwise &&
                  CounterClockwise == compared.CounterClockwise &&
                  Flipper == compared.Flipper;
        }
        return res;
    }

    /// <summary>
    /// The compressed form writes six properties with short keys, and OnBoard and NotSpawned are
    /// not written. When wr is passed, the output goes to that writer and the returned string stays
    /// empty, because jsonString is never attached to it.
    /// </summary>
    public override string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        var res = string.Empty;
        if (compressed)
        {
            var jsonString = new StringBuilder();
            JsonWriter writer;
            if (wr == null)
                writer = new JsonWriter(jsonString);
            else
                writer = wr;

            writer.WriteObjectStart();
            writer.WritePropertyName("MaxOnBoard");
            writer.Write(MaxDropdownsOnBoard);
            writer.WritePropertyName("Total");
            writer.Write(TotalDropdowns);
            writer.WritePropertyName("MoveToSpawn");
            writer.Write(MovesToSpawnDropdownAfterCollect);
            writer.WritePropertyName("Clockwise");
            writer.Write(Clockwise);
            writer.WritePropertyName("CounterClockwise");
            writer.Write(CounterClockwise);
            writer.WritePropertyName(JSON_FLIP_FLAG);
            writer.Write(Flipper);
            writer.WriteObjectEnd();
            res = jsonString.ToString();
        }
        else
        {
            // The uncompressed form uses Unity's serializer, which writes field names rather than
            // the short keys above.
            res = JsonUtility.ToJson(this);
        }
        return res;
    }

    /// <summary>
    /// Missing keys leave the defaults in place, so the flags stay true unless they are present.
    /// For example, {"Total":3,"Flipper":false} gives Total 3 and Flipper false, with both rotation
    /// flags true.
    /// </summary>
    public static RotaterDropdownManager FromJsonData(JsonData jsonData)
    {
        var res = new RotaterDropdownManager();
        if (jsonData.Keys.Contains("MaxOnBoard"))
        {
            res.MaxDropdownsOnBoard = (int) jsonData["MaxOnBoard"];
        }
        if (jsonData.Keys.Contains("Total"))
        {
            res.TotalDropdowns = (int) jsonData["Total"];
        }
        if (jsonData.Keys.Contains("MoveToSpawn"))
        {
            res.MovesToSpawnDropdownAfterCollect = (int) jsonData["MoveToSpawn"];
        }
        if (jsonData.Keys.Contains("Clockwise"))
        {
            res.Clockwise = (bool) jsonData["Clockwise"];
        }
        if (jsonData.Keys.Contains("CounterClockwise"))
        {
            res.CounterClockwise = (bool) jsonData["CounterClockwise"];
        }
        if (jsonData.Keys.Contains(JSON_FLIP_FLAG))
        {
            res.Flipper = (bool) jsonData[JSON_FLIP_FLAG];
        }
        // A result with a Total of 0 comes back as null, so callers must handle null.
        if (res.TotalDropdowns == 0)
        {
            res = null;
        }
        return res;
    }

}
