using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A reward row: its icon and its amount label.
/// </summary>
public class IconAndLabelObject : MonoBehaviour
{
    public Image Icon;
    public Text Label;
}
