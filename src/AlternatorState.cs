/*
 * Holds one alternator state, identified by NumID and carrying a display name, together with its
 * compact LitJson read and write. ToJson writes the asid and asname keys, and StateFromJson reads
 * the same keys back.
 */
using System;
using UnityEngine;

[Serializable]
public class AlternatorState
{
    public const string JSON_STATE_ID = "asid";
    public const string JSON_STATE_NAME = "asname";
    public int      NumID;
    public string   Name;

    /// <summary>
    /// NextState is left out of both JsonUtility and LitJson output.
    /// </summary>
    [NonSerialized]
    [LitJson.JsonIgnore]
    public AlternatorState NextState;
    
    public AlternatorState()
    {
    }

    public AlternatorState(int id, string name)
    {
        NumID = id;
        Name = name;
    }

    public bool Equals(AlternatorState state)
    {
        // Only NumID is compared and Name is ignored. The argument must not be null.
        return (NumID == state.NumID);
    }

    public override string ToString()
    {
        return Name;
    }

    public void ToJson(LitJson.JsonWriter wr)
    {
        if (wr != null)
        {
            wr.WriteObjectStart();
            wr.WritePropertyName(JSON_STATE_ID);
            wr.Write(NumID);
            wr.WritePropertyName(JSON_STATE_NAME);
            wr.Write(Name);
            wr.WriteObjectEnd();
        }
    }

    public static AlternatorState StateFromJson(LitJson.JsonData jd)
    {
        // A missing key leaves its default (NumID 0, Name null), and a null jd yields a default
        // state.
        AlternatorState state = new AlternatorState();
        if (jd != null)
        {
            if (jd.Keys.Contains(JSON_STATE_ID))
            {
                state.NumID = (int)jd[JSON_STATE_ID];
            }

            if (jd.Keys.Contains(JSON_STATE_NAME))
            {
                state.Name = (string)jd[JSON_STATE_NAME];
            }
        }
        return state;
    }
}
