/*
 * Sets a TextMesh to a match's point total and tints it by mapping the piece colour to a Unity
 * colour; InitFromScore does nothing when no label is assigned.
 */
using UnityEngine;

/// <summary>
/// The points that float up from a match, in the colour of the pieces.
/// </summary>
public class ScoreText : MonoBehaviour
{
    public TextMesh Label;

    public void InitFromScore(int points, BlockColors color)
    {
        if (Label != null)
        {
            Label.text = points.ToString();
            Label.color = colorOf(color);
        }
    }

    private static Color colorOf(BlockColors color)
    {
        switch (color)
        {
            case BlockColors.BLUE: return Color.blue;
            case BlockColors.RED: return Color.red;
            case BlockColors.GREEN: return Color.green;
            // Unity has no orange constant, so it is built from full red, half green and no blue.
            case BlockColors.ORANGE: return new Color(1f, 0.5f, 0f);
            case BlockColors.PURPLE: return Color.magenta;
            case BlockColors.YELLOW: return Color.yellow;
            default: return Color.white;
        }
    }
}
