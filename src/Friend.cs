/*
 * Holds one friend entry (id, creature id, score and level) and converts it to and from a
 * string-keyed object built with the Data helpers. A value of -1 or an empty id marks a field as
 * unset. ToObject leaves unset fields out, and FromObject keeps the unset marker for any key that
 * Data.Has does not report.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using gs.data;

public class Friend {
    public int          Score;
    public string       Id;
    public int          CreatureId;
    public int          Level;

    /// <summary>
    /// Every field starts at its unset marker, so FromObject returns these values for any key it
    /// does not find.
    /// </summary>
    public Friend() {
        this.Score = -1;
        this.Id = string.Empty;
        this.CreatureId = -1;
        this.Level = -1;
    }

    public Friend(string id, int creatureId = -1, int score = -1, int level = -1) {
        this.Score = score;
        this.Id = id;
        this.CreatureId = creatureId;
        this.Level = level;
    }

    public IDictionary<string, object>  ToObject() {

        // Only non-negative numbers and non-empty ids are written. For example, new Friend("a7")
        // produces an object holding just "id", because the other three fields are -1.
        IDictionary<string, object> data = Data.Obj();
        if (Score >= 0) {
            Data.Set(data, "score", this.Score);
        }
        if (!string.IsNullOrEmpty(Id)) {
            Data.Set(data, "id", this.Id);
        }
        if (CreatureId >= 0) {
            Data.Set(data, "creature", this.CreatureId);
        }
        if (Level >= 0) {
            Data.Set(data, "level", this.Level);
        }
        return data;
    }

    public static Friend    FromObject(object obj) {

        // Starting from the parameterless constructor means a missing "level" key leaves Level at
        // -1, so a later ToObject drops it again.
        Friend  friend = new Friend();
        if (Data.Has<int>(obj, "score")) {
            friend.Score = Data.Get<int>(obj, "score");
        }
        if (Data.Has<string>(obj, "id")) {
            friend.Id = Data.Get<string>(obj, "id");
        }
        if (Data.Has<int>(obj, "creature")) {
            friend.CreatureId = Data.Get<int>(obj, "creature");
        }
        if (Data.Has<int>(obj, "level")) {
            friend.Level = Data.Get<int>(obj, "level");
        }
        return friend;
    }

    public override string ToString ()
    {
        return string.Format (
            @"[Friend] Id: " + Id + " Creature: " + CreatureId + " Score: " + Score + " Level: " + Level
            );
    }
}
