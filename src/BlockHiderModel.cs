/*
 * Models a layered cover block that holds another block beneath it and places that block on its
 * tile once broken. The hidden block is either set directly or, when a pool id is set, drawn from
 * the board's loot pools during spawn finalization using a color ratio. The hidden block is added
 * and the uncover event raised only after the base layered Break reports success. Serialization
 * has a compact LitJson form that nests the hidden block in the same writer, and a full
 * JsonUtility form that Copy uses.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// Prior to being broken, the block that is hidden will not be a 'potential' match.
/// Once it is broken down fully, the lower block will run it's own 'spawn finalization' (i.e. if the lower block
/// is a chain, it'll calculate its full path AT THAT POINT).
/// </summary>
[Serializable]
public class BlockHiderModel : LayeredBlockModel {
    /// <summary>
    /// Short keys used only by the compact JSON form, for the pool id and the nested hidden block.
    /// </summary>
    public const string JSON_HIDDEN_POOL = "hid";
    public const string JSON_HIDDEN_BLOCK = "hblock";

    public const int DEFAULT_BREAKS = 3;

    public delegate void BlockUncovered(BlockModel block);

    /// <summary>
    /// Starts with an empty delegate, so raising it needs no null check when nobody has registered.
    /// </summary>
    private event BlockUncovered _blockUncovered = delegate { };

    public void RegisterForBlockUncoverEvent(BlockUncovered handler) {
        // Removing before adding keeps a handler from being registered twice.
        _blockUncovered -= handler;
        _blockUncovered += handler;
    }

    public void UnregisterForBlockUncoverEvent(BlockUncovered handler) {
        _blockUncovered -= handler;
    }

    private BlockModel _hiddenBlock;

    [LevelEditorVisible(typeof(BlockModel), "")]
    public BlockModel HiddenBlock {
        get { 
            return _hiddenBlock; 
        }
        set { 
            _hiddenBlock = value; 
        }
    }

    private int _blockPoolId;

    [LevelEditorVisible(typeof(int), "PoolId")]
    public int BlockPoolId {
        get {
            return _blockPoolId; 
        }
        set {
            _blockPoolId = value; 
        }
    }
    
    public BlockHiderModel() {
        Type = BlockTypes.BLOCK_HIDER;
        Color = BlockColors.NONE;
        Breaks = DEFAULT_BREAKS;
        TileLayer = 0;
        // A pool id of -1 means no pool: FinalizeSpawn does nothing and ToJson leaves out the pool
        // key.
        BlockPoolId = -1;
        HiddenBlock = null;
    }

    public override bool Break(float delay = 0.0f, bool ignoreEffect = false) {
        // The hidden block is revealed only when base.Break returns true, but the method returns
        // the Broken state rather than that value.
        if (base.Break(delay, ignoreEffect)) {
            // Reveal the hidden block (under us)
            if (MyTileModel != null && HiddenBlock != null) {
                MyTileModel.AddBlock(HiddenBlock, false, false);
                _blockUncovered(HiddenBlock);
            }
        }

        return Broken;
    }

    public override void FinalizeSpawn(System.Collections.Generic.Dictionary<string, float> colorRatio = null) {
        if (BlockPoolId != -1) {
            if (MyBoardModel != null && MyBoardModel.LootPools != null) {
                System.Collections.Generic.Dictionary<string, float> colorDictionary = null;
                if (colorRatio != null) {
                    colorDictionary = colorRatio;
                } else {
                    colorDictionary = MyBoardModel.GetBoardColorRatio();
                }

                // Picks from the pool indexed by BlockPoolId. If the board or its pools are
                // missing, HiddenBlock keeps whatever value it already had.
                HiddenBlock = BoardModel.SelectRandomLoot(MyBoardModel.LootPools[BlockPoolId], colorDictionary, BlockColors.NONE);
            }

            // This only warns, so a null, unmatchable or unswappable result is still kept as the
            // hidden block.
            if (HiddenBlock == null || !HiddenBlock.Matchable || !HiddenBlock.Swappable) {
                Log.Warning(this, "Block Hider unable to find anything to cover up!");
            }
        }
    }

    public override string ToJson(bool compressed = false, LitJson.JsonWriter wr = null) {
        string returnVal = string.Empty;
        if (compressed) {
            StringBuilder sb = new StringBuilder();
            LitJson.JsonWriter jw;
            if (wr == null) {
                jw = new LitJson.JsonWriter(sb);
            } else {
                // When the caller supplies a writer, output goes into that writer and sb stays
                // empty, so the returned string is empty. The hidden block below is written inline
                // this way.
                jw = wr;
            }
            jw.WriteObjectStart();
            {
                jw.WritePropertyName("name");
                jw.Write(ShortName());

                if (Breakable) {
                    jw.WritePropertyName(JSON_BREAKS);
                    jw.Write((long)Breaks);
                }

                if (_blockPoolId != -1) {
                    jw.WritePropertyName(BlockHiderModel.JSON_HIDDEN_POOL);
                    jw.Write((long)_blockPoolId);
                }

                if (HiddenBlock != null) {
                    jw.WritePropertyName(BlockHiderModel.JSON_HIDDEN_BLOCK);
                    HiddenBlock.ToJson(compressed, jw);
                }
            }
            jw.WriteObjectEnd();
            returnVal = sb.ToString();
        } else {
            // Could just call ToJson() w/o params to reuqest regular non-compact version of this call.
            returnVal = JsonUtility.ToJson(this);
        }

        return returnVal;
    }

    #region ISerializable implementation
    public override string ShortName() {
        return ToString();
    }
    #endregion

    public override string ToString() {
        return Type.ToString().ToLower();
    }

    public override BlockModel Copy() {
        BlockHiderModel copy = JsonUtility.FromJson<BlockHiderModel>(ToJson());
        // Set again after the round trip because _blockPoolId is a private field without
        // SerializeField, which JsonUtility does not write.
        copy.BlockPoolId = _blockPoolId;

        return copy;
    }
}
