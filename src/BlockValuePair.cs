/*
 * BlockValuePair holds a block paired with a float and converts it to and from JSON. ToJson writes
 * either a compact LitJson object keyed by the JSON_ constants or Unity's JsonUtility form.
 * FromJson reads only the compact keys.
 */
using UnityEngine;
using LitJson;
using System.Text;
using System;

[Serializable]
public class BlockValuePair
{
    public const string JSON_BLOCK = "b";
    public const string JSON_PROBABILITY = "p";

    public BlockModel Block;
    public float Value;

    public BlockValuePair() { }

    public BlockValuePair(BlockModel bm, float probability)
    {
        Block = bm;
        Value = probability;
    }

    /// <summary>
    /// The copy shares the same Block instance with the source rather than cloning it, so changes
    /// to that block show through both pairs.
    /// </summary>
    public BlockValuePair(BlockValuePair sem)
    {
        Block = sem.Block;
        Value = sem.Value;
    }

    /// <summary>
    /// Compressed form is {"b": block, "p": value}, without "b" when Block is null. When wr is
    /// passed, output goes to that writer and the returned string is empty, since sb is never written.
    /// </summary>
    public string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        string result = string.Empty;

        if (compressed)
        {
            StringBuilder sb = new StringBuilder();
            JsonWriter writer; if (wr == null) { writer = new JsonWriter(sb); } else { writer = wr; }

            writer.WriteObjectStart();

            if (Block != null)
            {
                writer.WritePropertyName(JSON_BLOCK);
                Block.ToJson(compressed, writer);
            }

            writer.WritePropertyName(JSON_PROBABILITY);
            writer.Write(Value);

            writer.WriteObjectEnd();

            result = sb.ToString();
        }
        else
        {
            // The uncompressed form comes from Unity's serializer over the public fields, so its
            // keys follow the field names, not JSON_BLOCK or JSON_PROBABILITY.
            result = JsonUtility.ToJson(this);
        }

        return result;
    }

    /// <summary>
    /// A missing key leaves its default: no "b" gives a null Block, matching what compressed ToJson
    /// omits, and no "p" gives a Value of 0.
    /// </summary>
    public static BlockValuePair FromJson(JsonData json)
    {
        BlockValuePair result = new BlockValuePair();

        if (json.Keys.Contains(JSON_BLOCK))
        {
            var j = json[JSON_BLOCK];
            result.Block = BlockModel.FromJsonData(j);
        }

        if (json.Keys.Contains(JSON_PROBABILITY))
        {
            result.Value = (float)json[JSON_PROBABILITY];
        }

        return result;
    }
}
