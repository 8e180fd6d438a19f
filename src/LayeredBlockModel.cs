/*
 * Base for blocks that need several hits. Each Break removes one layer, and only the last one
 * passes through to BlockModel.Break; earlier hits just notify the board and raise the break
 * event. The static helpers read names such as "rocks_3" into the type "rocks" and three hits.
 * Compressed JSON writes the short name and, for breakable blocks, the hit count.
 */
using System;
using System.Text;
using LitJson;
using UnityEngine;

[System.Serializable]
public class LayeredBlockModel : BlockModel {
    public LayeredBlockModel() {
        _pointValue = 200;
    }

    public override bool IsLayered
    {
        get
        {
            return true;
        }
    }

    public override bool AdjacentlyBreakable
    {
        get
        {
            return true;
        }
    }
    
    public const string JSON_BREAKS = "hit";
    /// <summary>
    /// Remaining hits. It is public so JsonUtility serializes it, and it is written under the key
    /// "hit" in compressed JSON.
    /// </summary>
    public int Breaks;
    public bool LayerRemoved;
    
    /// <summary>
    /// When the block is not breakable, or already at zero, nothing changes. The return still
    /// reports Breaks == 0, so a cleared block answers true on every later call.
    /// </summary>
    public override bool Break(float delay = 0.0f, bool ignoreEffect = false) {
        if (Breakable) {
            if (Breaks > 0) {
                Breaks--;
                if (Breaks == 0) {
                    // Only the last layer reaches BlockModel.Break.
                    base.Break(delay, ignoreEffect);
                } else {
                    if (MyBoardModel != null) {
                        MyBoardModel.BreakBlockEvent(this, ignoreEffect, delay);
                    }
                    breakEvent(delay);
                }
            }
        }

        return Breaks == 0;
    }

    public virtual string ShortName() {
        return Type.ToString().ToLower();
    }

    /// <summary>
    /// For example, an ice block with two layers left gives "ice_2".
    /// </summary>
    public override string ToString() {
        return ShortName() + "_" + Breaks.ToString();
    }

    public override string ToJson(bool compressed = false, LitJson.JsonWriter wr = null) {
        string _chunk = string.Empty;
        
        // When a writer is supplied, the output goes there and the returned string stays empty.
        // Unbreakable blocks carry no hit count.
        if (compressed) {
            StringBuilder sb = new StringBuilder();
            JsonWriter writer;
            if (wr == null) {
                writer = new JsonWriter(sb);
            } else {
                writer = wr;
            }

            writer.WriteObjectStart();
            writer.WritePropertyName("name");
            writer.Write(ShortName());

            if (Breakable) {
                writer.WritePropertyName(JSON_BREAKS);
                writer.Write(Breaks);
            }
            writer.WriteObjectEnd();

            _chunk = sb.ToString();
        } else {
            _chunk = JsonUtility.ToJson(this);
        }

        return _chunk;
    }
    
    public override BlockModel Copy() {
        return JsonUtility.FromJson<LayeredBlockModel>(ToJson());
    }
    
    public static LayeredBlockModel LayeredModelFromJson(string json) {
        return JsonUtility.FromJson<LayeredBlockModel>(json);
    }
    
    /// <summary>
    /// Uses substring matching, so suffixed names such as "cage_2" or "vine_1" match; null or empty
    /// names give false.
    /// </summary>
    public static bool IsLayeredBlock(string name) {
        bool _retVal = false;
        
        if (!String.IsNullOrEmpty(name)) {
            if (
                name.Contains("rocks") ||
                name.Contains("waffle") || 
                name.Contains("ice") ||
                name.Contains("flan") ||
                name.Contains("metal_rock") ||
                name.Contains("cocoon") ||
                name.Contains("ice_cage") ||
                name.Contains("cage") ||
                name.Contains("web_builder") ||
                name.Contains("colored_pie") ||
                name.Contains("vine") ||
                name.Contains("covercannon") ||
                name.Contains("stationary_color_block")) {
                _retVal = true;
            }
        }

        return _retVal;
    }

    /// <summary>
    /// Traced for "metal_rock_2": the last character gives 2 hits; the parts metal, rock, 2 rejoin
    /// without the last one as "metal_rock"; that prototype is looked up and its Breaks set to 2.
    /// Only one digit is read, and a non-digit gives 0, since int.TryParse sets its out value to 0
    /// on failure.
    /// </summary>
    public static LayeredBlockModel FromStringName(string name) {
        LayeredBlockModel _retVal = null;
        
        if (IsLayeredBlock(name)) {
            int _breaks = 1;
            string _s = name[name.Length - 1].ToString();
            int.TryParse(_s, out _breaks);

            string[] _parts = name.Split('_');
            // At least two parts are needed; the last part is always taken to be the count and
            // dropped from the type name.
            if (_parts != null && _parts.Length >= 2 &&
                !String.IsNullOrEmpty(_parts[0]) && !String.IsNullOrEmpty(_parts[1])) {
                name = _parts[0];
                for (int i = 1; i < _parts.Length - 1; i++) {
                    name += "_" + _parts[i];
                }

                BlockModel _bm = GameResourceManager.instance.GetBlockModel(name);
                if (_bm != null && _bm is LayeredBlockModel) {
                    _retVal = _bm as LayeredBlockModel;
                    _retVal.Breaks = _breaks;
                }
            }
        }
        
        return _retVal;
    }

    /// <summary>
    /// Strips the trailing count: "vine_1" becomes "vine". The exact name "colored_pie" is kept
    /// whole, any name containing "covercannon" maps to "covercannon_left", and names that are not
    /// layered come back unchanged.
    /// </summary>
    public static string TypeFromStringName(string name) {
        if (IsLayeredBlock(name)) {
            if (name.Equals("colored_pie")) {
                name = "colored_pie";
            } else if (name.Contains("covercannon")) {
                name = "covercannon_left";
            } else {
                string[] _parts = name.Split('_');
                if (_parts != null && _parts.Length >= 2 &&
                    !String.IsNullOrEmpty(_parts[0])) {
                    name = _parts[0];
                    for (int i = 1; i < _parts.Length - 1; i++) {
                        name += "_" + _parts[i];
                    }
                }
            }
        }

        return name;
    }

    /// <summary>
    /// Reads only the final character, falling back to 1 when it is not a digit or the name is not
    /// layered.
    /// </summary>
    public static int BreaksFromStringName(string name) {
        int _breaks = 1;
        if (IsLayeredBlock(name)) {
            string _s = name[name.Length - 1].ToString();
            if (!int.TryParse(_s, out _breaks)) {
                _breaks = 1;
            }
        }
        
        return _breaks;
    }
}
