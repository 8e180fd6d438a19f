using System;
using System.Text;
using LitJson;

/// <summary>
/// A level goal: break Value blocks of BlockType and Color (NONE takes any colour).
/// </summary>
public class Goal
{
    public enum GoalTypes
    {
        Break
    }

    public GoalTypes Type;
    public BlockColors Color;
    public BlockTypes BlockType;
    public int Value;
    public int Points;

    public Goal(GoalTypes type, BlockColors color, BlockTypes blockType, int value, int points)
    {
        Type = type;
        Color = color;
        BlockType = blockType;
        Value = value;
        Points = points;
    }

    /// <summary>
    /// The compressed form is {"Type":"Break","Color":"RED","BlockType":"MATCH","Value":10,"Points":0}.
    /// When a writer is passed in, output goes to it and the returned string is empty.
    /// </summary>
    public string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = wr != null ? wr : new JsonWriter(sb);
        writer.WriteObjectStart();
        writer.WritePropertyName("Type");
        writer.Write(Type.ToString());
        writer.WritePropertyName("Color");
        writer.Write(Color.ToString());
        writer.WritePropertyName("BlockType");
        writer.Write(BlockType.ToString());
        writer.WritePropertyName("Value");
        writer.Write(Value);
        writer.WritePropertyName("Points");
        writer.Write(Points);
        writer.WriteObjectEnd();
        return sb.ToString();
    }

    /// <summary>
    /// Missing keys keep a Break goal of 0 blocks of any colour and MATCH.
    /// </summary>
    public static Goal FromJsonData(JsonData jsonData)
    {
        Goal goal = new Goal(GoalTypes.Break, BlockColors.NONE, BlockTypes.MATCH, 0, 0);
        if (jsonData.Keys.Contains("Type"))
        {
            goal.Type = (GoalTypes)Enum.Parse(typeof(GoalTypes), (string)jsonData["Type"], true);
        }
        if (jsonData.Keys.Contains("Color"))
        {
            goal.Color = (BlockColors)Enum.Parse(typeof(BlockColors), (string)jsonData["Color"], true);
        }
        if (jsonData.Keys.Contains("BlockType"))
        {
            goal.BlockType = (BlockTypes)Enum.Parse(typeof(BlockTypes), (string)jsonData["BlockType"], true);
        }
        if (jsonData.Keys.Contains("Value"))
        {
            goal.Value = (int)jsonData["Value"];
        }
        if (jsonData.Keys.Contains("Points"))
        {
            goal.Points = (int)jsonData["Points"];
        }
        return goal;
    }
}
