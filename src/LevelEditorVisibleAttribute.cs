using System;

/// <summary>
/// Marks a block property the level editor shows, with the type it edits and its label.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class LevelEditorVisibleAttribute : Attribute
{
    public Type EditType;
    public string Label;

    public LevelEditorVisibleAttribute(Type editType, string label)
    {
        EditType = editType;
        Label = label;
    }
}
