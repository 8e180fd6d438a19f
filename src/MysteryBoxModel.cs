/*
 * Timed block that grants a mystery reward. Breaking it calls the board's UnboxMystery with true,
 * while the timer running out calls it with false and then raises the timeup event. It writes and
 * reads a short JSON object holding its name, the optional p2 and stun flags and the timer tick
 * count, and when reading it also accepts a bare name string.
 */
using System;
using System.Text;
using UnityEngine;
using LitJson;

[Serializable]
public class MysteryBoxModel : TimedBlockModel
{
    public delegate void MysteryTimeupHandler(BlockModel block);

    public override bool IsSpecialType
    {
        get { return true; }
    }

    public MysteryBoxModel()
        : base()
    {
        _pointValue = 500;
    }

    #region Events

    // timeup event handler
    private MysteryTimeupHandler _mysteryTimeupEvent = (block) => { };
    /// <summary>
    /// The handler list starts with a no-op lambda, so it has a target before anything registers.
    /// </summary>
    public void RegisterForMysteryTimeupEvent(MysteryTimeupHandler handler)
    {
        _mysteryTimeupEvent += handler;
    }

    public void UnregisterForMysteryTimeupEvent(MysteryTimeupHandler handler)
    {
        _mysteryTimeupEvent -= handler;
    }

    #endregion Events

    #region Overrides

    public override bool Break(float delay = 0, bool ignoreEffect = false)
    {
        bool broke = base.Break(delay, ignoreEffect);

        // box blow up? grant reward
        if (broke && MyBoardModel != null)
            MyBoardModel.UnboxMystery(this, true);
        return Broken;
    }

    protected override void TriggerEffect()
    {
        if (MyBoardModel != null)
            MyBoardModel.UnboxMystery(this, false);

        if (_mysteryTimeupEvent != null)
            _mysteryTimeupEvent(this);
    }

    /// <summary>
    /// When the caller supplies a writer, the object goes into that writer and the returned string
    /// is empty, since only the local builder is converted to a string. Without a writer, the
    /// returned string holds the object.
    /// </summary>
    protected override string TimedBlockToJson(bool compressed = false, JsonWriter wr = null)
    {
        string asString = string.Empty;
        if (compressed)
        {
            var asBuilder = new StringBuilder();
            JsonWriter writer = wr;

            if (wr == null)
                writer = new JsonWriter(asBuilder);
            
            writer.WriteObjectStart();

            writer.WritePropertyName("name");
            writer.Write(this.ToString());

            // Flags are written as 1 only when set; reading checks only for the key, so the value
            // itself is never used.
            if (Properties[(int)BlockProperties.P2] == true)
            {
                writer.WritePropertyName("p2");
                writer.Write(1);
            }

            if (Properties[(int)BlockProperties.STUN] == true)
            {
                writer.WritePropertyName("stun");
                writer.Write(1);
            }

            writer.WritePropertyName(JSON_TIMER_TICK);
            writer.Write(GetTimerTickCount());

            writer.WriteObjectEnd();

            asString = asBuilder.ToString();
        }
        else
        {
            // full json serialize
            asString = JsonUtility.ToJson(this);
        }

        return asString;
    }

    #endregion

    /// <summary>
    /// An object form starts from the resource manager's model for its name, then applies the tick
    /// count and flags. A plain string is taken as the name, and null input gives null.
    /// </summary>
    public static MysteryBoxModel MysteryBoxFromJsonData(JsonData jsonData)
    {
        MysteryBoxModel mbm = null;

        if (jsonData != null)
        {
            if (jsonData.Keys.Contains("name"))
            {
                mbm = GameResourceManager.instance.GetBlockModel((string)jsonData["name"]) as MysteryBoxModel;

                if (jsonData.Keys.Contains(JSON_TIMER_TICK))
                {
                    mbm.SetTimerTickCount((int)jsonData[JSON_TIMER_TICK]);
                }

                if (jsonData.Keys.Contains("p2"))
                {
                    mbm.Properties[(int)BlockProperties.P2] = true;
                }

                if (jsonData.Keys.Contains("stun"))
                {
                    mbm.Properties[(int)BlockProperties.STUN] = true;
                }
            }
            else
            {
                mbm = GameResourceManager.instance.GetBlockModel((string)jsonData) as MysteryBoxModel;
            }
        }

        return mbm;
    }

    /// <summary>
    /// Clones by a round trip through JsonUtility's full serialization.
    /// </summary>
    public override BlockModel Copy()
    {
        string json = this.ToJson(false, null);
        MysteryBoxModel clone = JsonUtility.FromJson<MysteryBoxModel>(json);
        return clone;
    }
}
