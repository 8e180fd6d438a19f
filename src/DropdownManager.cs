/*
 * Holds a level's dropdown counts and limits, decides from them whether another dropdown may
 * spawn, and converts the level settings to and from a compact JSON form. Only the three level
 * settings go into the compact form, and FromJsonData reads them back and yields null for a level
 * without dropdowns.
 */
using System;
using UnityEngine;
using LitJson;
using LitJson.Extensions;
using System.Text;

[Serializable]
public class DropdownManager 
{
    public int TotalDropdowns;      //used to track how many total dropdowns in the level -> permanent
    public int OnBoard;             //used to track how many are on the board
    public int NotSpawned;          //used to track how many haven't been spawned yet
    public int MaxDropdownsOnBoard; //used to adjust how many are spawned at a time
    public int MovesToSpawnDropdownAfterCollect; // to adjust how moves after collect to spawn dropdown

    /// <summary>
    /// Compared against MovesToSpawnDropdownAfterCollect in ShouldSpawnDropdown; the copy
    /// constructor, Equals and the compact JSON all leave it out.
    /// </summary>
    public int MovesSinceLastCollect;

    public DropdownManager() { }

    /// <summary>
    /// Copies the five counters and limits; MovesSinceLastCollect is not copied and starts at zero.
    /// </summary>
    public DropdownManager(DropdownManager oldOne) {
        TotalDropdowns = oldOne.TotalDropdowns;
        OnBoard = oldOne.OnBoard;
        NotSpawned = oldOne.NotSpawned;
        MaxDropdownsOnBoard = oldOne.MaxDropdownsOnBoard;
        MovesToSpawnDropdownAfterCollect = oldOne.MovesToSpawnDropdownAfterCollect;
    }

    /// <summary>
    /// All three conditions must hold: for example NotSpawned 2, OnBoard 0, MaxDropdownsOnBoard 1,
    /// MovesSinceLastCollect 3 and MovesToSpawnDropdownAfterCollect 3 give true, while OnBoard 1
    /// would give false.
    /// </summary>
    public bool ShouldSpawnDropdown() {
        bool shouldSpawn = false;
        if ( NotSpawned > 0 
            && MaxDropdownsOnBoard > OnBoard 
            && MovesSinceLastCollect >= MovesToSpawnDropdownAfterCollect ) {
            shouldSpawn = true;
        }

        return shouldSpawn;
    }

    /// <summary>
    /// Compares the five counters field by field, without MovesSinceLastCollect; a null argument
    /// gives false.
    /// </summary>
    public bool Equals(DropdownManager compared) {
        bool equals = false;
        if (compared != null) {
            equals = TotalDropdowns == compared.TotalDropdowns
                && OnBoard == compared.OnBoard
                && NotSpawned == compared.NotSpawned
                && MaxDropdownsOnBoard == compared.MaxDropdownsOnBoard
                && MovesToSpawnDropdownAfterCollect == compared.MovesToSpawnDropdownAfterCollect;
        }
        return equals;
    }

    public virtual string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        string json = string.Empty;
        if (compressed)
        {
            var sb = new StringBuilder();
            // With a caller's writer the output goes to that writer and the returned string is
            // empty, since sb is then never written.
            JsonWriter writer = (wr == null) ? new JsonWriter(sb) : wr;

            writer.WriteObjectStart();

            writer.WritePropertyName("MaxOnBoard");
            writer.Write((long)MaxDropdownsOnBoard);

            writer.WritePropertyName("Total");
            writer.Write((long)TotalDropdowns);

            writer.WritePropertyName("MoveToSpawn");
            writer.Write((long)MovesToSpawnDropdownAfterCollect);

            writer.WriteObjectEnd();

            json = sb.ToString();
        }
        else
        {
            json = JsonMapper.ToJson(this, false);
        }

        return json;
    }

    public static DropdownManager FromJsonData(JsonData jsonData)
    {
        DropdownManager manager = new DropdownManager();

        if (jsonData.Keys.Contains("MaxOnBoard"))
        {
            manager.MaxDropdownsOnBoard = (int)jsonData["MaxOnBoard"];
        }

        if (jsonData.Keys.Contains("Total"))
        {
            manager.TotalDropdowns = (int)jsonData["Total"];
        }

        if (jsonData.Keys.Contains("MoveToSpawn"))
        {
            manager.MovesToSpawnDropdownAfterCollect = (int)jsonData["MoveToSpawn"];
        }

        // Missing keys leave their fields at zero, and a zero total turns the result into null.
        if (manager.TotalDropdowns == 0) {
            manager = null;
        }
        return manager;
    }

}
