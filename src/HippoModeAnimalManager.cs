/*
 * Keeps the spawn points, limits and counts for one animal type, plus the bubble limits, and picks
 * which spawn points may be used on the current board. GetActiveSpawnLocations filters the
 * spawners against the board's large obstacles; in numbered mode it returns at most one, chosen by
 * rotating SpawnerIndex, which IncrementSpawnerIndex advances between spawns. ToJson's compressed
 * form and FromJsonData turn the level settings and spawner list into JSON and back, while Copy
 * goes through Unity's JsonUtility instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using LitJson;

/// <summary>
/// Manages all the data needed to handle animals on the board >
/// for example how many can spawn at a time.
/// </summary>
[Serializable]
public class HippoModeAnimalManager
{
    public List<HippoModeSpawner> AnimalSpawns;
    /// <summary>
    /// When true, spawners are used one at a time in list order instead of all at once; loading
    /// sets it from the mere presence of the "Num" key.
    /// </summary>
    public bool NumberedSpawnerMode;
    /// <summary>
    /// Position in AnimalSpawns of the next spawner to try in numbered mode; it is private, so
    /// neither JSON form nor Copy carries it.
    /// </summary>
    private int SpawnerIndex;
    public int TotalSpawns;
    public int MaxOnBoard;
    /// <summary>
    /// Checked against MaxOnBoard by CanSpawnAnimal; the compact JSON form leaves it out.
    /// </summary>
    public int OnBoard;
    public int TotalBubbles;
    public int MaxBubblesOnBoard;
    /// <summary>
    /// Checked against MaxBubblesOnBoard by HasBubble; the compact JSON form leaves it out.
    /// </summary>
    public int CurrentBubblesOnBoard;
    public BlockTypes Type;
    public int DefaultBirdAmount = 5;

    public HippoModeAnimalManager() { }

    /// <summary>
    /// Starts with no spawner list and index zero; spawners are added through AddAnimalSpawn.
    /// </summary>
    public HippoModeAnimalManager(BlockTypes t, int max, int total)
    {
        Type = t;
        MaxOnBoard = max;
        TotalSpawns = total;
        SpawnerIndex = 0;
    }

    /// <summary>
    /// Spawners are keyed by Origin: a second spawner at an existing origin is dropped and the
    /// first one stays.
    /// </summary>
    public void AddAnimalSpawn(HippoModeSpawner spawner, bool order = false)
    {
        if (AnimalSpawns == null)
        {
            AnimalSpawns = new List<HippoModeSpawner>();
        }

        //verify there is no spawner at the location
        bool inList = false;
        for(int i = 0; i < AnimalSpawns.Count; i++)
        {
            if(AnimalSpawns[i].Origin == spawner.Origin)
            {
                inList = true;
                break;
            }
        }

        if(!inList) AnimalSpawns.Add(spawner);
    }

    /// <summary>
    /// Removes only the first spawner found at pos; no match leaves the list unchanged.
    /// </summary>
    public void RemoveAnimalSpawn(Vector2Int pos)
    {
        if (AnimalSpawns != null && AnimalSpawns.Count > 0)
        {
            for (int i = 0; i < AnimalSpawns.Count; i++)
            {
                HippoModeSpawner spawner = AnimalSpawns[i];
                if (spawner.Origin == pos)
                {
                    AnimalSpawns.RemoveAt(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// True while bubbles remain and the board is under its bubble cap, e.g. TotalBubbles 3,
    /// CurrentBubblesOnBoard 2 and MaxBubblesOnBoard 2 give false.
    /// </summary>
    public bool HasBubble()
    {
        bool spawnable = TotalBubbles > 0 && CurrentBubblesOnBoard < MaxBubblesOnBoard;
        return spawnable;
    }

    /// <summary>
    /// Same test for animals: TotalSpawns 4, OnBoard 1 and MaxOnBoard 2 give true.
    /// </summary>
    public bool CanSpawnAnimal()
    {
        bool spawnable = TotalSpawns > 0 && MaxOnBoard > OnBoard;
        return spawnable;
    }

    /// <summary>
    /// Returns Active Spawner Locations
    /// </summary>
    /// <param name="board"></param>
    /// <returns></returns>
    public List<HippoModeSpawner> GetActiveSpawnLocations(BoardModel board)
    {
        List<HippoModeSpawner> locations = new List<HippoModeSpawner>();
        // When no animal can spawn, or AnimalSpawns is null, the result is an empty list.
        if (AnimalSpawns != null && CanSpawnAnimal())
        {
            // Numbered mode yields at most one spawner and does not check board.IsActiveRange on
            // its origin.
            if (NumberedSpawnerMode)
            {
                if (board.LargeObstacles == null || board.LargeObstacles.Count == 0)
                {
                    // Without large obstacles, the spawner at SpawnerIndex is taken, wrapping
                    // the index into the list; an empty list yields no spawner.
                    if (this.AnimalSpawns.Count > 0)
                    {
                        locations.Add(this.AnimalSpawns[SpawnerIndex % this.AnimalSpawns.Count]);
                    }
                }
                else
                {
                    // With large obstacles, spawners are tried in rotation from SpawnerIndex, e.g.
                    // three spawners and index 2 are tried in order 2, 0, 1; the first whose
                    // footprint from GetLocationsForType overlaps no obstacle is taken, and if all
                    // overlap nothing is returned.
                    for (int i = 0; i < AnimalSpawns.Count; i++)
                    {
                        int index = (SpawnerIndex + i) % AnimalSpawns.Count;
                        bool intersects = false;
                        for (int j = 0; j < board.LargeObstacles.Count; j++)
                        {
                            if (HippoModeManager.Intersects(HippoModeManager.GetLocationsForType(AnimalSpawns[index].Type, AnimalSpawns[index].Origin, AnimalSpawns[index].Direction), board.LargeObstacles[j].Locations))
                            {
                                intersects = true;
                                break;
                            }
                        }

                        if (!intersects)
                        {
                            locations.Add(AnimalSpawns[index]);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Outside numbered mode every spawner whose origin lies in the board's active
                // range is returned, unless its footprint overlaps a large obstacle.
                for (int i = 0; i < AnimalSpawns.Count; i++)
                {
                    if (board.IsActiveRange(AnimalSpawns[i].Origin.x, AnimalSpawns[i].Origin.y))
                    {
                        // don't spawn birds on large obstacles
                        if (board.LargeObstacles == null || board.LargeObstacles.Count == 0)
                        {
                            locations.Add(AnimalSpawns[i]);
                        }
                        else
                        {
                            bool intersects = false;
                            for (int j = 0; j < board.LargeObstacles.Count; j++)
                            {
                                List<Vector2Int> animalLocations = HippoModeManager.GetLocationsForType(AnimalSpawns[i].Type, AnimalSpawns[i].Origin, AnimalSpawns[i].Direction);
                                if (HippoModeManager.Intersects(animalLocations, board.LargeObstacles[j].Locations))
                                {
                                    intersects = true;
                                    break;
                                }
                            }

                            if (!intersects)
                            {
                                locations.Add(AnimalSpawns[i]);
                            }
                        }
                    }
                }
            }
        }

        return locations;
    }

    /// <summary>
    /// Returns all Spawner Locations, including ones that haven't activated yet
    /// </summary>
    /// <returns></returns>
    public List<HippoModeSpawner> GetAllSpawnLocations()
    {
        // A new list holding the same entries, so adding to or removing from it leaves
        // AnimalSpawns unchanged; a null AnimalSpawns gives an empty list.
        List<HippoModeSpawner> locations = new List<HippoModeSpawner>();
        if (AnimalSpawns != null)
        {
            for (int i = 0; i < AnimalSpawns.Count; i++)
            {
                locations.Add(AnimalSpawns[i]);   
            }
        }

        return locations;
    }

    /// <summary>
    /// When all spawners are being used, loops to use each one in order by incrementing
    /// the saved spawner index.
    /// </summary>
    public void IncrementSpawnerIndex()
    {
        // Wraps to zero at the end of the list: with three spawners index 2 becomes 0.
        // AnimalSpawns must not be null here.
        SpawnerIndex++;
        if (SpawnerIndex >= AnimalSpawns.Count)
        {
            SpawnerIndex = 0;
        }
    }

    public virtual string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        string json = string.Empty;
        if (compressed)
        {
            // Creates a Comporessed Json string to save memory on level json string length
            var sb = new StringBuilder();
            JsonWriter writer = (wr == null) ? new JsonWriter(sb) : wr;

            writer.WriteObjectStart();

            writer.WritePropertyName("Max");
            writer.Write((long)this.MaxOnBoard);

            writer.WritePropertyName("Total");
            writer.Write((long)this.TotalSpawns);

            writer.WritePropertyName("Type");
            // Type is written as the enum's numeric value; FromJsonData uses the number it reads
            // as a position in the declared BlockTypes values.
            writer.Write((long)this.Type);

            writer.WritePropertyName("MaxBubbles");
            writer.Write((long)this.MaxBubblesOnBoard);

            writer.WritePropertyName("TotalBubbles");
            writer.Write((long)this.TotalBubbles);

            // Only a true flag is written, as a string; loading checks just for the key, so its
            // value is not read.
            if (NumberedSpawnerMode)
            {
                writer.WritePropertyName("Num");
                writer.Write(NumberedSpawnerMode.ToString());
            }
            if (AnimalSpawns != null && AnimalSpawns.Count > 0)
            {
                writer.WritePropertyName("AnimalSpawns");
                writer.WriteArrayStart();
                for (int i = 0; i < AnimalSpawns.Count; i++)
                {
                    //sends the writer to the json computation as opposed to creating a sting and just adding it to a json string
                    //  reduces garbage and increases efficiency
                    AnimalSpawns[i].ToJson(true, writer);
                }
                writer.WriteArrayEnd();
            }
            writer.WriteObjectEnd();

            json = sb.ToString();
        }
        else
        {
            // The uncompressed form uses Unity's JsonUtility, which writes public serializable
            // fields, so SpawnerIndex is left out.
            json = JsonUtility.ToJson(this);
        }

        return json;
    }

    public static HippoModeAnimalManager FromJsonData(JsonData jsonData)
    {
        // Keys that are missing leave their fields at defaults; OnBoard and CurrentBubblesOnBoard
        // are not read and start at zero.
        HippoModeAnimalManager manager = new HippoModeAnimalManager();

        if (jsonData.Keys.Contains("Max"))
        {
            manager.MaxOnBoard = (int)jsonData["Max"];
        }

        if (jsonData.Keys.Contains("Total"))
        {
            manager.TotalSpawns = (int)jsonData["Total"];
        }

        if (jsonData.Keys.Contains("MaxBubbles"))
        {
            manager.MaxBubblesOnBoard = (int)jsonData["MaxBubbles"];
        }

        if (jsonData.Keys.Contains("TotalBubbles"))
        {
            manager.TotalBubbles = (int)jsonData["TotalBubbles"];
        }

        if (jsonData.Keys.Contains("Type"))
        {
            manager.Type = (BlockTypes)Enum.GetValues(typeof(BlockTypes)).GetValue((int)jsonData["Type"]);
        }

        if (jsonData.Keys.Contains("Num"))
        {
            manager.NumberedSpawnerMode = true;
        }

        if (jsonData.Keys.Contains("AnimalSpawns"))
        {
            if(manager.AnimalSpawns == null)
            {
                manager.AnimalSpawns = new List<HippoModeSpawner>();
            }
            // Spawners are appended without the origin check that AddAnimalSpawn applies.
            for (int i = 0; i < jsonData["AnimalSpawns"].Count; i++)
            {
                var spawner = HippoModeSpawner.FromJsonData(jsonData["AnimalSpawns"][i]);
                manager.AnimalSpawns.Add(spawner);
            }
        }

        return manager;
    }

    public HippoModeAnimalManager Copy()
    {
        // Round-trips through the uncompressed JsonUtility form, giving a separate object whose
        // SpawnerIndex is zero.
        return JsonUtility.FromJson<HippoModeAnimalManager>(ToJson());
    }

    public bool IsValid()
    {
        // Valid if the limits allow spawning or if any spawner is listed, e.g. TotalSpawns 0 with
        // one spawner still counts as valid.
        return (TotalSpawns > 0 && MaxOnBoard > 0) 
            || (AnimalSpawns != null && AnimalSpawns.Count > 0);
    }
}
