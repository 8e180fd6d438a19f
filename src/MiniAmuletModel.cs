/*
 * Models a mini amulet layered block. Each hit lowers its count, and at zero it queues itself once
 * in the board's MiniAmuletQueue instead of taking the base break. Its name comes from its color.
 * Destroy only raises DestroyMiniAmuletEvent for whatever listens.
 */
using LitJson;
using UnityEngine;

[System.Serializable]
public class MiniAmuletModel : LayeredBlockModel {

    public LANVANIAEvent DestroyMiniAmuletEvent = new LANVANIAEvent();

    public const int NUM_BREAKS = 3;

    /// <summary>
    /// Sets only the point value; the layer, flags, type and hit count are set by the counted
    /// constructor below.
    /// </summary>
    public MiniAmuletModel() : base() {
        _pointValue = 500;
    }

    public MiniAmuletModel(int breaks) : base() {
        TileLayer = 6;
        Swappable = false;
        Matchable = false;
        Color = BlockColors.NONE;
        _type = BlockTypes.MINI_AMULET;
        Broken = false;
        Breaks = breaks;
        _pointValue = 500;
    }

    public override bool AdjacentlyBreakable
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// A red amulet gives "red_mini_amulet" and a colorless one gives "any_mini_amulet". Because
    /// ShortName returns this, the name carries no hit count, unlike other layered blocks.
    /// </summary>
    public override string ToString() {
        string _pre = Color.ToString().ToLower();
        if (Color == BlockColors.NONE) {
            _pre = "any";
        }
        return _pre + "_mini_amulet";
    }

    public override string ShortName()
    {
        return ToString();
    }

    public void Destroy() {
        DestroyMiniAmuletEvent.Invoke();
    }

    public override bool Break(float delay = 0.0f, bool ignoreEffect = false) {
        if (Breakable && Breaks > 0) {
            Breaks--;
            // The Broken check keeps the amulet from being queued twice. The method still returns
            // true on every call made once Breaks is zero.
            if (Breaks == 0 && !Broken) {
                Broken = true;
                if (MyBoardModel != null) {
                    MyBoardModel.MiniAmuletQueue.Add(this);
                }
            }

            if (MyBoardModel != null) {
                MyBoardModel.BreakBlockEvent(this, ignoreEffect, delay);
            }

            breakEvent(delay);
        }

        return Breaks == 0;
    }

    /// <summary>
    /// In the object form, the name picks the prototype, a "p2" key sets Properties[0] and a "stun"
    /// key sets Properties[1]. A bare string only picks the prototype. Hit counts are not read
    /// here.
    /// </summary>
    public static MiniAmuletModel MiniAmuletFromJsonData(JsonData jsonData) {
        MiniAmuletModel _mam = null;
        if (jsonData != null) {
            if (jsonData.Keys.Contains("name")) {
                _mam = GameResourceManager.instance.GetBlockModel((string)jsonData["name"]) as MiniAmuletModel;
                if (jsonData.Keys.Contains("p2")) {
                    _mam.Properties[0] = true;
                }
                if (jsonData.Keys.Contains("stun")) {
                    _mam.Properties[1] = true;
                }
            } else {
                _mam = GameResourceManager.instance.GetBlockModel((string)jsonData) as MiniAmuletModel;
            }
        }
        
        return _mam;
    }

    public override BlockModel Copy() {
        return JsonUtility.FromJson<MiniAmuletModel>(ToJson());
    }

    public static MiniAmuletModel MiniAmulateModelFromJson(string json) {
        return JsonUtility.FromJson<MiniAmuletModel>(json);
    }
}
