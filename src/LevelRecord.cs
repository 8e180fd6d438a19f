/*
 * Stores one level's result (score, stars, attempts and a timestamp) and maps it to and from a
 * string-keyed object through the Data helpers, with the timestamp stored under "updatedAt".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using gs.data;

public class LevelRecord {
    public int Score;
    public int Stars;
    public int Attempts;
    public long Timestamp;

    public LevelRecord() {

    }

    public LevelRecord(int score, int stars, int attempts, long timestamp) {
        Score = score;
        Stars = stars;
        Attempts = attempts;
        Timestamp = timestamp;
    }

    /// <summary>
    /// All four fields are always written, including the zeros left by the parameterless
    /// constructor, so an empty record still serializes with every key.
    /// </summary>
    public IDictionary<string, object> ToObject(){
        return Data.Obj(
            "score", Score,
            "stars", Stars,
            "updatedAt", Timestamp,
            "attempts", Attempts
        );
    }

    /// <summary>
    /// A missing key leaves its field at 0. The timestamp is checked and read as long, so values
    /// beyond the int range survive the round trip.
    /// </summary>
    public static LevelRecord FromObject(object obj) {
        LevelRecord lr = new LevelRecord();
        
        if (Data.Has<int>(obj, "score")) {
            lr.Score = Data.Get<int>(obj, "score");
        }
        
        if (Data.Has<int>(obj, "stars")) {
            lr.Stars = Data.Get<int>(obj, "stars");
        }
        
        if (Data.Has<int>(obj, "attempts")) {
            lr.Attempts = Data.Get<int>(obj, "attempts");
        }
        
        if (Data.Has<long>(obj, "updatedAt")) {
            lr.Timestamp = Data.Get<long>(obj, "updatedAt");
        }
        
        return lr;
    }
    
    public override string ToString ()
    {
        // The timestamp is not part of this text.
        return string.Format ("[LevelRecord] Score: {0}, Stars: {1}, Attempts: {2}", Score, Stars, Attempts);
    }
}
